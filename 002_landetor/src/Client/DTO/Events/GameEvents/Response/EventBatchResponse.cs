/*
 * Batch response implementing IBatchResponse that pairs the list of returned events with a player
 * state snapshot; both fields stay null unless something assigns them.
 */
using System.Collections.Generic;
using TeltaRex.Client.API.BatchResponse;
using landetor.Client.DTO.PlayerState;
using TeltaRex.Core;

namespace landetor.Client.DTO.Events.GameEvents.Response
{
    public class EventBatchResponse : IBatchResponse
    {
        public List<Event> events;
        public PlayerStateDto player;

        [Preserve]
        public EventBatchResponse()
        {
        }
    }
}
