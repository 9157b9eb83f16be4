/*
 * Response body holding a reward schedule's claim count and last-claim time string.
 */
namespace landetor.Client.DTO.Events.GameEvents.Response
{
    public class ClaimScheduledRewardResponseDto
    {
        public string rewardScheduleId;
        public int numClaimedRewards;
        public string lastClaimedOn;
    }
}
