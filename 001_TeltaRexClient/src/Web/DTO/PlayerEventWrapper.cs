/*
 * Pairs an event type name with its payload, and nests that pair under a playerEvent field, so the
 * serialized JSON is one level deeper.
 */
using TeltaRex.Core;

namespace TeltaRex.Client.Web.DTO
{
    public class PlayerEventWrapper
    {
        public PlayerEventRequest playerEvent;
    }


    public class PlayerEventRequest
    {
        public string playerEventType;
        public EventRequestData playerEventData;

        public PlayerEventRequest(string playerEventType, EventRequestData playerEventData)
        {
            this.playerEventData = playerEventData;
            this.playerEventType = playerEventType;
        }
    }
}
