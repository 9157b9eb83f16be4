/*
 * Cheat request payload removing an amount of one item; the constructor stores both values and
 * sets the type tag.
 */
using TeltaRex.Client.Web.DTO;

namespace landetor.Client.DTO.Events.GameEvents.Request.Cheat
{
    public class DiscardItemEventData : EventRequestData
    {
        public string itemId;
        public int amount;

        public DiscardItemEventData(string itemId, int amount)
        {
            this.itemId = itemId;
            this.amount = amount;
            this.type = "DiscardItemEventData";
        }
    }
}
