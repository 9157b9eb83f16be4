/*
 * Builds the game's client services around one IClientAPI and is the object the rest of the game
 * calls for connection, sync, login and debug actions. The constructor creates the tracking, game
 * event, profile and template services, optionally creates the ValleMex service, and subscribes to
 * three client API events, which it re-raises through its own public events. Most other methods
 * pass straight through to the client API. FixedUpdate pumps the ValleMex and the client API once
 * per call, Init must be called separately to start the ValleMex, and Destroy shuts it down.
 */
using System;
using TeltaRex.Client.API;
using TeltaRex.Client.API.DataTypes;
using UnityEngine;
using TeltaRex.Client.Config;
using TeltaRex.Client.Web;
using TeltaRex.Client.Web.DTO;
using TeltaRex.Client.Web.DTO.Request;
using TeltaRex.Core;
using TeltaRex.Core.Logging;
using landetor.Assets.Source.Client.Services;
using landetor.Client.DTO;
using landetor.Client.DTO.Common;
using landetor.Client.DTO.Events.PlayerEvents.Request;
using landetor.Client.DTO.Events.PlayerEvents.Response;
using landetor.Client.Mock;
using landetor.Client.ResponseProcessing;
using landetor.UserProgress.Data;
using landetor.Client.Data;
using landetor.Game;
using landetor.Scripts;

namespace landetor.Client.Services
{
    public class GameServices
    {
        /// <summary>
        /// Carries the status, custom message and error exactly as the client API's own app-start
        /// event delivered them.
        /// </summary>
        public delegate void AppStartCompleted(string message, string customMessage, Error error);

        public delegate void ConnectCompleted(Error error);

        /// <summary>
        /// Each event starts with an empty handler, so raising it never needs a null check even
        /// when nobody has subscribed.
        /// </summary>
        public event AppStartCompleted onAppStartCompleted = delegate { };
        public event ConnectCompleted onConnectCompleted = delegate { };

        /// <summary>
        /// Receives the warning text as the client API passed it, unchanged.
        /// </summary>
        public event Action<string> onSyncWarningReceived = delegate { };

        public readonly GameEventService gameEventService;
        public readonly ReplayService replayService;
        public readonly PlayerTemplateService playerTemplateService;
        public readonly TrackingService trackingService;
        /// <summary>
        /// Holds the Ftue, loading-time and level-move trackers, all of which share
        /// trackingService.
        /// </summary>
        public readonly GameTrackingServices gameTrackingServices;
        public readonly PlayerProfileService playerProfileService;
        public readonly KsdkService ksdkService;

        private readonly BuildSettings buildSettings;
        private readonly IClientAPI clientApi;

        public GameServices(IClientAPI clientApi, UserProgressionData userProgressionData, IGameEventSender gameEventSender, MockGameEventSender mockServerGameEventSender, PlayerEventSender playerEventSender, Settings settings, ReplayService replayService, ActiveBuildSettings activeBuildSettings, BuildSettings buildSettings, WebSender webSender, ServiceEndpointData serviceEndpointData, ICoroutineStarter coroutineStarter, Universe universe)
        {
            this.clientApi = clientApi;
            this.replayService = replayService;
            this.playerTemplateService = new PlayerTemplateService(clientApi, serviceEndpointData, webSender, buildSettings);
            this.buildSettings = buildSettings;

            // trackingService receives this GameServices instance before the constructor has
            // finished, and it has to exist before gameTrackingServices is built, because it is
            // passed in as an argument.
            trackingService = new TrackingService(this, clientApi, buildSettings);
            gameTrackingServices = new GameTrackingServices(trackingService, userProgressionData, universe);
            gameEventService = new GameEventService(clientApi, gameEventSender, mockServerGameEventSender, settings, buildSettings);
            playerProfileService = new PlayerProfileService(clientApi, userProgressionData, universe, serviceEndpointData, webSender, playerEventSender);

            // The ValleMex service exists only when the build setting asks for it; every later use
            // checks it for null.
            if (buildSettings.useValleMex)
            {
                ksdkService = new KsdkService(activeBuildSettings, coroutineStarter);
            }

            // The handlers are attached only after every service field is set, and each one just
            // re-raises the matching public event with the same arguments.
            clientApi.onAppStartCompleted += OnAppStartCompleted;
            clientApi.onConnectCompleted += OnConnectCompleted;
            clientApi.onSyncWarningReceived += OnSyncWarningReceived;
        }

        /// <summary>
        /// Only the ValleMex service is shut down here; the client API handlers attached in the
        /// constructor stay attached.
        /// </summary>
        public void Destroy()
        {
            if (ksdkService != null)
            {
                ksdkService.Destroy();
            }
        }

        private void OnSyncWarningReceived(string errorMessage)
        {
            onSyncWarningReceived(errorMessage);
        }

        private void OnConnectCompleted(Error error)
        {
            onConnectCompleted.Invoke(error);
        }

