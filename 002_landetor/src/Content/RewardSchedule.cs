using System;
using System.Collections.Generic;
using landetor.Game;
using landetor.Game.Loot;

namespace landetor.Content
{
    /// <summary>
    /// Designer asset for daily rewards. Each slot of the scheduler (its open plus closed time,
    /// e.g. a day) offers the next reward in the list; a period is as many slots as there are
    /// rewards, after which the rewards start over. Slots and periods count from the scheduler's
    /// start time. Without a scheduler the schedule is never active.
    /// </summary>
    public class RewardSchedule : SPScriptableObject
    {
        public string id;
        public Scheduler scheduler;
        public List<ItemAmount> rewards = new List<ItemAmount>();

        /// <summary>
        /// Active from the scheduler's start time until its end time; a scheduler whose end is not
        /// after its start never ends.
        /// </summary>
        public bool IsActive(DateTime serverNow)
        {
            if (scheduler == null)
            {
                return false;
            }

            DateTime start = scheduler.genericScheduler.GetStartTime();
            DateTime end = scheduler.genericScheduler.GetEndTime();
            return serverNow >= start && (end <= start || serverNow < end);
        }

        /// <summary>
        /// The slot's index within its period, e.g. 2 on the third day of a weekly schedule.
        /// </summary>
        public int GetSlot(DateTime serverNow)
        {
            long slot = GetAbsoluteSlot(serverNow) - GetAbsolutePeriod(serverNow) * GetSlotsPerPeriod();
            return (int)slot;
        }

        public DateTime GetPeriodStartTime(DateTime serverNow)
        {
            return GetSlotStartTime(GetAbsolutePeriod(serverNow) * GetSlotsPerPeriod());
        }

        public TimeSpan GetTimeToNextSlot(DateTime serverNow)
        {
            return GetSlotStartTime(GetAbsoluteSlot(serverNow) + 1) - serverNow;
        }

        public bool IsInALaterSlot(DateTime earlier, DateTime serverNow)
        {
            return GetAbsoluteSlot(serverNow) > GetAbsoluteSlot(earlier);
        }

        public bool IsInSamePeriod(DateTime time, DateTime serverNow)
        {
            return GetAbsolutePeriod(time) == GetAbsolutePeriod(serverNow);
        }

        /// <summary>
        /// Null for an index outside the rewards.
        /// </summary>
        public ItemAmount GetReward(int index)
        {
            if (index >= 0 && index < rewards.Count)
            {
                return rewards[index];
            }

            return null;
        }

        private long GetSlotsPerPeriod()
        {
            return Math.Max(1, rewards.Count);
        }

        /// <summary>
        /// Slots since the scheduler's start; times before the start count down from -1. A
        /// schedule without a slot length stays in slot 0.
        /// </summary>
        private long GetAbsoluteSlot(DateTime time)
        {
            if (scheduler == null)
            {
                return 0;
            }

            double slotSeconds = scheduler.genericScheduler.GetSlotLength().TotalSeconds;
            if (slotSeconds <= 0)
            {
                return 0;
            }

            return (long)Math.Floor((time - scheduler.genericScheduler.GetStartTime()).TotalSeconds / slotSeconds);
        }

        private long GetAbsolutePeriod(DateTime time)
        {
            long slot = GetAbsoluteSlot(time);
            long slotsPerPeriod = GetSlotsPerPeriod();
            // Floor division, so slot -1 is in period -1.
            return slot >= 0 ? slot / slotsPerPeriod : (slot - slotsPerPeriod + 1) / slotsPerPeriod;
        }

        private DateTime GetSlotStartTime(long slot)
        {
            if (scheduler == null)
            {
                return DateTime.MinValue;
            }

            return scheduler.genericScheduler.GetStartTime().AddSeconds(scheduler.genericScheduler.GetSlotLength().TotalSeconds * slot);
        }
    }
}
