/*
 * Pairs an install id with a list of game events that starts empty rather than null.
 */
using System.Collections.Generic;
using TeltaRex.Client.API.DataTypes;

namespace TeltaRex.Client.Web.DTO.GameEvent
{
    public class GameEventQueue
    {
        public string installId;
        public List<API.DataTypes.GameEvent> gameEvents = new List<API.DataTypes.GameEvent>();
    }
}
