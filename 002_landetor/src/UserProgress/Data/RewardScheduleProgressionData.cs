/*
 * Keeps one reward schedule's claim state: how many rewards have been claimed, when the last claim
 * happened and when the schedule was last dismissed. SetClaimed writes the count and the claim
 * time together. SetDismissed changes only the dismissal time and leaves the claim record as it
 * was.
 */
using System;

namespace landetor.UserProgress.Data
{
    [Serializable]
    public class RewardScheduleProgressionData
    {
        public string    rewardScheduleId;
        public    DateTime lastClaimedTime;
        public int       numClaimedRewards;
        public DateTime  lastDismissedTime;

        public int GetNumClaimedRewards()
        {
            return numClaimedRewards;
        }

        public void SetClaimed(int numClaimedRewards, DateTime claimedTime)
        {
            this.numClaimedRewards = numClaimedRewards;
            lastClaimedTime = claimedTime;
        }

        public void SetDismissed(DateTime dismissedTime)
        {
            lastDismissedTime = dismissedTime;
        }
    }
}
