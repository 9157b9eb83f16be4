using System;
using System.Globalization;

namespace TeltaRex.Core
{
    /// <summary>
    /// The server sends and receives times as milliseconds since 1970-01-01 UTC, written as a
    /// decimal string.
    /// </summary>
    public static class DateTimeExtensions
    {
        private static readonly DateTime epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        /// <summary>
        /// Null when the string is null or not a whole number; "1000" gives 1970-01-01 00:00:01 UTC.
        /// </summary>
        public static DateTime? ToDateTimeUtcFromUnixMs(this string unixMs)
        {
            long milliseconds;
            if (!long.TryParse(unixMs, NumberStyles.Integer, CultureInfo.InvariantCulture, out milliseconds))
            {
                return null;
            }
            return epoch.AddMilliseconds(milliseconds);
        }

        /// <summary>
        /// A local time is converted to UTC first; any other time is taken as UTC.
        /// </summary>
        public static long ToMillisSince1970Long(this DateTime dateTime)
        {
            if (dateTime.Kind == DateTimeKind.Local)
            {
                dateTime = dateTime.ToUniversalTime();
            }
            return (long) (dateTime - epoch).TotalMilliseconds;
        }

        public static string ToMillisSince1970(this DateTime dateTime)
        {
            return dateTime.ToMillisSince1970Long().ToString(CultureInfo.InvariantCulture);
        }
    }
}
