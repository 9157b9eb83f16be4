/*
 * Cheat request payload for removing a unit from the lineup, keyed only by a unit element string
 * rather than by a unit id.
 */
using TeltaRex.Client.Web.DTO;

namespace landetor.Client.DTO.Events.GameEvents.Request.Cheat
{
    public class RemoveUnitFromLineupEventData : EventRequestData
    {
        public string unitElement;

        public RemoveUnitFromLineupEventData(string unitElement)
        {
            this.unitElement = unitElement;
            type = "RemoveUnitFromLineupEventData";
        }
    }
}
