/*
 * Request payload assigning the player to a group of an experiment, with the same two fields as
 * the acknowledge payload but its own type tag.
 */
using TeltaRex.Client.Web.DTO;

namespace landetor.Client.DTO.Events.GameEvents.Request
{
    public class AssignToExperimentGroupEventData : EventRequestData
    {
        public string experimentId;
        public int groupIndex;

        public AssignToExperimentGroupEventData(string experimentId, int groupIndex)
        {
            this.experimentId = experimentId;
            this.groupIndex = groupIndex;
            type = "AssignToExperimentGroupEventData";
        }
    }
}
