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

        /// <summary>
        /// "hh:mm:ss" with the whole hours counted (days included), e.g. 1 day 2 h 3 min 4 s gives
        /// "26:03:04". Built without format strings, as it runs every frame.
        /// </summary>
        public static string FastHourMinuteSecondFormat(this TimeSpan value)
        {
            int hours = (int)value.TotalHours;
            return (hours < 10 ? "0" : string.Empty) + hours
                + (value.Minutes < 10 ? ":0" : ":") + value.Minutes
                + (value.Seconds < 10 ? ":0" : ":") + value.Seconds;
        }
    }
}
