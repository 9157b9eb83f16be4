using System;

namespace TeltaRex.Core
{
    /// <summary>
    /// Client clock plus the offset to the server clock, learnt from the last server time
    /// received. Server times are converted to client times and back with that offset.
    /// </summary>
    public static class TimeManager
    {
        /// <summary>
        /// Server time minus client time; zero until a server time has been set.
        /// </summary>
        private static TimeSpan serverTimeOffset = TimeSpan.Zero;

        public static DateTime CurrentClientTimeUtc()
        {
            return DateTime.UtcNow;
        }

        public static DateTime ServerTimeUtc()
        {
            return CurrentClientTimeUtc() + serverTimeOffset;
        }

        public static void SetServerTime(DateTime serverTimeUtc, DateTime clientTimeUtcNow)
        {
            serverTimeOffset = serverTimeUtc - clientTimeUtcNow;
        }

        public static DateTime ConvertToClientTime(this DateTime serverTime)
        {
            return serverTime - serverTimeOffset;
        }

        public static DateTime? ConvertToClientTime(this DateTime? serverTime)
        {
            return serverTime.HasValue ? ConvertToClientTime(serverTime.Value) : (DateTime?) null;
        }

        public static DateTime ConvertToServerTime(this DateTime clientTime)
        {
            return clientTime + serverTimeOffset;
        }

        public static DateTime? ConvertToServerTime(this DateTime? clientTime)
        {
            return clientTime.HasValue ? ConvertToServerTime(clientTime.Value) : (DateTime?) null;
        }
    }
}
