/*
 * Request payload setting a rune in a unit's slot position; like ClearRuneSlotEventData, the
 * constructor takes the unit id before the position.
 */
using TeltaRex.Client.Web.DTO;

namespace landetor.Client.DTO.Events.GameEvents.Request
{
    public class SetRuneEventData : EventRequestData
    {
        public int runeSlotPosition;
        public string unitId;

        public SetRuneEventData(string unitId, int runeSlotPosition)
        {
            this.runeSlotPosition = runeSlotPosition;
            this.unitId = unitId;
            type = "SetRuneEventData";
        }
    }
}
