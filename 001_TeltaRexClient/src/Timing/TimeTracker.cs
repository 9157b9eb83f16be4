/*
 * Rate-limits a repeated action: HasTimePassed returns true on its first call, then only when
 * strictly more than the interval has passed since the last true, restarting from now each time.
 * With 10 seconds and a first call at 0, 10 gives false and 11 gives true.
 */
using System;
using TeltaRex.Core.Logging;

namespace TeltaRex.Client.Timing
{
    public class TimeTracker
    {
        private DateTime? lastTimeTimingReset;
        private readonly int timingIntervalSeconds;

        public TimeTracker(int timingIntervalSeconds)
        {
            this.timingIntervalSeconds = timingIntervalSeconds;
        }

        public bool HasTimePassed(DateTime now)
        {
            if (lastTimeTimingReset == null)
            {
                lastTimeTimingReset = now;
                return true;
            }

            if (lastTimeTimingReset.Value.AddSeconds(timingIntervalSeconds) < now)
            {
                //It's been longer then timingIntervalSeconds, do timing again
                lastTimeTimingReset = now;
                return true;
            }

            return false;
        }
    }
}
