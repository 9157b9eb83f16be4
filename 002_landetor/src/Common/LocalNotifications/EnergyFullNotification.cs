/*
 * Keeps an "energy full" local notification scheduled while the player's energy is below a quarter
 * of its maximum, and cancels it otherwise. Every energy change calls Update through the
 * constructor's subscription, and Update can also be called directly to re-check.
 */
using System;
using landetor.Game;
using landetor.UserProgress;

namespace landetor.Common.LocalNotifications
{
    public class EnergyFullNotification : NotificationTrigger
    {
        private LocalNotificationSystem localNotificationSystem;
        private readonly EnergyProgression energyProgression;

        private readonly string notificationId = "energy_full";
        private readonly float outOfEnergyCutOff = 0.25f;

        public EnergyFullNotification(LocalNotificationSystem localNotificationSystem, UserProgression userProgression)
        {
            this.localNotificationSystem = localNotificationSystem;
            energyProgression = userProgression.energyProgression;
            energyProgression.onEnergyChanged += OnEnergySpent;
        }

        private bool IsLowOnEnergy(DateTime utcNow)
        {
            int currentEnergy = energyProgression.GetCurrentEnergy(utcNow);
            int maxEnergy = energyProgression.GetMaxEnergy();
            // The cast makes this a float division. With 2 of 10 energy the fraction is 0.2, below
            // the 0.25 cutoff. With 3 of 10 it is 0.3, which leads to a cancel. Integer division
            // would give 0 for both.
            float fractionEnergy = (float)currentEnergy / maxEnergy;
            return fractionEnergy < outOfEnergyCutOff;
        }

        public bool IsTriggering()
        {
            return IsLowOnEnergy(DateTime.UtcNow);
        }

        public void OnEnergySpent()
        {
            Update();
        }

        public void Update()
        {
            // One captured instant feeds both the low-energy test and the full-energy time, so the
            // two agree.
            var utcNow = DateTime.UtcNow;
            if (IsLowOnEnergy(utcNow))
            {
                DateTime nextEnergy = energyProgression.GetNextFullEnergyTime(utcNow);
                DateTime noonReady = NotificationUtl.NiceTime(nextEnergy.ToLocalTime());
                DateTime scheduleTime = noonReady.ToUniversalTime();
                localNotificationSystem.RescheduleNotification(notificationId, "Energy full, time to play!", scheduleTime, 1);
            }
            else
            {
                localNotificationSystem.CancelScheduledNotification(notificationId);
            }
        }
    }
}
