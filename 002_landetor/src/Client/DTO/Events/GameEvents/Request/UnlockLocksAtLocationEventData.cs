/*
 * Request payload unlocking the locks at one location, carrying only the location id beside the
 * type tag.
 */
using TeltaRex.Client.Web.DTO;

namespace landetor.Client.DTO.Events.GameEvents.Request
{
    public class UnlockLocksAtLocationEventData : EventRequestData
    {
        public string locationId;

        public UnlockLocksAtLocationEventData(string locationId)
        {
            this.locationId = locationId;
            this.type = "UnlockLocksAtLocationEventData";
        }
    }
}
