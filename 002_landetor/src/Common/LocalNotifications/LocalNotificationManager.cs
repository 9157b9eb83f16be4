/*
 * Owns the notification system it creates and connects that system's shown and rescheduled events
 * to in-game info popups. It also builds the trigger set that decides what gets scheduled.
 * Triggers are evaluated once at construction, again whenever the app resumes, and after the
 * player accepts the registration prompt. TryRegisterForNotifications prompts only when its guards
 * pass, and it records the player's answer in settings and in tracking.
 */
using System;
using TeltaRex.Core.Logging;
using TeltaRex.Client.Config;
using landetor.Client.Services;
using landetor.Game;
using landetor.Menu;
using landetor.UserProgress;

namespace landetor.Common.LocalNotifications
{
    public class LocalNotificationManager
    {
        private readonly Settings settings;
        private readonly LocalNotificationSystem localNotificationSystem;
        private readonly MenuSystems menuSystems;
        private readonly FtueTrackingService ftueTrackingService;
        private readonly LocalNotificationTriggers notificationTriggers;

        public LocalNotificationManager(FtueTrackingService ftueTrackingService, Universe universe, UserProgression userProgression,
            Settings settings, MenuSystems menuSystems)
        {
            this.settings = settings;
            this.menuSystems = menuSystems;
            this.ftueTrackingService = ftueTrackingService;
            // Handlers are attached before the triggers are created and first updated, so events
            // the system raises during that first update reach them.
            localNotificationSystem = new LocalNotificationSystem();
            localNotificationSystem.onLocalNotificationShown += OnLocalNotificationShown;
            localNotificationSystem.onRescheduledLocalNotification += OnRescheduledNotification;
            notificationTriggers = new LocalNotificationTriggers(localNotificationSystem, universe, userProgression);
            notificationTriggers.Update();
        }

        public void Update()
        {
            localNotificationSystem.Update();
        }

        public void OnApplicationPause(bool pauseStatus)
        {
            // The system is told about the pause first. On resume (pauseStatus false) the triggers
            // are re-evaluated, because energy and completion state are read against the current
            // clock.
            if (localNotificationSystem != null)
            {
                localNotificationSystem.OnApplicationPause(pauseStatus);
            }
            if (!pauseStatus)
            {
                notificationTriggers.Update();
            }
        }

        private void OnLocalNotificationShown(LocalNotificationData localNotificationData)
        {
            menuSystems.NotificationView.ShowDevInfoNotification(localNotificationData.alertBody, 2.0f);
        }

        public void TryRegisterForNotifications()
        {
            // Guards run in order: never in the Editor, not when already registered, not over an
            // open popup, and not unless notificationTriggers reports triggering.
            if (DeviceData.GetPlatform() == DeviceData.Platform.Editor)
                return;

            if (settings.IsRegisteredForNotifications()) return;
            if (menuSystems.MessagePopup.IsOpen()) return;
            if (!notificationTriggers.IsTriggering()) return;

            SPLogger.LogDebug("Try register for notifications");
            menuSystems.MessagePopup.Show("Do you wish to be notified of important events in the game?", true, delegate
            {
                settings.SetRegisteredForNotifications(true);
                ftueTrackingService.TrackRegisterNotification(true);
                localNotificationSystem.RegisterForNotifications();
                // Triggers are refreshed right after registering, so pending notifications are
                // scheduled now rather than at the next resume.
                notificationTriggers.Update();
            }, delegate
            {
                settings.SetRegisteredForNotifications(false);
                ftueTrackingService.TrackRegisterNotification(false);
            }, true, "Yes please", "Not now");
        }

        public void TestLocalNotifications()
        {
            // Distinct ids keep the two test notifications, 10 and 20 seconds out, separate from
            // each other.
            localNotificationSystem.ScheduleNotification("test_10", "Test 10", DateTime.UtcNow + TimeSpan.FromSeconds(10), 1);
            localNotificationSystem.ScheduleNotification("test_20", "Test 20", DateTime.UtcNow + TimeSpan.FromSeconds(20), 1);
        }

        public void OnRescheduledNotification(string notificationId, string alertBody, DateTime fireDateUtc)
        {
            menuSystems.NotificationView.ShowDevInfoNotification("Re-scheduled " + notificationId + " notification at: " + fireDateUtc.ToLocalTime().ToString(), 10.0f);
        }
    }
}
