/*
 * Drives login as a state machine that its owner polls through Update. Each Update call takes at
 * most one step, chosen in this order: start a connection, register a new anonymous user, or send
 * the app-start request. Each step is held back while its retry tracker is waiting. Service client
 * and connector callbacks then move the state to Connected or back to a waiting state, and most
 * failures start a retry wait. Connect and register results reach onConnectCompleted along with
 * any new server universe version seen at app start.
 */
using System;
using TeltaRex.Client.API;
using TeltaRex.Client.API.DataTypes;
using TeltaRex.Client.Config;
using TeltaRex.Client.Connectors;
using TeltaRex.Client.Managers.Facebook;
using TeltaRex.Client.Managers.Universe;
using TeltaRex.Client.Retries;
using TeltaRex.Client.Session;
using TeltaRex.Client.Web;
using TeltaRex.Client.Web.DTO.Request;
using TeltaRex.Core;

namespace TeltaRex.Client.Managers.User
{
    public class UserManager
    {
        /// <summary>
        /// Update acts only on WaitingToConnect, NotConnected, WaitingToRegister and Init.
        /// Connected, UpdateApp and the in-flight states wait for a callback or an outside call.
        /// </summary>
        public enum State
        {
            Init,
            AppStart,
            UpdateApp,
            RegisteringNewUser,
            RegisteringUserNameAndPassword,
            NotConnected,
            WaitingToConnect,
            WaitingToRegister,
            Connecting,
            Connected
        }

        private readonly IClientSaveData clientSaveData;
        private readonly FacebookManager facebookManager;
        private readonly UserServiceClient userServiceClient;
        private readonly AnonymousConnector anonymousConnector;
        private readonly PgConnector pgConnector;
        private readonly FacebookConnector facebookConnector;
        private readonly RetryTracker connectRetryTracker;
        private readonly RetryTracker registerRetryTracker;
        private readonly RetryTracker appstartRetryTracker;

        private State state;

        /// <summary>
        /// The connector chosen by the last AnonymousConnect, PGConnect, FacebookConnect or
        /// RegisterIfNewUser. It is ignored in NotConnected, where the saved user type is used
        /// instead.
        /// </summary>
        private UserType connectingType;

        /// <summary>
        /// Set when app start reports a universe version not known locally. It is passed with the
        /// next connect result and then reset to an empty string.
        /// </summary>
        private string newServerVersion;
        private readonly string gameVersion;
        private readonly UniverseVersionManager universeVersionManager;

        public delegate void UserManagerConnectCompleted(string userId, string newVersionNumber, Error error);

        /// <summary>
        /// Starts as an empty delegate, so InvokeConnectComplete can call it with no subscribers.
        /// </summary>
        private UserManagerConnectCompleted connectCompleteInvoker =
            delegate(string userId, string newVersionNumber, Error error) { };

        public event UserManagerConnectCompleted onConnectCompleted
        {
            add { connectCompleteInvoker += value; }
            remove { connectCompleteInvoker -= value; }
        }

        public FacebookManager.FacebookProfileInfoRetrieved onFacebookProfileInfoRetrieved =
            delegate(FacebookProfileInfo profileInfo) { };

        public UserServiceClient.AppStartCompleted onAppStartCompleted =
            delegate(string status, string customMessage, string serverTimeMillis, string serverUniverseVersion, Error error) { };

        public UserManager(UserServiceClient userServiceClient, IClientSaveData clientSaveData,
            FacebookManager facebookManager, AnonymousConnector anonymousConnector,
            PgConnector pgConnector, FacebookConnector facebookConnector,
            ICoroutineStarter coroutineStarter, string gameVersion, UniverseVersionManager universeVersionManager)
        {
            this.clientSaveData = clientSaveData;
            this.facebookManager = facebookManager;
            this.anonymousConnector = anonymousConnector;
            this.pgConnector = pgConnector;
            this.facebookConnector = facebookConnector;
            this.gameVersion = gameVersion;
            this.universeVersionManager = universeVersionManager;
            this.userServiceClient = userServiceClient;
            connectRetryTracker = new RetryTracker(coroutineStarter);
            registerRetryTracker = new RetryTracker(coroutineStarter);
            appstartRetryTracker = new RetryTracker(coroutineStarter);

            state = State.Init;
            RegisterEvents();
        }

