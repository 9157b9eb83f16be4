/*
 * Request payload placing an item as a statue in a named slot of a unit; all three values are
 * strings, so the compiler does not check argument order.
 */
using TeltaRex.Client.Web.DTO;

namespace landetor.Client.DTO.Events.GameEvents.Request
{
    public class SetStatueEventData : EventRequestData
    {
        public string unitId;
        public string itemId;
        public string statueSlot;

        public SetStatueEventData(
            string unitId,
            string itemId,
            string statueSlot)
        {
            this.unitId = unitId;
            this.itemId = itemId;
            this.statueSlot = statueSlot;
            this.type = "SetStatueEventData";
        }
    }
}
