/*
 * Provides static notification entry points alongside one static list that all callers share.
 */
using System;
using System.Collections.Generic;
using TeltaRex.Core.Logging;

namespace landetor.Common.LocalNotifications
{
    public static class LocalNotificationIntegration
    {
        private static List<LocalNotificationData> localNotifications = new List<LocalNotificationData>();


        public static string RegisterForNotifications()
        {
            return null;
        }


        /// <summary>
        /// Returns the live list itself rather than a copy, so every caller sees and can change the
        /// same contents.
        /// </summary>
        public static List<LocalNotificationData> GetNotifications()
        {
            return localNotifications;
        }

        public static void ClearNotifications()
        {
        }

        public static void CancelScheduledNotifications()
        {
        }

        public static void TriggerNotificationNow(string notificationId, string alertBody, int badgeNumber = 1)
        {
        }


        public static bool CancelScheduledNotification(string notificationId)
        {
            bool success = false;

            return success;
        }

        public static void ScheduleNotification(string notificationId, string messageBody, DateTime fireDate, int badgeIconNumber)
        {
        }
    }
}
