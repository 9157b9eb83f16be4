/*
 * Player request payload listing co-present players; it carries no data beyond its type tag.
 */
using TeltaRex.Client.Web.DTO;

namespace landetor.Client.DTO.Events.PlayerEvents.Request
{
    public class ListCoPresenceEventData : EventRequestData
    {
        public ListCoPresenceEventData()
        {
            this.type = "ListCoPresenceEventData";
        }
    }
}
