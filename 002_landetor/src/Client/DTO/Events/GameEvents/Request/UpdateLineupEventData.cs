/*
 * Request payload placing a unit into the lineup position for a unit element;
 * RemoveUnitFromLineupEventData uses the same element key.
 */
using TeltaRex.Client.Web.DTO;

namespace landetor.Client.DTO.Events.GameEvents.Request
{
    public class UpdateLineupEventData : EventRequestData
    {
        public string unitElement;
        public string unitId;

        public UpdateLineupEventData(string unitElement, string unitId)
        {
            this.unitElement = unitElement;
            this.unitId = unitId;
            type = "UpdateLineupEventData";
        }
    }
}
