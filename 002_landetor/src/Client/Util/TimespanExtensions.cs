using System;
using landetor.UserProgress;

namespace landetor.Client.Util
{
    public static class TimeSpanExtensions
    {
        /// <summary>
        /// Copies the components, so 1.5 days becomes days 1, hours 12; milliseconds are dropped.
        /// </summary>
        public static Duration AsDuration(this TimeSpan value)
        {
            return new Duration
            {
                days = value.Days,
                hours = value.Hours,
                minutes = value.Minutes,
                seconds = value.Seconds
            };
        }
    }
}
