/*
 * Sends one game event, optionally at once and resetting the retry timer, and returns a long.
 */
using TeltaRex.Client.API.DataTypes;

namespace landetor.Client.Services
{
    public interface IGameEventSender
    {
        long SendGameEvent(GameEvent gameEvent, bool sendItNow, bool resetGameEventRetryTimer);
    }
}
