/*
 * Cheat request payload that sets a reward schedule's claim count and last-claim time directly;
 * its three fields mirror RewardSchedulePlayerStateDto and ClaimScheduledRewardResponseDto.
 */
using TeltaRex.Client.Web.DTO;

namespace landetor.Client.DTO.Events.GameEvents.Request.Cheat
{
    public class SetClaimedScheduledRewardsEventData : EventRequestData
    {
        public string rewardScheduleId;
        public int numClaimedRewards;
        /// <summary>
        /// Passed through as a string; nothing here parses or checks its format.
        /// </summary>
        public string lastClaimedOn;

        public SetClaimedScheduledRewardsEventData(
            string rewardScheduleId,
            int numClaimedRewards,
            string lastClaimedOn)
        {
            this.rewardScheduleId = rewardScheduleId;
            this.numClaimedRewards = numClaimedRewards;
            this.lastClaimedOn = lastClaimedOn;
            type = "SetClaimedScheduledRewardsEventData";
        }
    }
}
