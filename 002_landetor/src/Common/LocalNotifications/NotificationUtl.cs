using System;

namespace landetor.Common.LocalNotifications
{
	public static class NotificationUtl
	{
		/// <summary>
		/// Moves a local time outside 10:00 to 21:59 to the nearest 10:00 ahead, dropping minutes;
		/// 23:30 becomes 10:00 the next day, 07:15 becomes 10:00 that day.
		/// </summary>
		public static DateTime NiceTime(DateTime localTime)
		{
			// Hour 21 still passes, so 21:59 is kept unchanged.
			if (localTime.Hour > 21)
			{
				// next morning at 10AM
				DateTime nextDay = localTime.AddDays(1);
				return new DateTime(nextDay.Year, nextDay.Month, nextDay.Day, 10, 0, 0);
			}
			else if (localTime.Hour < 10)
			{
				// morning of same day at 10AM
				return new DateTime(localTime.Year, localTime.Month, localTime.Day, 10, 0, 0);
			}
			return localTime;
		}
	}
}
