/*
 * Cheat request payload with no fields beyond the type tag.
 */
using TeltaRex.Client.Web.DTO;

namespace landetor.Client.DTO.Events.GameEvents.Request.Cheat
{
    public class ResetAllEventData : EventRequestData
    {
        public ResetAllEventData()
        {
            type = "ResetAllEventData";
        }
    }
}
