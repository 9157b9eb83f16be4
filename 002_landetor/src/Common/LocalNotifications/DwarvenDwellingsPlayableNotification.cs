/*
 * Schedules a local notification for the next availability slot of the Dwarven Dwellings location,
 * but only once the player has completed that location. The constructor subscribes to location
 * completions, so a victory there reschedules at once. Update re-checks the completion state and
 * either reschedules or cancels. Both paths use one notification id.
 */
using System;
using landetor.Game;
using landetor.UserProgress;
using landetor.UserProgress.Data;

namespace landetor.Common.LocalNotifications
{
    public class DwarvenDwellingsPlayableNotification : NotificationTrigger
    {
        private LocalNotificationSystem localNotificationSystem;
        private Universe universe;
        private UserProgression userProgression;

        private readonly string notificationId = "dwarven_dwellings_open";

        public DwarvenDwellingsPlayableNotification(LocalNotificationSystem localNotificationSystem, Universe universe,
            UserProgression userProgression)
        {
            this.localNotificationSystem = localNotificationSystem;
            this.universe = universe;
            this.userProgression = userProgression;

            userProgression.locationProgression.onLocationCompleted += OnLocationCompleted;
        }

        public bool IsTriggering()
        {
            // Matches the location by id, while OnLocationCompleted compares the Location object
            // itself.
            return userProgression.locationProgression.IsLocationCompleted(universe.standardLocations.dwarvenDwellingsLocation.id);
        }

        public void OnLocationCompleted(Location location, Difficulty difficulty, bool victory)
        {
            if (victory && location == universe.standardLocations.dwarvenDwellingsLocation)
            {
                Reschedule();
            }
        }

        private void Reschedule()
        {
            Scheduler dwarvenDwellingsScheduler = universe.standardLocations.dwarvenDwellingsLocation.unlockCriteria.scheduler;
            // The slot that contains the current UTC instant is found first, because the next slot
            // is derived from that slot rather than from the clock.
            UserProgressionData.SchedulerSlot nowSlot = SchedulerFactory.GetSchedulerSlot(dwarvenDwellingsScheduler, DateTime.UtcNow);
            UserProgressionData.SchedulerSlot nextSlot = SchedulerFactory.GetNextSlot(dwarvenDwellingsScheduler, nowSlot);
            DateTime nextAvailableTime = nextSlot.scheduledAvailabilityFrom;
            DateTime noonNextAvailableTime = NotificationUtl.NiceTime(nextAvailableTime.ToLocalTime());
            // Keeps only the date from NiceTime's result and sets the time to 12:00:00. The new
            // DateTime has unspecified kind, which ToUniversalTime treats as local, so a local
            // noon is converted back to UTC.
            DateTime rescheduledNotificationTime = new DateTime(noonNextAvailableTime.Year, noonNextAvailableTime.Month, noonNextAvailableTime.Day,
                12, 0, 0).ToUniversalTime();
            localNotificationSystem.RescheduleNotification(notificationId, "Dwarven Dwellings is ready for harvesting!", rescheduledNotificationTime, 1);
        }

        public void Update()
        {
            if (IsTriggering())
            {
                Reschedule();
            }
            else
            {
                localNotificationSystem.CancelScheduledNotification(notificationId);
            }
        }

    }
}