        private void OnAppStartCompleted(string status, string customMessage, Error error)
        {
            onAppStartCompleted(status, customMessage, error);
        }

        public string SyncWarningReceived()
        {
            return clientApi.SyncWarningReceived();
        }

        public bool UniverseUpdated()
        {
            return clientApi.UniverseIsUpdated();
        }

        public bool IsConnected()
        {
            return clientApi.IsConnected();
        }

        public SyncStatus GetSyncStatus()
        {
            return clientApi.GetSyncStatus();
        }

        public void SyncGameState()
        {
            SPLogger.LogDebug("Invoking GameServices::SyncGameState");
            clientApi.SyncGameStateFromServer();
        }

        /// <summary>
        /// The ValleMex is pumped before the client API, so its events are handled before the API's
        /// own update runs in the same tick.
        /// </summary>
        public void FixedUpdate()
        {
            if (ksdkService != null)
            {
                ksdkService.Update();
            }
            clientApi.Update();

            // This check runs only in dev builds. When the client API reports the missing-universe
            // error, the whole pending game event queue is dropped, so those queued events are
            // discarded rather than retried.
            if (buildSettings.devBuild &&
                clientApi.UniverseMissingError())
            {
                SPLogger.LogWarning("Retreived game event error: 'universe_version_missing'. Clearing game event queue :(.");
                clientApi.Debug_ClearGameEventQueue();
            }
        }

        /// <summary>
        /// Exposes the overload that takes a peek flag; FixedUpdate calls the parameterless one
        /// instead.
        /// </summary>
        public bool UniverseMissingError(bool peek)
        {
            return clientApi.UniverseMissingError(peek);
        }

        public void OnApplicationFocus(bool hasFocus)
        {
            clientApi.OnApplicationFocus(hasFocus);
        }

        /// <summary>
        /// Pause and resume go only to the ValleMex; focus changes go only to the client API.
        /// </summary>
        public void OnApplicationPause(bool pauseStatus)
        {
            if (ksdkService != null)
            {
                ksdkService.OnApplicationPause(pauseStatus);
            }
        }

        public void AppStart()
        {
            clientApi.AppStart();
        }

        public string GetClientSdkVersion()
        {
            return clientApi.GetClientSdkVersion();
        }

        public void ResetGameEventRetryTimer()
        {
            clientApi.ResetGameEventRetryTimer();
        }

        public void Debug_FailToReadResponseOfNextBatch()
        {
            clientApi.Debug_FailToReadResponseOfNextBatch();
        }

        public LoginUser GetLoginUser()
        {
            return clientApi.GetLoginUser();
        }

        public int GetGameEventQueueSize()
        {
            return clientApi.GetGameEventQueueSize();
        }

        /// <summary>
        /// Logging out comes first, so the current session ends before a fresh user is registered;
        /// swapping the two calls would register while the old login is still active.
        /// </summary>
        public void Debug_NewUser()
        {
            SPLogger.LogDebug("Invoking GameServices::Debug_NewUser");
            clientApi.Debug_LogOut();
            clientApi.Debug_RegisterNewUser();
        }

        public void Debug_ResetProgress()
        {
            SPLogger.LogDebug("Invoking GameServices::Debug_ResetProgress");
            clientApi.Debug_ResetProgress();
        }

        public void Debug_ChangeEnvironment(string environmentName, string trackingKey)
        {            
            clientApi.Debug_ChangeEnvironment(environmentName, trackingKey);
        }

        public void Debug_TestTimeout()
        {
            clientApi.Debug_TestTimeout();
        }

        /// <summary>
        /// PgConnect and PgRegisterUser pass the username and password through unchanged; nothing
        /// is checked here.
        /// </summary>
        public void PgConnect(string username, string password)
        {
            clientApi.PgConnect(username, password);
        }

        public void FacebookConnect()
        {
            clientApi.FacebookConnect();
        }

        public void PgRegisterUser(string username, string password)
        {
            clientApi.PgRegisterUser(username, password);
        }

        public void Debug_UploadAllFilesInDirectory(string directoryPath, LogMetadata logMetadata)
        {
            clientApi.Debug_UploadAllFilesInDirectory(directoryPath, logMetadata);
        }

        public void Debug_UploadStringToLogService(string logText, LogMetadata logMetadata)
        {
            clientApi.Debug_UploadStringToLogService(logText, logMetadata);
        }
        
        public string GetUniverse()
        {
            return string.Empty;
        }

        /// <summary>
        /// The universe version reported to callers is the client API's universe hash string.
        /// </summary>
        public string GetUniverseVersion()
        {
            return clientApi.GetUniverseHash();
        }

        /// <summary>
        /// ValleMex setup is not done in the constructor; it runs only when Init is called, and
        /// only if the service was created.
        /// </summary>
        public void Init()
        {
            if (ksdkService != null)
            {
                ksdkService.Init();
            }
        }

    }
}
