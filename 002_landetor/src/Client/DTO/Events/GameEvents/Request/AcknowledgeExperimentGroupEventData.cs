/*
 * Request payload telling the server the player has acknowledged an experiment group; the
 * constructor copies both values and sets the inherited type tag.
 */
using TeltaRex.Client.Web.DTO;

namespace landetor.Client.DTO.Events.GameEvents.Request
{
    public class AcknowledgeExperimentGroupEventData : EventRequestData
    {
        public string experimentId;
        public int groupIndex;

        public AcknowledgeExperimentGroupEventData(string experimentId, int groupIndex)
        {
            this.experimentId = experimentId;
            this.groupIndex = groupIndex;
            type = "AcknowledgeExperimentGroupEventData";
        }
    }
}
