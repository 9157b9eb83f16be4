/*
 * Sends player events to the player service as JSON POST requests. The three public senders differ
 * only in the URL path they append and the identity they require: open events need none,
 * non-session events need a stored user id, and regular events need that user id plus
 * SessionHandler.SessionId. The two checked senders log a warning and return false instead of
 * sending when a required value is empty. All of them go through DoSendPlayerEvent, which wraps
 * and serializes the event and hands it to WebSender with the caller's callback.
 */
using TeltaRex;
using TeltaRex.Client.Config;
using TeltaRex.Client.Session;
using TeltaRex.Client.Web.DTO;
using TeltaRex.Core.Logging;
using Newtonsoft.Json;
using UnityEngine;

namespace TeltaRex.Client.Web
{
    public class PlayerEventSender
    {
        private readonly WebSender webSender;
        private readonly ServiceEndpointData serviceEndpointData;
        private readonly IClientSaveData clientSaveData;

        public PlayerEventSender(WebSender webSender, ServiceEndpointData serviceEndpointData, IClientSaveData clientSaveData)
        {
            this.webSender = webSender;
            this.serviceEndpointData = serviceEndpointData;
            this.clientSaveData = clientSaveData;
        }

        public void SendOpenPlayerEvent(string playerEventType, EventRequestData playerEventRequestData, WebSender.WwwResponseCompleted wwwCallback)
        {
            // Posts to the bare /player/ path with no identity check, so it can be used before a
            // user id exists.
            DoSendPlayerEvent(playerEventType, playerEventRequestData, wwwCallback, "/player/");
        }

        public bool SendNonSessionIdPlayerEvent(string playerEventType, EventRequestData playerEventRequestData, WebSender.WwwResponseCompleted wwwCallback)
        {
            if (string.IsNullOrEmpty(GetUserId()))
            {
                SPLogger.LogWarning("User not logged in, not sending playerEvent: " + playerEventType + " UserId: " + GetUserId());
                return false;
            }

            DoSendPlayerEvent(playerEventType, playerEventRequestData, wwwCallback, "/player/userId/" + GetUserId());
            return true;
        }

        /// <summary>
        /// A true result means the request was handed to WebSender, not that the server accepted
        /// it; the outcome reaches wwwCallback.
        /// </summary>
        public bool SendPlayerEvent(string playerEventType, EventRequestData playerEventRequestData, WebSender.WwwResponseCompleted wwwCallback)
        {
            if (string.IsNullOrEmpty(GetUserId()) || string.IsNullOrEmpty(SessionHandler.SessionId))
            {
                // The warning shows the user id but only whether the session id is present, never
                // its value.
                SPLogger.LogWarning("User not logged in, or session not acquired, not sending playerEvent: " + playerEventType + " UserId: " + GetUserId() + " SessionId: " + (string.IsNullOrEmpty(SessionHandler.SessionId) ? "missing" : "present"));
                return false;
            }

            // With user u1 and session s1 this posts to PlayerService +
            // /player/userId/u1/sessionId/s1.
            DoSendPlayerEvent(playerEventType, playerEventRequestData, wwwCallback, "/player/userId/" + GetUserId() + "/sessionId/" + SessionHandler.SessionId);
            return true;
        }

        private void DoSendPlayerEvent(string playerEventType, EventRequestData playerEventRequestData, WebSender.WwwResponseCompleted wwwCallback, string playerSubEndpoint)
        {
            PlayerEventWrapper playerEventWrapper = new PlayerEventWrapper();
            // The event type and data are nested under a playerEvent member before being
            // serialized as the request body.
            playerEventWrapper.playerEvent = new PlayerEventRequest(playerEventType, playerEventRequestData);

            WWW www = WwwWebHelper.Post(serviceEndpointData.PlayerService + playerSubEndpoint, JsonConvert.SerializeObject(playerEventWrapper));
            webSender.CallWwwWithTimeout(www, wwwCallback);
        }

        private string GetUserId()
        {
            // Read from clientSaveData on every call rather than cached in this class.
            return clientSaveData.GetUserData().userId;
        }
    }
}
