/*
 * Client for the user service: app start, anonymous connect, new-user registration, username and
 * password connect and registration, Facebook connect, log upload and a timeout test. Most calls
 * post JSON through WwwWebHelper and WebSender; CONNECT and REGISTER_USER go through
 * PlayerEventSender and are decoded with PlayerEventResponseDeserializer. Each response handler
 * first logs the response, then invokes its public callback field with the result values, or with
 * nulls plus an Error built from the response. Callback fields start as empty lambdas, so a call
 * made before one is assigned completes without effect.
 */
using TeltaRex.Client.API.DataTypes;
using TeltaRex.Client.Config;
using TeltaRex.Client.Web.DTO;
using TeltaRex.Client.Web.DTO.Request;
using TeltaRex.Client.Web.DTO.Response;
using TeltaRex.Core.Logging;
using UnityEngine;
using Newtonsoft.Json;

namespace TeltaRex.Client.Web
{
    public class UserServiceClient
    {
        /// <summary>
        /// The trailing error defaults to null; success handlers omit it, and failure handlers pass
        /// null for every value plus the Error.
        /// </summary>
        public delegate void AppStartCompleted(string status, string customMessage, string serverTimeMillis, string serverVersion, Error error = null);

        public delegate void ConnectCompleted(string userId, string clientSecret, string sessionId, Error error = null);

        public delegate void FacebookConnectCompleted(string serverUserId, string sessionId, Error error = null);

        /// <summary>
        /// PgConnectCompleted and PgRegisterUserCompleted order their values differently;
        /// OnPgRegisterUser passes sessionId before the server user id.
        /// </summary>
        public delegate void PgConnectCompleted(string userId, string username, string password, string sessionId, Error error = null);

        public delegate void PgRegisterUserCompleted(string username, string password, string sessionId, string serverUserId, Error error = null);

        public delegate void RegisterNewUserCompleted(string userId, string clientSecret, string sessionId, Error error = null);

        private readonly PlayerEventSender playerEventSender;
        /// <summary>
        /// Each callback starts as an empty lambda so handlers can invoke it without a null check;
        /// assigning replaces the default, and += adds to it.
        /// </summary>
        public AppStartCompleted onAppStartCompleted = (status, customMessage, serverTimeMillis, serverVersion, error) => { };
        public ConnectCompleted onConnectCompleted = (userId, clientSecret, sessionId, error) => { };
        public FacebookConnectCompleted onFacebookConnectCompleted = (serverUserId, sessionId, error) => { };
        public PgConnectCompleted onPgConnectCompleted = (userId, username, password, sessionId, error) => { };
        public PgRegisterUserCompleted onPgRegisterUserCompleted = (username, password, sessionId, serverUserId, error) => { };
        public RegisterNewUserCompleted onRegisterNewUserCompleted = (userId, clientSecret, sessionId, error) => { };


        private readonly ServiceEndpointData serviceEndpointData;
        private readonly WebSender webSender;

        public UserServiceClient(WebSender webSender, ServiceEndpointData serviceEndpointData,
            PlayerEventSender playerEventSender)
        {
            this.webSender = webSender;
            this.serviceEndpointData = serviceEndpointData;
            this.playerEventSender = playerEventSender;
        }


        /// <summary>
        /// Asks the debug service to delay its reply 5000 ms while allowing only 3000 ms, so the
        /// expected outcome is the timeout branch of OnTimeoutTest.
        /// </summary>
        public void TestTimeout()
        {
            var sleepTime = 5000;
            var www = WwwWebHelper.Get(serviceEndpointData.DebugService + "/artificialDelay/delayInMs/" + sleepTime);
            webSender.CallWwwWithTimeout(www, OnTimeoutTest, 3000);
        }

        /// <summary>
        /// Only logs which of three outcomes happened: the reply returned, a timeout, or another
        /// error.
        /// </summary>
        private void OnTimeoutTest(WwwResponse wwwResponse)
        {
            WwwWebHelper.LogError(wwwResponse);
            if (!wwwResponse.HasError())
            {
                SPLogger.LogDebug("LONG-CALL WAS RETURNED!!!", VerboseLoggingFlags.None);
            }
            else
            {
                if (wwwResponse.timeout)
                {
                    SPLogger.LogDebug("A TIMEOUT WAS HAD", VerboseLoggingFlags.None);
                }
                else
                {
                    SPLogger.LogWarning("ANOTHER ERROR WAS HAD: " + wwwResponse.error + ": " + wwwResponse.body);
                }
            }
        }