        /// <summary>
        /// True as soon as any one of the three trackers has reached its longest wait.
        /// </summary>
        public bool IsRetryTrackerAtMaxRetryInterval()
        {
            return connectRetryTracker.IsAtHighestRetryLength() ||
                   appstartRetryTracker.IsAtHighestRetryLength() ||
                   registerRetryTracker.IsAtHighestRetryLength();
        }

        public void ResetRetryTrackers()
        {
            connectRetryTracker.ResetRetryCount();
            registerRetryTracker.ResetRetryCount();
            appstartRetryTracker.ResetRetryCount();
        }

        public bool IsConnected()
        {
            return state == State.Connected;
        }

        public void ReloadUserDataFromFile()
        {
            clientSaveData.ReloadUserDataFromFile();
        }

        public State GetState()
        {
            return state;
        }

        private void RegisterEvents()
        {
            userServiceClient.onAppStartCompleted = OnAppStart;
            userServiceClient.onPgRegisterUserCompleted = OnPGRegisterUser;
            userServiceClient.onRegisterNewUserCompleted = OnRegister;
            anonymousConnector.onConnectCompleted = OnConnect;
            pgConnector.onConnectCompleted = OnConnect;
            facebookConnector.onConnectCompleted = OnConnect;
            facebookManager.onFacebookProfileInfoRetrieved = FacebookProfileInfoRetrieved;
            facebookManager.onFacebookAuthenticationCancelled = FacebookAuthenticationCancelled;
        }

        private void FacebookAuthenticationCancelled()
        {
            AnonymousConnect();
        }

        public string GetUserId()
        {
            return clientSaveData.GetUserData().userId;
        }

        public string GetUsername()
        {
            return clientSaveData.GetUserData().pgUsername;
        }

        public string GetClientSecret()
        {
            return clientSaveData.GetUserData().clientSecret;
        }

        public UserType GetUserType()
        {
            return clientSaveData.GetUserData().userType;
        }

        public void Update(string universeHash)
        {
            // The checks select different states, except NotConnected: it goes to connect when a
            // user id is saved and to register when none is.
            if (IsInStateThatShouldConnect())
            {
                ConnectByUserType();
            }
            else if (IsInStateThatShouldRegisterUser())
            {
                DoRegisterUser();
            }
            else if (IsInStateThatShouldDoAppStart())
            {
                AppStart(universeHash);
            }
        }

        private void ConnectByUserType()
        {
            var connectionType = connectingType;
            // NotConnected means logging in again from saved data, so the saved user type replaces
            // connectingType.
            if (state == State.NotConnected)
            {
                connectionType = GetUserType();
            }

            switch (connectionType)
            {
                case UserType.Anonymous:
                    state = State.Connecting;
                    anonymousConnector.Connect();
                    break;
                case UserType.PG:
                    state = State.Connecting;
                    pgConnector.Connect();
                    break;
                case UserType.Facebook:
                    // Without a Facebook login the state stays WaitingToConnect, so each Update
                    // checks again until authentication finishes or is cancelled.
                    if (facebookManager.IsLoggedIn())
                    {
                        state = State.Connecting;
                        facebookConnector.Connect();
                    }

                    break;
                default:
                    // An unknown user type throws out of Update.
                    throw new ArgumentOutOfRangeException();
            }
        }

        public void AnonymousConnect()
        {
            connectingType = UserType.Anonymous;
            connectRetryTracker.ResetRetryCount();
            state = State.WaitingToConnect;
        }

        public void PGConnect(string username, string password)
        {
            // The credentials go into the loaded user data; nothing is saved here.
            clientSaveData.GetUserData().pgUsername = username;
            clientSaveData.GetUserData().pgPassword = password;

            connectingType = UserType.PG;
            connectRetryTracker.ResetRetryCount();
            state = State.WaitingToConnect;
        }

        public void FacebookConnect()
        {
            connectingType = UserType.Facebook;
            // The state is set before Authenticate, and ConnectByUserType waits for IsLoggedIn, so
            // the connector runs only after the login succeeds.
            state = State.WaitingToConnect;
            connectRetryTracker.ResetRetryCount();
            facebookManager.Authenticate();
        }

