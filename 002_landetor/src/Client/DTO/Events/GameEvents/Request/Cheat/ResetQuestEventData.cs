/*
 * Cheat request payload naming one quest to reset, carried as questId beside the type tag.
 */
using TeltaRex.Client.Web.DTO;

namespace landetor.Client.DTO.Events.GameEvents.Request.Cheat
{
    public class ResetQuestEventData : EventRequestData
    {
        public string questId;

        public ResetQuestEventData(string questId)
        {
            this.questId = questId;
            type = "ResetQuestEventData";
        }
    }
}