        public void UploadLogToServer(string logText, string userId)
        {
            // userId is inserted into the URL path as given; the body is sent as text/plain with
            // the admin Basic auth header, and skipLog is set so the log text is not echoed into
            // the debug log.
            var www = WwwWebHelper.Post($"{serviceEndpointData.LogService}/storeClientLog/userId/{userId}", logText,
                WwwWebHelper.GetAdminBasicAuthHeader(), "text/plain", true);
            // Allows 60000 ms, against the 8000 ms used by the other calls here.
            webSender.CallWwwWithTimeout(www, OnFileUploaded, 60000);
        }

        /// <summary>
        /// Reports only through the log; no callback fires for uploads.
        /// </summary>
        private void OnFileUploaded(WwwResponse wwwResponse)
        {
            WwwWebHelper.LogError(wwwResponse);
            if (!wwwResponse.HasError())
            {
                SPLogger.LogDebug("Logs uploaded to server", VerboseLoggingFlags.None);
            }
            else
            {
                SPLogger.LogError("Logs failed to upload to server");
            }
        }

        /// <summary>
        /// Parameter order differs from the AppStartRequest constructor, which takes deviceName
        /// before deviceType, so the call below passes them in that order; gameVersion becomes
        /// appVersion and universeHash becomes universeVersion.
        /// </summary>
        public void AppStart(string appId, string apiVersion, string os, string deviceType, string deviceName,
            string locale, string userId, string gameVersion, string universeHash, string deviceId)
        {
            var appStartRequest = new AppStartRequest(appId, apiVersion, os, deviceName, deviceType, locale, userId,
                gameVersion, universeHash, deviceId);
            // Field names of AppStartRequest become the JSON keys, so renaming a field changes the
            // request.
            var postData = JsonConvert.SerializeObject(appStartRequest);

            var www = WwwWebHelper.Post(serviceEndpointData.UserService + "/appStart", postData, null,
                "application/json");

            webSender.CallWwwWithTimeout(www, OnAppStart, 8000);
        }

        /// <summary>
        /// serverTime and latestUniverseVersion go through as the serverTimeMillis and
        /// serverVersion strings without parsing.
        /// </summary>
        private void OnAppStart(WwwResponse wwwResponse)
        {
            WwwWebHelper.LogError(wwwResponse);
            if (!wwwResponse.HasError())
            {
                var appStartResponse = JsonConvert.DeserializeObject<AppStartResponse>(wwwResponse.body);
                onAppStartCompleted(appStartResponse.status, appStartResponse.customMessage,
                    appStartResponse.serverTime,
                    appStartResponse.latestUniverseVersion);
            }
            else
            {
                var error = WwwWebHelper.GetErrorFromResponse(wwwResponse);
                onAppStartCompleted(null, null, null, null, error);
            }
        }


        /// <summary>
        /// The anonymous object's property names become the JSON keys userId, clientSecret,
        /// username and pgPassword, so renaming these parameters changes the request body.
        /// </summary>
        public void PgConnect(string userId, string clientSecret, string username, string pgPassword)
        {
            var postData = JsonConvert.SerializeObject(new { userId, clientSecret, username, pgPassword });

            var www = WwwWebHelper.Post(serviceEndpointData.UserService + "/pgConnect", postData, null,
                "application/json");

            // The lambda captures username and pgPassword because the reply carries only userData;
            // the handler returns them to the caller alongside the server ids.
            webSender.CallWwwWithTimeout(www, (response) => OnPgConnect(response, username, pgPassword), 8000);
        }

        private void OnPgConnect(WwwResponse wwwResponse, string username, string pgPassword)
        {
            WwwWebHelper.LogError(wwwResponse);
            if (!wwwResponse.HasError())
            {
                var connectResponse =
                    JsonConvert.DeserializeObject<ConnectResponse>(wwwResponse.body);
                // Credentials come from the request; userId and sessionId come from the reply.
                onPgConnectCompleted(connectResponse.userData.userId, username, pgPassword,
                    connectResponse.userData.sessionId);
            }
            else
            {
                var error = WwwWebHelper.GetErrorFromResponse(wwwResponse);
                onPgConnectCompleted(null, null, null, null, error);
            }
        }

        public void PgRegisterUser(string userId, string username, string clientSecret, string pgPassword)
        {
            // JSON keys again follow the variable names, so renaming any of these four changes the
            // body.
            var postData = JsonConvert.SerializeObject(new { userId, username, clientSecret, pgPassword });

            var www = WwwWebHelper.Post(serviceEndpointData.UserService + "/pgRegisterUser", postData, null,
                "application/json");

            webSender.CallWwwWithTimeout(www, (response) => OnPgRegisterUser(response, username, pgPassword), 8000);
        }

