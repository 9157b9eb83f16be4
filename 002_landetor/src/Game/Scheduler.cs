namespace landetor.Game {
    using System;

    using UnityEngine;
    
    using TeltaRex.Core.Logging;

    using landetor.Content;
    using landetor.Game;
    using landetor.UserProgress;

    public class Scheduler : SPScriptableObject {
        public string id;

        [Header("Scheduler data")]
        /* What kind of Scheduler this is */
        public SchedulerType type;

        /* At least for this amount of minutes should the Scheduler be open past openTime, 0 means the Scheduler is open until closeTime */
        public int openForMinimumMinutes;

        [Header("Generic scheduler")]
        /* Values used by the generic scheduler */
        public GenericScheduler genericScheduler;
    }

    [Serializable]
    public class GenericScheduler {

        /* The first moment of the schedule */
        [Tooltip("Start time for the schedule")]
        public string startTime;

        /* The latest moment of the schedule */
        [Tooltip("End time for the schedule")]
        public string endTime;

        /* How long will the schedule be open */
        [Tooltip("How long will the schedule be open")]
        public Duration openDuration;

        /* How long will the schedule be closed */
        [Tooltip("How long will the schedule be closed until it opens again")]
        public Duration closedDuration;

        /* How long will the schedule be open at a minimum, when opened */
        [Tooltip("How long will the schedule be open at a minimum after opening")]
        public Duration minimumOpenDuration;

        // Cached parsed times
        private DateTime? startDateTime;
        private DateTime? endDateTime;

        public GenericScheduler(){
        }

        /*
         * Parses the startTime string into a DateTime and returns it 
         */
        public DateTime GetStartTime(){
            if (!startDateTime.HasValue) {
                DateTime value;
                if (!DateTime.TryParse(startTime, out value))
                {
                    // On a failed parse value stays at its default, which is then cached and
                    // reused.
                    SPLogger.LogError("Failed to parse start time of schedule: ");
                }

                startDateTime = value;
            }

            return startDateTime.Value;
        }

        /*
         * Parses the endTime string into a DateTime and returns it 
         */
        public DateTime GetEndTime()
        {
            if (!endDateTime.HasValue) {
                if (!string.IsNullOrEmpty(endTime))
                {
                    DateTime value;
                    if (!DateTime.TryParse(endTime, out value))
                    {
                        SPLogger.LogError("Failed to parse end time of schedule: ");
                    }

                    endDateTime = value;
                }
                else
                {
                    // Without an end time the end equals the start.
                    endDateTime = GetStartTime();
                }
            }

            return endDateTime.Value;
        }

        /**
         * Gets the timespan for how long each opening/slot is open
         */
        public TimeSpan GetOpenTimeSpan()
        {
            return openDuration.GetTimeSpan();
        }

        /*
         * Gets the timespan of a slot
         */
        public TimeSpan GetSlotLength()
        {
            return openDuration.GetTimeSpan() + closedDuration.GetTimeSpan();
        }

        /*
         * Calculates what slot a point in time falls into, based on the time passed since the start of the schedule
         * and the slot length (open time plus closed time).
         */
        private long GetSlot(TimeSpan timeSinceStart, TimeSpan slotLength) {
            long result = 0;

            // A zero slot length would divide by zero, so everything falls in slot 0.
            if (slotLength.TotalSeconds > 0) {
                // Truncates toward zero, e.g. 7 h since start with 2 h open and 3 h closed is slot
                // 1; times before the start also fall in slot 0.
                result = (long)(timeSinceStart.TotalSeconds / slotLength.TotalSeconds);
            }

            return result;
        }

        /**
         * Gets the start time of the slot that slotTime falls into
         * Slot refers to a durationception of a period that is repeated, where the period is defined by a fixed open time that will
         * be the same across all slots (e.g 2h or 30m) and a fixed closed time that will be the same across all slots (e.g 3h or 1h)
         */
        public DateTime GetCurrentSlotStartTime(DateTime slotTime) {
            TimeSpan slotLength = GetSlotLength();
            DateTime timeStart = GetStartTime();
            TimeSpan timeSinceStart = slotTime - timeStart;

            long slot = GetSlot(timeSinceStart, slotLength);

            // With the example above the slot starts 5 h after the schedule start, and the open
            // part lasts openDuration from there.
            return timeStart.AddSeconds(slotLength.TotalSeconds * slot);
        }
    }
}
