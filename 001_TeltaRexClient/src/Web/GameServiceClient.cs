/*
 * Wraps the game's HTTP calls to the player, debug and game event services. Each request method
 * builds a URL by appending path segments to a base address from ServiceEndpointData, sends it
 * through WebSender.CallWwwWithTimeout, and routes the response to a private handler. Handlers log
 * any error, then report either the body or a failure. Game state, universe and reset results go
 * to public delegate fields, while event batches report to the callback passed with the call. Each
 * handler invokes whatever is subscribed to its delegate field at the moment the response is
 * handled.
 */
using TeltaRex;
using TeltaRex.Client.API;
using TeltaRex.Client.API.DataTypes;
using TeltaRex.Client.Config;
using TeltaRex.Client.Web.DTO;
using TeltaRex.Client.Web.DTO.Response;
using UnityEngine;
using TeltaRex.Core;
using TeltaRex.Core.Logging;
using Newtonsoft.Json;

namespace TeltaRex.Client.Web
{
    public class GameServiceClient
    {
        private readonly WebSender webSender;
        private readonly ServiceEndpointData serviceEndpointData;

        /// <summary>
        /// One-shot test switch set by Debug_FailToReadResponseOfNextBatch;
        /// OnGameEventBatchResponse clears it after reporting one fake failure.
        /// </summary>
        private bool debug_failToReadResponseOfNextBatch = false;

        public GameServiceClient(WebSender webSender, ServiceEndpointData serviceEndpointData)
        {
            this.webSender = webSender;
            this.serviceEndpointData = serviceEndpointData;
        }

        public void GetGameState(string userId, string sessionId, string universeVersion)
        {
            // With userId u1, sessionId s1 and universeVersion 3, the path appended to
            // PlayerService is /player/userId/u1/sessionId/s1/universeVersion/3.
            WWW www = WwwWebHelper.Get(serviceEndpointData.PlayerService + "/player/userId/" + userId + "/sessionId/" + sessionId + "/universeVersion/" + universeVersion);
            // The lambda captures userId so the handler can hand it back to subscribers alongside
            // the result.
            webSender.CallWwwWithTimeout(www, response => { OnGetGameStateResponse(response, userId); });
        }

        public delegate void GetGameStateCompleted(string serverProgression, string userId, Error error);

        /// <summary>
        /// Starting from an empty delegate lets handlers invoke the field without a null check when
        /// nothing has subscribed.
        /// </summary>
        public GetGameStateCompleted onGetGameStateCompleted = delegate { };
        private void OnGetGameStateResponse(WwwResponse wwwResponse, string userId)
        {
            WwwWebHelper.LogError(wwwResponse);
            if (!wwwResponse.HasError())
            {
                // On success the raw response body is passed on unparsed and the error argument is
                // null.
                onGetGameStateCompleted(wwwResponse.body, userId, null);
            }
            else
            {
                // On failure the body becomes null and an Error built from the response is passed
                // instead, with userId still supplied.
                Error error = WwwWebHelper.GetErrorFromResponse(wwwResponse);
                onGetGameStateCompleted(null, userId, error);
            }
        }

        public delegate void GetUniverseCompleted(string universe, string universeVersion, bool error);

        public GetUniverseCompleted onGetUniverseCompleted = delegate { };
        public void GetUniverse(string universeVersion)
        {
            // Universe data is requested from DebugService, not PlayerService.
            WWW www = WwwWebHelper.Get(serviceEndpointData.DebugService + "/universe/version/" + universeVersion);
            webSender.CallWwwWithTimeout(www, response => { OnGetUniverseResponse(response, universeVersion); });
        }

        private void OnGetUniverseResponse(WwwResponse wwwResponse, string universeVersion)
        {
            WwwWebHelper.LogError(wwwResponse, true);
            if (!wwwResponse.HasError())
            {
                onGetUniverseCompleted(wwwResponse.body, universeVersion, false);
            }
            else
            {
                // Failure reports null for both universe and version plus a true flag; no Error
                // object is built on this path.
                onGetUniverseCompleted(null, null, true);
            }
        }

        public delegate void ResetProgressCompleted(string serverProgression, bool error);

        public void Debug_ResetProgress(string userId, string universeVersion)
        {
            WWW www = WwwWebHelper.Get(serviceEndpointData.DebugService + "/resetAll/userId/" + userId + "/universeVersion/" + universeVersion);
            // The handler is passed directly because no per-call value has to reach it.
            webSender.CallWwwWithTimeout(www, OnResetProgressResponse);
        }

        public ResetProgressCompleted onResetProgressCompleted = delegate { };
        private void OnResetProgressResponse(WwwResponse wwwResponse)
        {
            WwwWebHelper.LogError(wwwResponse);
            if (!wwwResponse.HasError())
            {
                onResetProgressCompleted(wwwResponse.body, false);
            }
            else
            {
                onResetProgressCompleted(null, true);
            }
        }

        public delegate void ListPlayersCompleted(ListPlayersResponse listPlayersResponse, bool error);

        public ListPlayersCompleted onListPlayersCompleted = delegate { };

        /// <summary>
        /// The batch string is posted as the request body, and the result goes to this call's own
        /// callback rather than a shared delegate field.
        /// </summary>
        public void GameEventBatch(string gameEventBatchData, string userId, string sessionId, GameEventBatchCallback callback)
        {
            WWW www = WwwWebHelper.Post(serviceEndpointData.GameEventService + "/game/userId/" + userId + "/sessionId/" + sessionId, gameEventBatchData);
            webSender.CallWwwWithTimeout(www, response => { OnGameEventBatchResponse(response, callback, userId); });
        }

        public void Debug_FailToReadResponseOfNextBatch()
        {
            debug_failToReadResponseOfNextBatch = true;
        }

        private void OnGameEventBatchResponse(WwwResponse wwwResponse, GameEventBatchCallback callback, string userId)
        {
            // The fake failure fires only when the callback is valid; otherwise the flag stays set
            // and this response is handled normally. The fake path also skips error logging.
            if (debug_failToReadResponseOfNextBatch && DelegateHelper.IsValidCallback(callback))
            {
                callback(string.Empty, userId, Error.FakeError());
                debug_failToReadResponseOfNextBatch = false;
                return;
            }

            WwwWebHelper.LogError(wwwResponse);
            // With an invalid callback the response is only logged and nothing is reported.
            if (DelegateHelper.IsValidCallback(callback))
            {
                if (!wwwResponse.HasError())
                {
                    callback(wwwResponse.body, userId, null);
                }
                else
                {
                    Error error = WwwWebHelper.GetErrorFromResponse(wwwResponse);
                    // On failure this path passes an empty string as the body, not null, matching
                    // the fake failure above.
                    callback("", userId, error);
                }
            }
        }
    }
}