        private void OnPgRegisterUser(WwwResponse wwwResponse, string username, string pgPassword)
        {
            WwwWebHelper.LogError(wwwResponse);
            if (!wwwResponse.HasError())
            {
                // Registration replies share the ConnectResponse shape.
                var connectResponse = JsonConvert.DeserializeObject<ConnectResponse>(wwwResponse.body);
                onPgRegisterUserCompleted(username, pgPassword, connectResponse.userData.sessionId,
                    connectResponse.userData.userId);
            }
            else
            {
                var error = WwwWebHelper.GetErrorFromResponse(wwwResponse);
                onPgRegisterUserCompleted(null, null, null, null, error);
            }
        }

        /// <summary>
        /// Builds a ConnectEventData payload tagged with its type name and sends it as a CONNECT
        /// player event through SendNonSessionIdPlayerEvent.
        /// </summary>
        public void AnonymousConnect(string userId, string clientSecret, DeviceDataInfoForTracking deviceDataInfo)
        {
            var connectEventData =
                new ConnectEventData(userId, clientSecret,
                    new DeviceDataDto(deviceDataInfo));
            playerEventSender.SendNonSessionIdPlayerEvent("CONNECT", connectEventData,
                (response) => OnConnect(response, clientSecret));
        }

        /// <summary>
        /// The reply is wrapped in an event result, so it is decoded with
        /// PlayerEventResponseDeserializer instead of a direct parse; clientSecret comes from the
        /// captured request value.
        /// </summary>
        private void OnConnect(WwwResponse wwwResponse, string clientSecret)
        {
            WwwWebHelper.LogError(wwwResponse);
            if (!wwwResponse.HasError())
            {
                var connectResponse =
                    PlayerEventResponseDeserializer.DeserializePlayerEvent<ConnectResponse>(wwwResponse.body);
                onConnectCompleted(connectResponse.userData.userId, clientSecret,
                    connectResponse.userData.sessionId);
            }
            else
            {
                var error = WwwWebHelper.GetErrorFromResponse(wwwResponse);
                onConnectCompleted(null, null, null, error);
            }
        }

        /// <summary>
        /// Sends a REGISTER_USER player event through SendOpenPlayerEvent; the client secret is
        /// captured for the callback because the reply shape has no secret field.
        /// </summary>
        public void RegisterNewUser(string clientSecret, DeviceDataInfoForTracking deviceDataInfo)
        {
            var registerEventData = new RegisterUserEventData(clientSecret,
                new DeviceDataDto(deviceDataInfo));
            playerEventSender.SendOpenPlayerEvent("REGISTER_USER", registerEventData,
                (response) => OnRegisterNewUser(response, clientSecret));
        }

        private void OnRegisterNewUser(WwwResponse wwwResponse, string clientSecret)
        {
            WwwWebHelper.LogError(wwwResponse);
            if (!wwwResponse.HasError())
            {
                // Decoded as ConnectResponse, the same shape as the connect reply.
                var registerResponse =
                    PlayerEventResponseDeserializer.DeserializePlayerEvent<ConnectResponse>(wwwResponse.body);
                onRegisterNewUserCompleted(registerResponse.userData.userId, clientSecret,
                    registerResponse.userData.sessionId);
            }
            else
            {
                var error = WwwWebHelper.GetErrorFromResponse(wwwResponse);
                onRegisterNewUserCompleted(null, null, null, error);
            }
        }

        /// <summary>
        /// Posts directly to facebookConnect with the keys userId, clientSecret, fbUserId and
        /// fbAccessToken, taken from the variable names.
        /// </summary>
        public void FacebookConnect(string userId, string clientSecret, string fbUserId, string fbAccessToken)
        {
            var postData = JsonConvert.SerializeObject(new { userId, clientSecret, fbUserId, fbAccessToken });

            var www = WwwWebHelper.Post(serviceEndpointData.UserService + "/facebookConnect", postData, null,
                "application/json");

            webSender.CallWwwWithTimeout(www, OnFacebookConnect, 8000);
        }

        /// <summary>
        /// On success the callback gets the server's userId and sessionId; the Facebook id and
        /// token are not passed back.
        /// </summary>
        private void OnFacebookConnect(WwwResponse wwwResponse)
        {
            WwwWebHelper.LogError(wwwResponse);
            if (!wwwResponse.HasError())
            {
                var connectResponse = JsonConvert.DeserializeObject<ConnectResponse>(wwwResponse.body);
                onFacebookConnectCompleted(connectResponse.userData.userId, connectResponse.userData.sessionId);
            }
            else
            {
                var error = WwwWebHelper.GetErrorFromResponse(wwwResponse);
                onFacebookConnectCompleted(null, null, error);
            }
        }
    }
}
