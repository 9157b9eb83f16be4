/*
 * Base shape of an event in a batch response, identified only by its eventType string.
 */
using landetor.Client.DTO.GameEvents.Common;

using TeltaRex.Core;

namespace landetor.Client.DTO.Events.GameEvents.Response
{
    public class Event
    {
        public string eventType;

        [Preserve]
        public Event()
        {
        }
    }
}
