/*
 * Plain record of one delivered notification: its id, alert text and badge count.
 */
namespace landetor.Common.LocalNotifications
{
	public class LocalNotificationData
	{
		public string notificationId;
		public string alertBody;
		public int badgeNumber;
	}
}
