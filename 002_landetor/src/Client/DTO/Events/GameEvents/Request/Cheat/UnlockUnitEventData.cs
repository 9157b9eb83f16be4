/*
 * Cheat request payload naming one unit to unlock; UnlockUnitWithSummonStoneEventData also names
 * the item used.
 */
using TeltaRex.Client.Web.DTO;

namespace landetor.Client.DTO.Events.GameEvents.Request.Cheat
{
    public class UnlockUnitEventData : EventRequestData
    {
        public string unitId;

        public UnlockUnitEventData(string unitId)
        {
            this.unitId = unitId;
            this.type = "UnlockUnitEventData";
        }
    }
}
