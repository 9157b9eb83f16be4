/*
 * Request payload unlocking a unit by spending a summon stone item; both ids are strings, so the
 * argument order, unit then item, is not checked by the compiler.
 */
using TeltaRex.Client.Web.DTO;

namespace landetor.Client.DTO.Events.GameEvents.Request
{
    public class UnlockUnitWithSummonStoneEventData : EventRequestData
    {
        public string unitId;
        public string itemId;

        public UnlockUnitWithSummonStoneEventData(string unitId, string itemId)
        {
            this.unitId = unitId;
            this.itemId = itemId;
            type = "UnlockUnitWithSummonStoneEventData";
        }
    }
}