        private void OnConnect(string userId, Error error)
        {
            if (error == null)
            {
                connectRetryTracker.ResetRetryCount();
                state = State.Connected;
                InvokeConnectComplete(userId, null);
            }
            else
            {
                // The retry wait starts before the state returns to WaitingToConnect, so Update
                // does not reconnect until the tracker's wait ends.
                connectRetryTracker.TriggerWaitForRetry();
                state = State.WaitingToConnect;
                InvokeConnectComplete(null, error);
            }
        }

        public void TriggerReconnect()
        {
            // connectingType is kept, so the reconnect uses the same connector as before.
            SessionHandler.SessionId = null;
            state = State.WaitingToConnect;
        }

        public void LogoutAndClearUserData()
        {
            Logout();
            clientSaveData.ClearAndSaveUserData();
        }

        public void Logout()
        {
            // Update still acts on NotConnected. With a saved user id it reconnects using the
            // saved type; otherwise it registers a new user.
            state = State.NotConnected;
            SessionHandler.SessionId = null;
            facebookManager.Logout();
        }

        public void ReInit()
        {
            // Unlike Logout, this returns to Init, so the next Update sends app start again.
            state = State.Init;
            SessionHandler.SessionId = null;
            facebookManager.Logout();
        }

        private void RegisterIfNewUser()
        {
            if (!UserIdIsSet())
            {
                state = State.WaitingToRegister;
            }
            else
            {
                connectingType = GetUserType();
                state = State.WaitingToConnect;
            }
        }

        public void AppStart(string universeHash)
        {
            // Moving to AppStart before the request stops Update from sending a second one while
            // the reply is pending.
            if (state == State.Init)
            {
                state = State.AppStart;
                userServiceClient.AppStart(DeviceData.appId, DeviceData.apiVersion, DeviceData.GetOs(), DeviceData.GetModel(),
                    DeviceData.GetDeviceName(), DeviceData.GetLocale(),
                    clientSaveData.GetUserData().userId, gameVersion, universeHash,
                    DeviceData.GetDeviceId());
            }
        }

        private void OnAppStart(string status, string customMessage, string serverTimeMillis, string serverUniverseVersion,
            Error error)
        {
            if (error == null)
            {
                appstartRetryTracker.ResetRetryCount();
                // For example, with built-in "5" and latest "7", a server version "8" is recorded,
                // while "7" or "5" is not.
                if (serverUniverseVersion != universeVersionManager.BuiltInVersion && serverUniverseVersion != universeVersionManager.GetLatestVersion())
                {
                    newServerVersion = serverUniverseVersion;
                    RegisterIfNewUser();
                }

                // A force_client_update status overrides the state set above. Any other status
                // leaves the state alone, so it stays AppStart unless the version check has
                // already moved it on.
                if (status == "ok")
                {
                    RegisterIfNewUser();
                }
                else if (status == "force_client_update")
                {
                    state = State.UpdateApp;
                }
            }
            else
            {
                // Returns to Init with a retry wait, so Update repeats the app start once the wait
                // ends.
                state = State.Init;
                appstartRetryTracker.TriggerWaitForRetry();
            }
            // Listeners hear every reply, whether it succeeded or failed.
            onAppStartCompleted(status, customMessage, serverTimeMillis, serverUniverseVersion, error);
        }

        public void RegisterNewAnonymousUser()
        {
            // Moves to WaitingToRegister even when a user id is already saved, because the
            // register check accepts that state whatever the id.
            registerRetryTracker.ResetRetryCount();
            state = State.WaitingToRegister;
        }

        private void DoRegisterUser()
        {
            // A new secret is generated on every attempt; only the one sent with the attempt that
            // succeeds is kept.
            state = State.RegisteringNewUser;
            // The state has just moved to RegisteringNewUser, so Update sends nothing more until
            // OnRegister runs.
            userServiceClient.RegisterNewUser(ClientSecretGenerator.GenerateClientSecret(),
                DeviceData.GetDeviceDataInfoForTracking());
        }

