using System;
using System.Collections;
using TeltaRex.Core;
using UnityEngine;

namespace TeltaRex.Client.Retries
{
    /// <summary>
    /// Back-off after a failed request: each failure in a row waits longer before WaitForRetry
    /// clears, up to the last length, which is then kept.
    /// </summary>
    public class RetryTracker
    {
        /// <summary>
        /// Waits after the first, second, ... failure in a row.
        /// </summary>
        private static readonly float[] retryLengthsSeconds = new float[] { 1f, 2f, 4f, 8f, 16f, 30f };

        private readonly ICoroutineStarter coroutineStarter;
        private int retryCount;
        /// <summary>
        /// Bumped by every trigger and reset, so only the latest wait may clear WaitForRetry.
        /// </summary>
        private int waitNumber;

        public bool WaitForRetry { get; private set; }

        public RetryTracker(ICoroutineStarter coroutineStarter)
        {
            this.coroutineStarter = coroutineStarter;
        }

        public void TriggerWaitForRetry()
        {
            float waitSeconds = retryLengthsSeconds[Math.Min(retryCount, retryLengthsSeconds.Length - 1)];
            retryCount++;
            WaitForRetry = true;
            waitNumber++;
            coroutineStarter.StartChildCoroutine(WaitAndAllowRetry(waitSeconds, waitNumber));
        }

        /// <summary>
        /// After a success, or when a retry should happen now: the next failure waits the
        /// shortest length again, and a wait in progress ends.
        /// </summary>
        public void ResetRetryCount()
        {
            retryCount = 0;
            waitNumber++;
            WaitForRetry = false;
        }

        /// <summary>
        /// True once the failures in a row have reached the longest wait.
        /// </summary>
        public bool IsAtHighestRetryLength()
        {
            return retryCount >= retryLengthsSeconds.Length;
        }

        private IEnumerator WaitAndAllowRetry(float waitSeconds, int number)
        {
            yield return new WaitForSeconds(waitSeconds);
            if (number == waitNumber)
            {
                WaitForRetry = false;
            }
        }
    }
}
