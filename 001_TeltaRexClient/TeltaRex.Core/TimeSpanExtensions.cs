using System;

namespace TeltaRex.Core
{
    public static class TimeSpanExtensions
    {
        /// <summary>
        /// "HH:MM:SS" with whole hours (more than 24 when the span is longer than a day), built
        /// from a char array without format strings. Example: 1 day 2 h 3 min 4 s gives "26:03:04".
        /// </summary>
        public static string FastHourMinuteSecondFormat(this TimeSpan timeSpan)
        {
            long totalSeconds = (long) timeSpan.TotalSeconds;
            long hours = totalSeconds / 3600;
            int minutes = (int) (totalSeconds / 60 % 60);
            int seconds = (int) (totalSeconds % 60);

            string hoursText = hours < 10 ? "0" + hours : hours.ToString();
            char[] chars = new char[hoursText.Length + 6];
            hoursText.CopyTo(0, chars, 0, hoursText.Length);
            int i = hoursText.Length;
            chars[i++] = ':';
            chars[i++] = (char) ('0' + minutes / 10);
            chars[i++] = (char) ('0' + minutes % 10);
            chars[i++] = ':';
            chars[i++] = (char) ('0' + seconds / 10);
            chars[i] = (char) ('0' + seconds % 10);
            return new string(chars);
        }
    }
}
