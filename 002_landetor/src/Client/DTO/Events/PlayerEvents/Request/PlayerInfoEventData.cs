/*
 * Player request payload asking for another user's info; its type tag is "GetPlayerInfoEventData",
 * not the class name, so tags cannot be derived from class names.
 */
using TeltaRex.Client.Web.DTO;

namespace landetor.Client.DTO.Events.PlayerEvents.Request
{
    public class PlayerInfoEventData : EventRequestData
    {
        public string requestedUserId;

        public PlayerInfoEventData(string requestedUserId)
        {
            this.requestedUserId = requestedUserId;
            type = "GetPlayerInfoEventData";
        }
    }
}
