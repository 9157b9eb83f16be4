/*
 * Forwards game events to the client API unless the settings turn syncing off, optionally
 * resetting the API's retry timer before sending.
 */
using TeltaRex.Client.API;
using TeltaRex.Client.API.DataTypes;

namespace landetor.Client.Services
{
    public class GameEventSender : IGameEventSender
    {
        private readonly IClientAPI clientApi;
        private readonly Settings settings;

        public GameEventSender(IClientAPI clientApi, Settings settings)
        {
            this.clientApi = clientApi;
            this.settings = settings;
        }

        public long SendGameEvent(GameEvent gameEvent, bool sendItNow, bool resetGameEventRetryTimer)
        {
            // When syncing is off nothing is sent or reset, and 0 is returned in place of the
            // API's result.
            if (settings.DontSync())
            {
                return 0;
            }
            if (resetGameEventRetryTimer)
            {
                clientApi.ResetGameEventRetryTimer();
            }
            return clientApi.SendGameEvent(gameEvent, sendItNow);
        }
    }
}
