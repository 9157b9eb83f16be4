/*
 * Request payload starting a quest by id; ClaimQuestEventData carries a questId of the same form.
 */
using TeltaRex.Client.Web.DTO;

namespace landetor.Client.DTO.Events.GameEvents.Request
{
    public class StartQuestEventData : EventRequestData
    {
        public string questId;

        public StartQuestEventData(string questId)
        {
            this.questId = questId;
            this.type = "StartQuestEventData";
        }
    }
}
