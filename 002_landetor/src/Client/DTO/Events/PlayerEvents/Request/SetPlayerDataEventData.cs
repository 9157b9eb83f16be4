/*
 * Player request payload setting the display name and avatar string; the constructor stores both
 * unchanged, with no length or format check.
 */
using TeltaRex.Client.Web.DTO;

namespace landetor.Client.DTO.Events.PlayerEvents.Request
{
    public class SetPlayerDataEventData : EventRequestData
    {
        public string name;
        public string avatar;

        public SetPlayerDataEventData(string name, string avatar)
        {
            this.name = name;
            this.avatar = avatar;
            type = "SetPlayerDataEventData";
        }
    }
}
