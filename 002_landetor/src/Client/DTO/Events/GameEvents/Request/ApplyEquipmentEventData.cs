/*
 * Request payload that puts an item into an equipment slot; the constructor copies both
 * identifiers and sets the inherited type tag.
 */
using TeltaRex.Client.Web.DTO;

namespace landetor.Client.DTO.Events.GameEvents.Request
{
    public class ApplyEquipmentEventData : EventRequestData
    {
        public string equipmentSlot;
        public string itemId;

        public ApplyEquipmentEventData(string equipmentSlot, string itemId)
        {
            this.equipmentSlot = equipmentSlot;
            this.itemId = itemId;
            type = "ApplyEquipmentEventData";
        }
    }
}
