/*
 * Request payload clearing one equipment slot; unlike ApplyEquipmentEventData it carries no item
 * id.
 */
using TeltaRex.Client.Web.DTO;

namespace landetor.Client.DTO.Events.GameEvents.Request
{
    public class RemoveEquipmentEventData : EventRequestData
    {
        public string equipmentSlot;

        public RemoveEquipmentEventData(string equipmentSlot)
        {
            this.equipmentSlot = equipmentSlot;
            this.type = "RemoveEquipmentEventData";
        }
    }
}
