/*
 * Cheat request payload naming one unit to remove by unitId, tagged with its own type string.
 */
using TeltaRex.Client.Web.DTO;

namespace landetor.Client.DTO.Events.GameEvents.Request.Cheat
{
    public class RemoveUnitEventData : EventRequestData
    {
        public string unitId;

        public RemoveUnitEventData(string unitId)
        {
            this.unitId = unitId;
            this.type = "RemoveUnitEventData";
        }
    }
}
