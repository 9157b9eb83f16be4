/*
 * Wraps a batch and the install id in a GameEventQueue, the same type the queue processer saves to
 * disk, and serializes it with Json.NET to form the request body.
 */
using Newtonsoft.Json;
using TeltaRex.Client.API.DataTypes;
using TeltaRex.Client.Web.DTO.GameEvent;
using System.Collections.Generic;

namespace TeltaRex.Client.Managers.GameEvent
{
    public class GameEventsSerializer
    {
        public static string SerializeEventList(List<API.DataTypes.GameEvent> gameEvents, string installId)
        {
            GameEventQueue gameEventQueue = new GameEventQueue();
            gameEventQueue.gameEvents = gameEvents;
            gameEventQueue.installId = installId;

            return JsonConvert.SerializeObject(gameEventQueue);
        }
    }
}
