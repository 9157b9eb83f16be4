/*
 * Cheat request payload that clears one rune slot on a unit; the constructor takes the unit id
 * first, the reverse of the field order.
 */
using TeltaRex.Client.Web.DTO;

namespace landetor.Client.DTO.Events.GameEvents.Request.Cheat
{
    public class ClearRuneSlotEventData : EventRequestData
    {
        public int runeSlotPosition;
        public string unitId;

        public ClearRuneSlotEventData(string unitId, int runeSlotPosition)
        {
            this.runeSlotPosition = runeSlotPosition;
            this.unitId = unitId;
            type = "ClearRuneSlotEventData";
        }
    }
}
