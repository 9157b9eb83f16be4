/*
 * Decides whether returning focus starts a new gaming session: strictly more than 300000 ms since
 * the last focus loss, or since construction, counts as new, so exactly five minutes does not.
 */
using System;

namespace TeltaRex.Client.Timing
{
    public class AppFocusTimer
    {       
        private const long newGamingSessionThresholdMs = 5 * 60 * 1000; //5 minutes


        private DateTime timeOfAppFocusLost;

        public AppFocusTimer(DateTime utcNow)
        {
            timeOfAppFocusLost = utcNow;
        }

        public bool IsNewGamingSession(DateTime utcNow)
        {
            if ((utcNow - timeOfAppFocusLost).TotalMilliseconds > newGamingSessionThresholdMs)
            {
                return true;
            }

            return false;
        }

        public void RegisterFocusLost(DateTime utcNow)
        {
            timeOfAppFocusLost = utcNow;
        }
    }
}
