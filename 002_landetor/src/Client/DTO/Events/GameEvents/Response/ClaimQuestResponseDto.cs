/*
 * Response body for a claimed quest, echoing the quest id with a reward seed.
 */
using TeltaRex.Client.Web.DTO.Response;

namespace landetor.Client.DTO.Events.GameEvents.Response
{
    public class ClaimQuestResponseDto
    {
        public string questId;
        public int rewardSeed;
    }
}