        private void OnRegister(string userId, string clientSecret, string sessionId, Error error)
        {
            if (error == null)
            {
                registerRetryTracker.ResetRetryCount();
                // The account becomes anonymous: any PG username is cleared, and the data is saved
                // before listeners are told.
                SessionHandler.SessionId = sessionId;
                // The secret sent with the request is saved with the new user id before Connected
                // is set.
                clientSaveData.GetUserData().clientSecret = clientSecret;
                clientSaveData.GetUserData().userId = userId;
                clientSaveData.GetUserData().userType = UserType.Anonymous;
                clientSaveData.GetUserData().pgUsername = null;
                clientSaveData.Save();

                state = State.Connected;
                InvokeConnectComplete(userId, null);
            }
            else
            {
                // Starts a register wait; once it ends, Update calls DoRegisterUser again.
                registerRetryTracker.TriggerWaitForRetry();
                state = State.WaitingToRegister;
                InvokeConnectComplete(null, error);
            }
        }

        public void PgRegisterUser(string username, string newPassword)
        {
            // Runs only from Connected or NotConnected; in any other state the call is silently
            // ignored. The current user id and client secret identify the account that is given a
            // username.
            if ((state == State.Connected) || (state == State.NotConnected))
            {
                state = State.RegisteringUserNameAndPassword;
                userServiceClient.PgRegisterUser(clientSaveData.GetUserData().userId, username,
                    clientSaveData.GetUserData().clientSecret, newPassword);
            }
        }

        private void OnPGRegisterUser(string username, string pgPassword, string sessionId, string serverUserId, Error error)
        {
            if (error == null)
            {
                clientSaveData.GetUserData().pgPassword = pgPassword;
                clientSaveData.GetUserData().pgUsername = username;
                clientSaveData.GetUserData().userType = UserType.PG;
                // The server's user id replaces the saved one.
                clientSaveData.GetUserData().userId = serverUserId;
                SessionHandler.SessionId = sessionId;
                clientSaveData.Save();

                state = State.Connected;
                InvokeConnectComplete(serverUserId, null);
            }
            else
            {
                // Failure goes to NotConnected without a retry wait, so the next Update can
                // reconnect straight away with the saved user type.
                state = State.NotConnected;

                InvokeConnectComplete(null, error);
            }
        }

        private void InvokeConnectComplete(string serverUserId, Error error)
        {
            // The first call passes null if no new version has been seen. After any call, the
            // value stays an empty string until app start sets it again.
            connectCompleteInvoker(serverUserId, newServerVersion, error);
            newServerVersion = "";
        }

        public void Debug_TestTimeout()
        {
            userServiceClient.TestTimeout();
        }

        private void FacebookProfileInfoRetrieved(FacebookProfileInfo facebookprofileinfo)
        {
            onFacebookProfileInfoRetrieved(facebookprofileinfo);
        }

        public UnityEngine.Texture2D GetProfilePicture()
        {
            return facebookManager.UserProfilePicture;
        }

        private bool UserIdIsSet()
        {
            return !String.IsNullOrEmpty(clientSaveData.GetUserData().userId);
        }

        private bool IsInStateThatShouldConnect()
        {
            // Both connect states need a saved user id; in WaitingToConnect without one, Update
            // takes no step.
            return ((state == State.WaitingToConnect) || (state == State.NotConnected)) && UserIdIsSet() &&
                   !connectRetryTracker.WaitForRetry;
        }

        private bool IsInStateThatShouldRegisterUser()
        {
            return ((state == State.WaitingToRegister) || ((state == State.NotConnected) && !UserIdIsSet())) &&
                   !registerRetryTracker.WaitForRetry;
        }

        private bool IsInStateThatShouldDoAppStart()
        {
            return (state == State.Init) && !appstartRetryTracker.WaitForRetry;
        }

        public void Debug_UploadAllLogFilesInDirectory(string directoryPath, LogMetadata logMetadata)
        {
            // Sends one upload per file in the folder, each with its own copy of the metadata
            // header. Subfolders are not read.
            foreach (var filepath in System.IO.Directory.GetFiles(directoryPath))
            {
                System.Text.StringBuilder sb = new System.Text.StringBuilder(logMetadata.ToLogHeaderFormat()).AppendLine();
                sb.AppendLine(System.IO.File.ReadAllText(filepath));
                userServiceClient.UploadLogToServer(sb.ToString(), clientSaveData.GetUserData().userId);
            }

        }

        public void Debug_UploadStringToLogService(string logText, LogMetadata logMetadata)
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder(logMetadata.ToLogHeaderFormat()).AppendLine();
            sb.AppendLine(logText);
            userServiceClient.UploadLogToServer(sb.ToString(), clientSaveData.GetUserData().userId);
        }
    }
}
