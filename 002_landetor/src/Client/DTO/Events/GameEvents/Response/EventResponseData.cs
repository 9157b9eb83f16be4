/*
 * Response shape holding only a type string, with a [Preserve] parameterless constructor.
 */
using TeltaRex.Client.Web.DTO.Response;
using TeltaRex.Core;

namespace landetor.Client.DTO.Events.GameEvents.Response
{
    public class EventResponseData
    {
        public string type;

        [Preserve]
        public EventResponseData()
        {
        }
    }
}
