/*
 * Base payload for player events; ConnectEventData and RegisterUserEventData set type to their
 * class names.
 */
using System;
using TeltaRex.Core;

namespace TeltaRex.Client.Web.DTO
{
    [Serializable]
    public class EventRequestData
    {
        [Preserve] public EventRequestData()
        {
        }

        public string type;
    }
}
