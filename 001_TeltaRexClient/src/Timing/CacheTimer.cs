/*
 * Records an expiry instant: the client's current UTC time plus the given timeout, fixed once at
 * construction.
 */
using System;
using TeltaRex.Core;

namespace TeltaRex.Client.Timing
{
    public class CacheTimer
    {
        public DateTime cacheTimeoutAt;

        public CacheTimer(TimeSpan cacheTimeout)
        {
            cacheTimeoutAt = TimeManager.CurrentClientTimeUtc().Add(cacheTimeout);
        }
    }
}
