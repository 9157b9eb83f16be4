/*
 * Owns a fixed set of two notification triggers, built from the shared notification system,
 * universe and progression. It forwards Update to each trigger in the order they were added. It
 * reports whether any of them is currently triggering, and IsTriggering stops at the first trigger
 * that answers true.
 */
using System.Collections.Generic;
using landetor.Common.LocalNotifications;
using landetor.Game;
using landetor.UserProgress;
using landetor.UserProgress.Data;

namespace landetor.Common.LocalNotifications
{
	public class LocalNotificationTriggers
	{
		List<NotificationTrigger> notificationTriggers = new List<NotificationTrigger>();

		public LocalNotificationTriggers(LocalNotificationSystem localNotificationSystem, Universe universe, UserProgression userProgression)
		{
			notificationTriggers.Add(new DwarvenDwellingsPlayableNotification(localNotificationSystem, universe, userProgression));
			notificationTriggers.Add(new EnergyFullNotification(localNotificationSystem, userProgression));
		}

		public void Update()
		{
			for (int i = 0; i < notificationTriggers.Count; i++)
			{
				notificationTriggers[i].Update();
			}
		}

		public bool IsTriggering()
		{
			for (int i = 0; i < notificationTriggers.Count; i++)
			{
				if (notificationTriggers[i].IsTriggering())
				{
					return true;
				}
			}

			return false;
		}
	}
}
