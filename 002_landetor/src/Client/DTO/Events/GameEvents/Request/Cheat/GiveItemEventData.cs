/*
 * Cheat request payload granting an amount of an item; it has the same shape as the discard
 * payload and differs only in its type tag.
 */
using TeltaRex.Client.Web.DTO;

namespace landetor.Client.DTO.Events.GameEvents.Request.Cheat
{
    public class GiveItemEventData : EventRequestData
    {
        public string itemId;
        public int amount;

        public GiveItemEventData(string itemId, int amount)
        {
            this.itemId = itemId;
            this.amount = amount;
            this.type = "GiveItemEventData";
        }
    }
}
