/*
 * Builds schedule information for a scheduler: its minimum open minutes and two availability
 * windows, the one containing the given time and the one after it. Only Generic schedulers produce
 * real times; other types yield default SchedulerSlot instances for both windows. The second
 * window is the first shifted by one slot length, so both stay open for the same duration.
 */
using System;
using landetor.Client;
using landetor.Client.Services;
using landetor.Content;
using landetor.Game;
using UnityEngine;
using System.Collections.Generic;
using landetor.UserProgress.Data;

namespace landetor.UserProgress
{
    public static class SchedulerFactory
    {
        public static UserProgressionData.ScheduleInformation GetSchedulerInformationWithSchedulerSlots(Scheduler scheduler, DateTime utcNow)
        {
            var schedulerInformation = new UserProgressionData.ScheduleInformation();
            schedulerInformation.openForMinutesMinimum = scheduler.openForMinimumMinutes;
            schedulerInformation.schedulerSlots = new List<UserProgressionData.SchedulerSlot>();
            schedulerInformation.schedulerSlots = CreateSchedulerSlots(scheduler, utcNow);
            return schedulerInformation;
        }

        static List<UserProgressionData.SchedulerSlot> CreateSchedulerSlots(Scheduler scheduler, DateTime utcNow)
        {
            // The second slot is derived from the first, so both share the same open duration.
            var firstSlot = GetSchedulerSlot(scheduler, utcNow);
            var secondSlot = GetNextSlot(scheduler, firstSlot);

            var schedulerSlots = new List<UserProgressionData.SchedulerSlot>(2);
            schedulerSlots.Add(firstSlot);
            schedulerSlots.Add(secondSlot);
            return schedulerSlots;
        }

        public static UserProgressionData.SchedulerSlot GetSchedulerSlot(Scheduler scheduler, DateTime utcNow)
        {
            if (scheduler.type == SchedulerType.Generic)
            {
                return GetGenericSchedulerSlot(utcNow, scheduler.genericScheduler);
            }

            // Non-Generic types return an empty slot with default times.
            return new UserProgressionData.SchedulerSlot();
        }

        public static UserProgressionData.SchedulerSlot GetNextSlot(Scheduler scheduler, UserProgressionData.SchedulerSlot previousSlot)
        {
            var nextSchedulerSlot = new UserProgressionData.SchedulerSlot();
            if (scheduler.type == SchedulerType.Generic)
            {
                // Both ends shift by the slot length; with a 24 hour slot length, a 10:00 to 12:00
                // window becomes 10:00 to 12:00 on the next day.
                var timePeriodFromScheduler = scheduler.genericScheduler.GetSlotLength();
                nextSchedulerSlot.scheduledAvailabilityFrom = previousSlot.scheduledAvailabilityFrom.Add(timePeriodFromScheduler);
                nextSchedulerSlot.scheduledAvailabilityTo = previousSlot.scheduledAvailabilityTo.Add(timePeriodFromScheduler);
            }

            return nextSchedulerSlot;
        }

        static UserProgressionData.SchedulerSlot GetGenericSchedulerSlot(DateTime utcNow, GenericScheduler genericScheduler)
        {
            var schedulerSlot = new UserProgressionData.SchedulerSlot();
            schedulerSlot.scheduledAvailabilityFrom = genericScheduler.GetCurrentSlotStartTime(utcNow);
            // The window ends after the open span, which GetNextSlot keeps unchanged when shifting
            // to later slots.
            schedulerSlot.scheduledAvailabilityTo = schedulerSlot.scheduledAvailabilityFrom + genericScheduler.GetOpenTimeSpan();

            return schedulerSlot;
        }
    }
}
