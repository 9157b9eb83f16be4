/*
 * Request payload claiming a quest; offlineRewardSeed is nullable, so a caller can send no seed,
 * while ClaimQuestResponseDto carries a non-nullable rewardSeed.
 */
using TeltaRex.Client.Web.DTO;


namespace landetor.Client.DTO.Events.GameEvents.Request
{
    public class ClaimQuestEventData : EventRequestData
    {
        public string questId;
        public int? offlineRewardSeed;

        public ClaimQuestEventData(string questId, int? offlineRewardSeed)
        {
            this.questId = questId;
            this.offlineRewardSeed = offlineRewardSeed;
            this.type = "ClaimQuestEventData";
        }
    }
}
