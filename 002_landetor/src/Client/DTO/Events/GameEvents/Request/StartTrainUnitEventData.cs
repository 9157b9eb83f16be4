/*
 * Request payload naming the unit whose training starts; CompleteTrainUnitEventData has the same
 * single field.
 */
using TeltaRex.Client.Web.DTO;

namespace landetor.Client.DTO.Events.GameEvents.Request
{
    public class StartTrainUnitEventData : EventRequestData
    {
        public string unitId;

        public StartTrainUnitEventData(string unitId)
        {
            this.unitId = unitId;
            this.type = "StartTrainUnitEventData";
        }
    }
}
