/*
 * Request payload naming the unit whose training is completed; StartTrainUnitEventData has the
 * same single field.
 */
using TeltaRex.Client.Web.DTO;

namespace landetor.Client.DTO.Events.GameEvents.Request
{
    public class CompleteTrainUnitEventData : EventRequestData
    {
        public string unitId;

        public CompleteTrainUnitEventData(string unitId)
        {
            this.unitId = unitId;
            this.type = "CompleteTrainUnitEventData";
        }
    }
}
