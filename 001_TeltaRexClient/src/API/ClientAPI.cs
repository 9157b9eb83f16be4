/*
 * Connects the game to the client services. The constructor builds one web sender, the user and
 * game service clients, the three login connectors, the tracking chain and the managers, then
 * subscribes to their callbacks. Public calls mostly forward to UserManager, GameManager or
 * GameEventManager. The callbacks turn manager results into state the game can poll (a pending
 * sync warning, a missing-universe flag, a universe-updated flag) or into this class's own events.
 * A successful connect either starts a universe download or starts tracking and a game-state sync,
 * and invalid-session errors trigger a reconnect.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using TeltaRex.Client.API.BatchResponse;
using TeltaRex.Client.API.DataTypes;
using TeltaRex.Client.Config;
using TeltaRex.Client.Connectors;
using TeltaRex.Client.Managers;
using TeltaRex.Client.Managers.Facebook;
using TeltaRex.Client.Managers.Game;
using TeltaRex.Client.Managers.GameEvent;
using TeltaRex.Client.Managers.Omniata;
using TeltaRex.Client.Managers.Universe;
using TeltaRex.Client.Managers.User;
using TeltaRex.Client.Timing;
using TeltaRex.Client.Web;
using TeltaRex.Client.Web.DTO.Request;
using TeltaRex.Core;
using TeltaRex.Core.Logging;
using UnityEngine;

namespace TeltaRex.Client.API
{
    public class ClientAPI: IClientAPI
    {
        private readonly IGameStateSynchronizer gameStateSynchronizer;

        private readonly UserManager userManager;
        private readonly GameManager gameManager;
        private readonly GameEventManager gameEventManager;
        private readonly OmniataManager omniataManager;
        private readonly LoginUser loginUser;
        private readonly EnvironmentData environmentData;
        /// <summary>
        /// Built-in universe hash from the constructor. It is readonly, so AppStart, Update,
        /// Debug_ResetProgress and GetUniverseHash keep using it even after a newer universe has
        /// been downloaded.
        /// </summary>
        private readonly string universeHash;

        private readonly GameEventQueueProcesser gameEventQueueProcesser;
        private readonly AppFocusTimer appFocusTimer;
        private readonly UniverseVersionManager universeVersionManager;

        /// <summary>
        /// These custom accessors add and remove handlers on a private delegate that starts as an
        /// empty delegate. That empty delegate is never removed, so Invoke needs no null check,
        /// even after every subscriber has unsubscribed.
        /// </summary>
        public event AppStartCompleted onAppStartCompleted
        {
            add
            {
                appStartCompletedInvoker += value;
            }
            remove
            {
                appStartCompletedInvoker -= value;
            }
        }
        private AppStartCompleted appStartCompletedInvoker = delegate { };
        /// <summary>
        /// Field initializers run before the constructor body, so InstallId is already available
        /// when the constructor hands it to GameEventQueueProcesser.
        /// </summary>
        private readonly InstallIdManager installIdManager = new InstallIdManager();

        public event ConnectCompleted onConnectCompleted
        {
            add
            {
                connectCompletedInvoker += value;
            }
            remove
            {
                connectCompletedInvoker -= value;
            }
        }
        private ConnectCompleted connectCompletedInvoker = delegate { };

        public event Action<string> onSyncWarningReceived
        {
            add
            {
                syncWarningReceivedInvoker += value;
            }
            remove
            {
                syncWarningReceivedInvoker -= value;
            }
        }
        private Action<string> syncWarningReceivedInvoker = delegate { };
        /// <summary>
        /// Last warning from GameEventManager, held until SyncWarningReceived reads and clears it;
        /// a newer warning overwrites an unread one.
        /// </summary>
        private string syncWarningMessage;

        /// <summary>
        /// Set once a universe download succeeds; nothing in this class clears it again.
        /// </summary>
        private bool universeIsUpdated = false;
        /// <summary>
        /// Raised by a missing_universe_version game-event error and cleared by
        /// UniverseMissingError when it is called with peek false.
        /// </summary>
        private bool universeMissingError = false;

        /// <summary>
        /// The one EnvironmentData instance goes into ServiceEndpointData, so a later environment
        /// change reaches both service clients. One TextureDownloader serves the Facebook and game
        /// managers. RegisterEvents runs last, after every manager it subscribes to has been
        /// created.
        /// </summary>
        public ClientAPI(ICoroutineStarter coroutineStarter, IGameStateSynchronizer gameStateSynchronizer, IBatchResponseProcesser batchResponseProcesser, EnvironmentData environmentData, PlayerEventSender playerEventSender, IClientSaveData clientSaveData, string facebookAppId, string gameVersion, string builtInUniverseHash, string trackingKey)
        {
            this.gameStateSynchronizer = gameStateSynchronizer;
            this.environmentData = environmentData;
            this.universeHash = builtInUniverseHash;

            this.universeVersionManager = new UniverseVersionManager(builtInUniverseHash, environmentData.EnvironmentName );

            loginUser = new LoginUser();
            TextureDownloader textureDownloader = new TextureDownloader(coroutineStarter);
            ServiceEndpointData serviceEndpointData = new ServiceEndpointData(environmentData);
        
            WebSender webSender = new WebSender(coroutineStarter);
            appFocusTimer = new AppFocusTimer(TimeManager.CurrentClientTimeUtc());

            UserServiceClient userService = new UserServiceClient(webSender, serviceEndpointData, playerEventSender);
            GameServiceClient gameService = new GameServiceClient(webSender, serviceEndpointData);

            // The event queue is also kept as a field because GetSyncStatus and Debug_LogOut use
            // it directly rather than through GameEventManager.
            gameEventQueueProcesser = new GameEventQueueProcesser(gameService, batchResponseProcesser, gameStateSynchronizer, coroutineStarter, clientSaveData, installIdManager.InstallId, builtInUniverseHash);

            FacebookManager facebookManager = new FacebookManager(clientSaveData, textureDownloader, facebookAppId);
            AnonymousConnector anonymousConnector = new AnonymousConnector(userService, clientSaveData);
            PgConnector pgConnector = new PgConnector(userService, clientSaveData, gameStateSynchronizer);
            FacebookConnector facebookConnector = new FacebookConnector(userService, clientSaveData, gameStateSynchronizer);

            IOmniataWrapper omniataWrapper = new OmniataWrapper(trackingKey);
            OmniataBufferedTracker omniataBufferedTracker = new OmniataBufferedTracker(omniataWrapper);
            omniataManager = new OmniataManager(clientSaveData, omniataBufferedTracker, omniataWrapper, trackingKey, gameVersion);
            userManager = new UserManager(userService, clientSaveData, facebookManager, anonymousConnector, pgConnector, facebookConnector, coroutineStarter, gameVersion, this.universeVersionManager);

            gameManager = new GameManager(gameService, clientSaveData, textureDownloader, this.universeVersionManager);
        
            gameEventManager = new GameEventManager(gameEventQueueProcesser, gameService);

            RegisterEvents();
        }

        /// <summary>
        /// Mixes += and plain assignment. The assigned callbacks (app start, profile info, universe
        /// download, progress reset) replace any handler already on those fields, while the +=
        /// subscriptions sit alongside other handlers.
        /// </summary>
        private void RegisterEvents()
        {
            userManager.onConnectCompleted += OnConnectCompleted;
            userManager.onAppStartCompleted = OnAppStartComplete;
            userManager.onFacebookProfileInfoRetrieved = OnFacebookProfileInfoRetrieved;
            gameManager.onGetUniverseCompleted = OnUpdateUniverseCompleted;
            gameManager.onResetProgressCompleted = OnResetProgressCompleted;
            gameEventManager.onGameEventError += OnGameEventError;
            gameEventManager.onGameEventWarning += OnGameEventWarning;
            gameEventManager.onFullSyncError += OnFullSyncError;
        }

        /// <summary>
        /// Stores the message for later polling and also pushes it to onSyncWarningReceived
        /// subscribers at once.
        /// </summary>
        private void OnGameEventWarning(string message)
        {
            syncWarningMessage = message;
            syncWarningReceivedInvoker.Invoke(message);
        }

        /// <summary>
        /// Read-once poll: it returns the pending warning and clears it, so a second call without a
        /// new warning returns an empty string. Null and empty messages are both reported as empty.
        /// </summary>
        public string SyncWarningReceived()
        {
            if(!String.IsNullOrEmpty(syncWarningMessage))
            {
                string s = syncWarningMessage;
                syncWarningMessage = String.Empty;
                return s;
            }
            return String.Empty;
        }

        /// <summary>
        /// With peek false, a true result also clears the flag; with peek true, the flag stays set.
        /// Example: with the flag set, two calls with true both return true, then a call with false
        /// returns true and the next call returns false.
        /// </summary>
        public bool UniverseMissingError(bool peek)
        {
            if(universeMissingError)
            {
                if(!peek)
                {
                    universeMissingError = false;
                }
                return true;
            }
            return false;
        }

        public bool IsMyMessageSent(long queueLappNummer)
        {
            return gameEventManager.IsMyMessageSent(queueLappNummer);
        }

        public void Debug_SetProcessGameEvents(bool processGameEvents)
        {
            gameEventManager.SetProcessGameEvents(processGameEvents);
        }

        /// <summary>
        /// True when either the game-event or the user retry tracker has reached its longest
        /// interval; OnApplicationFocus resets both when focus returns.
        /// </summary>
        public bool IsServerDown()
        {
            return gameEventManager.IsRetryTrackerAtMaxRetryInterval() || userManager.IsRetryTrackerAtMaxRetryInterval();
        }

        /// <summary>
        /// Only gender, locale and timezone come from the Facebook profile. The first two arguments
        /// are fixed literals and the last is the current environment name.
        /// </summary>
        private void OnFacebookProfileInfoRetrieved(FacebookProfileInfo facebookProfileInfo)
        {
            omniataManager.TrackUserData("SE_HARDCODED", "1980_HARDCODED", facebookProfileInfo.gender, facebookProfileInfo.locale, facebookProfileInfo.timezone, environmentData.EnvironmentName);
        }

        public void AppStart()
        {
            userManager.AppStart(universeHash);
        }

        /// <summary>
        /// Subscribers are notified first and get only the status, the message and the error. On
        /// success, the server time, a Unix-millisecond string, is paired with the local UTC clock
        /// for TimeManager.
        /// </summary>
        private void OnAppStartComplete(string status, string customMessage, string serverTimeMillis, string version, Error error)
        {
            appStartCompletedInvoker.Invoke(status, customMessage, error);
            if(error == null)
            {
                TimeManager.SetServerTime(serverTimeMillis.ToDateTimeUtcFromUnixMs().Value, System.DateTime.UtcNow);
            }
        }

        public long SendGameEvent(GameEvent gameEvent, bool onlineEvent)
        {
            return gameEventManager.GameEvent(gameEvent, onlineEvent);
        }

        /// <summary>
        /// A game-event error can both trigger a reconnect and raise the missing-universe flag,
        /// while a full-sync error (OnFullSyncError) can only trigger the reconnect.
        /// </summary>
        private void OnGameEventError(Error error)
        {
            CheckForInvalidSessionError(error);
            CheckForMissingUniverseVersionError(error);
        }

        private void CheckForMissingUniverseVersionError(Error error)
        {
            if(error != null)
            {
                if(error.ErrorCode == ErrorCodes.missing_universe_version)
                {
                    universeMissingError = true;
                }
            }
        }

        private void OnFullSyncError(Error error)
        {
            CheckForInvalidSessionError(error);
        }

        /// <summary>
        /// A null error is ignored. An invalid_session code asks UserManager to reconnect, and any
        /// other code is left alone.
        /// </summary>
        private void CheckForInvalidSessionError(Error error)
        {
            if(error != null)
            {
                if(error.ErrorCode == ErrorCodes.invalid_session)
                {
                    userManager.TriggerReconnect();
                }
            }
        }

        public void Update()
        {
            userManager.Update(universeHash);
        }

        public string Debug_GetClientSecret()
        {
            return userManager.GetClientSecret();
        }

        public Texture2D GetProfilePicture()
        {
            return userManager.GetProfilePicture();
        }

        public bool IsConnected()
        {
            return userManager.IsConnected();
        }

        /// <summary>
        /// Sending takes priority: while a batch is in flight the status is Synchronizing even if
        /// the previous send failed. Otherwise the last send's outcome picks Error or Idle.
        /// </summary>
        public SyncStatus GetSyncStatus()
        {
            if(gameEventQueueProcesser.IsSending())
            {
                return SyncStatus.Synchronizing;
            }
            return gameEventQueueProcesser.FailedLastSend()? SyncStatus.Error : SyncStatus.Idle;
        }

        public void TrackCustomEvent(string eventName, Dictionary<string, string> trackingParameters)
        {
            omniataManager.TrackCustomEvent(eventName, trackingParameters);
        }

        /// <summary>
        /// Losing focus only records the time. Regaining focus first resets the user and game-event
        /// retry trackers. Then, if the focus timer counts the gap as a new session, it tracks an
        /// app start and reinitialises UserManager. The minimize and maximize log lines are skipped
        /// in the editor; the new-session line is not.
        /// </summary>
        public void OnApplicationFocus(bool hasFocus)
        {
            if(!hasFocus)
            {
                if(!Application.isEditor)
                {
                    SPLogger.LogDebug("Minimizing app.", VerboseLoggingFlags.None);
                }
                appFocusTimer.RegisterFocusLost(TimeManager.CurrentClientTimeUtc());
            }else
            {
                ResetAllRetryTrackers();

                if(!Application.isEditor)
                {
                    SPLogger.LogDebug("Maximizing app.", VerboseLoggingFlags.None);
                }
                if(appFocusTimer.IsNewGamingSession(TimeManager.CurrentClientTimeUtc()))
                {
                    SPLogger.LogDebug("Is new gaming session. Reconnecting.", VerboseLoggingFlags.None);
                    omniataManager.TrackAppStart();
                    userManager.ReInit();
                }
            }
        }

        private void ResetAllRetryTrackers()
        {
            userManager.ResetRetryTrackers();
            gameEventManager.ResetRetryTimer();
        }

        /// <summary>
        /// Does nothing while UserManager reports no connection, so a sync requested before
        /// connecting is dropped, not queued.
        /// </summary>
        public void SyncGameStateFromServer()
        {
            if(userManager.IsConnected())
            {
                gameEventManager.SyncGameState();
            }
        }

        /// <summary>
        /// Refills and returns the same LoginUser instance on every call, so a reference kept from
        /// an earlier call also sees the new values.
        /// </summary>
        public LoginUser GetLoginUser()
        {
            loginUser.userId = userManager.GetUserId();
            loginUser.pgUsername = userManager.GetUsername();
            loginUser.userType = userManager.GetUserType();
            return loginUser;
        }

        /// <summary>
        /// On success, a non-empty version number means a newer universe exists. Queued game events
        /// are flushed and the download starts, and tracking setup and the state sync are skipped
        /// for this connect. Otherwise tracking starts for the user and the game state is synced.
        /// Subscribers are notified in every case, with the error or null.
        /// </summary>
        private void OnConnectCompleted(string userId, string newVersionNumber, Error error)
        {
            if(error == null)
            {
                bool newUniverseVersionAvailable = !String.IsNullOrEmpty(newVersionNumber);
                if(newUniverseVersionAvailable)
                {
                    gameEventManager.ForceQueueFlush(); 
                    gameManager.DownloadUniverse(newVersionNumber);
                    SPLogger.LogDebug("Updating universe to version: " + newVersionNumber + "!", VerboseLoggingFlags.None);
                }
                else
                {
                    omniataManager.InitOmniata(userId);
                    gameEventManager.SyncGameState();
                }
            }
            connectCompletedInvoker.Invoke(error);
        }

        /// <summary>
        /// A failed download leaves the flag unchanged; the universe data and version passed in are
        /// not used here.
        /// </summary>
        private void OnUpdateUniverseCompleted(string universe, string universeVersion, bool error)
        {
            if(!error)
            {
                universeIsUpdated = true;
            }
        }

        public bool UniverseIsUpdated()
        {
            return universeIsUpdated;
        }

        public void Debug_AnonymousConnect()
        {
            SPLogger.LogDebug("ClientAPI::Debug_AnonymousConnect invoked.", VerboseLoggingFlags.None);
            userManager.AnonymousConnect();
        }

        public void PgConnect(string username, string password)
        {
            SPLogger.LogDebug("ClientAPI::PgConnect invoked.", VerboseLoggingFlags.None);
            userManager.PGConnect(username, password);
        }

        public void FacebookConnect()
        {
            SPLogger.LogDebug("ClientAPI::FacebookConnect invoked.", VerboseLoggingFlags.None);
            userManager.FacebookConnect();
        }

        public void PgRegisterUser(string username, string pgPassword)
        {
            SPLogger.LogDebug("ClientAPI::PgRegisterUser invoked.", VerboseLoggingFlags.None);
            userManager.PgRegisterUser(username, pgPassword);
        }

        public int GetGameEventQueueSize()
        {
            return gameEventManager.GetGameEventQueueSize();
        }

        public void Debug_RegisterNewUser()
        {
            SPLogger.LogDebug("ClientAPI::Debug_RegisterNewUser invoked.", VerboseLoggingFlags.None);
            userManager.RegisterNewAnonymousUser();
        }

        public void Debug_UploadAllFilesInDirectory(string directoryPath, LogMetadata logMetadata)
        {
            userManager.Debug_UploadAllLogFilesInDirectory(directoryPath, logMetadata);
        }

        public void Debug_UploadStringToLogService(string logText, LogMetadata logMetadata)
        {
            userManager.Debug_UploadStringToLogService(logText, logMetadata);
        }

        public string GetUniverseHash()
        {
            return universeHash;
        }

        public void Debug_LogOut()
        {
            SPLogger.LogDebug("ClientAPI::Debug_LogOut invoked.", VerboseLoggingFlags.None);
            userManager.LogoutAndClearUserData();
            gameEventQueueProcesser.Debug_ClearMessages();
            gameEventQueueProcesser.Debug_ClearUserId();
        }

        public void Debug_TestTimeout()
        {
            userManager.Debug_TestTimeout();
        }

        public void Debug_FailToReadResponseOfNextBatch()
        {
            gameEventManager.Debug_FailToReadResponseOfNextBatch();
        }

        /// <summary>
        /// Progression is reset and the user logged out while the old name is still set. The name
        /// then changes on the shared EnvironmentData, which every ServiceEndpointData URL reads on
        /// each access. User data is then reloaded from file and the tracking key replaced.
        /// </summary>
        public void Debug_ChangeEnvironment(string environment, string trackingKey)
        {
            SPLogger.LogDebug("ClientAPI::Debug_ChangeEnvironment invoked. New env: "+environment, VerboseLoggingFlags.None);
            gameStateSynchronizer.ResetProgression();
            userManager.Logout();
            environmentData.ChangeEnvironment(environment);
            userManager.ReloadUserDataFromFile();
            omniataManager.ChangeTrackingKey(trackingKey);
        }

        public void ResetGameEventRetryTimer()
        {
            gameEventManager.ResetRetryTimer();
        }

        public string GetClientSdkVersion()
        {
            return DeviceData.clientSdkVersion;
        }

        /// <summary>
        /// Asks for a progress reset for the built-in hash and drops queued events right away;
        /// OnResetProgressCompleted syncs the state if the reset succeeds.
        /// </summary>
        public void Debug_ResetProgress()
        {
            SPLogger.LogDebug("ClientAPI::Debug_ResetProgress invoked.", VerboseLoggingFlags.None);
            gameManager.Debug_ResetProgress(universeHash);
            gameEventManager.Debug_ClearMessages();
        }

        public void Debug_ClearGameEventQueue()
        {
            SPLogger.LogWarning("CLEARING GAME EVENT MESSAGES. NUMBER OF MESSAGES: " + gameEventManager.GetGameEventQueueSize());
            gameEventManager.Debug_ClearMessages();
        }

        private void OnResetProgressCompleted(string serverProgression, bool error)
        {
            if(!error)
            {
                gameEventManager.SyncGameState();
            }
        }

        public UserManager.State Debug_GetUserManagerState()
        {
            return userManager.GetState();
        }
    }
}
