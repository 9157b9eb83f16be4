/*
 * Wraps the platform notification layer in LocalNotificationIntegration. It schedules, cancels and
 * reschedules local notifications by id. On each Update it drains the notifications that have been
 * delivered, passes them to listeners and clears them. The app icon badge is reset by firing an
 * immediate notification with a reserved id and a badge of -1. That reset happens on construction,
 * on resume from pause, and after Update sees a delivered notification with a non-negative badge.
 * Update has to be called regularly, and OnApplicationPause has to be forwarded from the app for
 * the resume reset to run.
 */
using System;
using System.Collections.Generic;
using TeltaRex.Core;
using TeltaRex.Core.Logging;
using landetor.Client.Services;
using UnityEngine;

namespace landetor.Common.LocalNotifications
{
	public class LocalNotificationSystem
	{
		/// <summary>
		/// Reserved id of the badge-clearing notification; Update filters it out, so listeners
		/// never receive it.
		/// </summary>
		private readonly string clearNotificationId = "clear_notification_badge";

		public delegate void OnLocalNotificationShown(LocalNotificationData localNotificationData);
		public event OnLocalNotificationShown onLocalNotificationShown = (LocalNotificationData a) => {};

		public delegate void OnLocalNotification(string localNotificationId, string alertBody, DateTime fireDateUtc);
		public event OnLocalNotification onRescheduledLocalNotification = (string a, string b, DateTime d) => {};

		public LocalNotificationSystem()
		{
			AppStart();
		}

		public void RegisterForNotifications()
		{
			SPLogger.LogDebug("RegisterForNotifications", VerboseLoggingFlags.None);

			string error = LocalNotificationIntegration.RegisterForNotifications();
			if (!String.IsNullOrEmpty(error))
			{
				SPLogger.LogDebug("RegisterForNotifications: " + error, VerboseLoggingFlags.None);
			}
		}

		public void CancelScheduledNotification(string notificationId)
		{
			SPLogger.LogDebug("Cancelling scheduled notification: " + notificationId, VerboseLoggingFlags.None);

			if (LocalNotificationIntegration.CancelScheduledNotification(notificationId))
			{
				SPLogger.LogDebug("CancelScheduledNotification: " + notificationId, VerboseLoggingFlags.None);
			}
			else
			{
				SPLogger.LogDebug("CancelScheduledNotification - no scheduled notification with id: " + notificationId, VerboseLoggingFlags.None);
			}
		}

		public void ScheduleNotification(string notificationId, string alertBody, DateTime fireDate, int badgeNumber = 1)
		{
			SPLogger.LogDebug("ScheduleNotification: " + notificationId + " (" + badgeNumber + ") " + alertBody + " " + fireDate, VerboseLoggingFlags.None);

			LocalNotificationIntegration.ScheduleNotification(notificationId, alertBody, fireDate, badgeNumber);
		}

		public void RescheduleNotification(string notificationId, string alertBody, DateTime fireDate, int badgeNumber = 1)
		{
			// Cancels through the integration directly rather than CancelScheduledNotification, so
			// the log text marks this as part of a reschedule; a missing id is not an error, and
			// scheduling still follows.
			if (LocalNotificationIntegration.CancelScheduledNotification(notificationId))
			{
				SPLogger.LogDebug("CancelScheduledNotification for reschedule: " + notificationId, VerboseLoggingFlags.None);
			}
			else
			{
				SPLogger.LogDebug("CancelScheduledNotification for reschedule - no scheduled notification with id: " + notificationId, VerboseLoggingFlags.None);
			}

			ScheduleNotification(notificationId, alertBody, fireDate, badgeNumber);

			if (DelegateHelper.IsValidCallback(onRescheduledLocalNotification))
			{
				onRescheduledLocalNotification(notificationId, alertBody, fireDate);
			}
		}

		public void Update()
		{
			List<LocalNotificationData> notifications = LocalNotificationIntegration.GetNotifications();

			bool doResetBadgeNumber = false;

			for (int i = 0; i < notifications.Count; i++)
			{
				LocalNotificationData notification = notifications[i];

				// The badge-clear notification carries -1, so on its own it never requests another
				// reset; otherwise every Update would re-trigger the clear it had just received.
				if (notification.badgeNumber >= 0)
				{
					doResetBadgeNumber = true;
				}

				if (!String.Equals(notification.notificationId, clearNotificationId))
				{
					if (onLocalNotificationShown != null)
					{
						onLocalNotificationShown(notification);
					}
				}
			}

			// Reset and clear run once per batch, after every notification has gone to listeners,
			// and are skipped entirely when nothing arrived.
			if (notifications.Count > 0)
			{
				if (doResetBadgeNumber)
				{
					ResetBadgeNumber();
				}
				SPLogger.LogDebug("Clear notifications", VerboseLoggingFlags.None);
				LocalNotificationIntegration.ClearNotifications();
			}
		}

		public void ResetBadgeNumber()
		{
			LocalNotificationIntegration.TriggerNotificationNow(clearNotificationId, string.Empty, -1);
		}

		void AppStart()
		{
			ResetBadgeNumber();
		}

		/// <summary>
		/// A pauseStatus of false means the app is resuming, so the badge is cleared again at that
		/// point.
		/// </summary>
		public void OnApplicationPause(bool pauseStatus)
		{
			if (!pauseStatus)
			{
				AppStart();
			}
		}
	}
}
