/*
 * Contract the game uses for the client: connecting and logging in, sending game events and
 * reading sync status, polled flags, tracking, and a set of Debug_ calls.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using TeltaRex.Client.API.DataTypes;
using TeltaRex.Client.Managers.User;
using TeltaRex.Client.Web.DTO.Request;
using UnityEngine;

namespace TeltaRex.Client.API
{
    public interface IClientAPI
    {
        Texture2D GetProfilePicture();
        void TrackCustomEvent(string eventName, Dictionary<string, string> trackingParameters);
        void AppStart();
        event AppStartCompleted onAppStartCompleted;
        event ConnectCompleted onConnectCompleted;
        event Action<string> onSyncWarningReceived;
        /// <summary>
        /// Returns the pending warning once, then an empty string until a new warning arrives;
        /// onSyncWarningReceived instead fires as each warning comes in.
        /// </summary>
        string SyncWarningReceived();
        /// <summary>
        /// The default for peek applies only to calls made through this interface. ClientAPI's own
        /// method has no default, so callers that hold the concrete type must pass it. With peek
        /// false, a true result clears the flag.
        /// </summary>
        bool UniverseMissingError(bool peek = false);
        void Update();
        void OnApplicationFocus(bool hasFocus);
        long SendGameEvent(GameEvent gameEvent, bool onlineEvent);
        void SyncGameStateFromServer();
        LoginUser GetLoginUser();
        bool UniverseIsUpdated();
        void PgConnect(string username, string password);
        void FacebookConnect();
        void PgRegisterUser(string username, string pgPassword);
        int GetGameEventQueueSize();
        bool IsConnected();
        SyncStatus GetSyncStatus();

        void Debug_AnonymousConnect();
        string Debug_GetClientSecret();
        void Debug_RegisterNewUser();
        void Debug_UploadAllFilesInDirectory(string directoryPath, LogMetadata logMetadata);
        void Debug_UploadStringToLogService(string logText, LogMetadata logMetadata);
        string GetUniverseHash();
        void Debug_LogOut();
        void Debug_TestTimeout();
        void Debug_FailToReadResponseOfNextBatch();
        void Debug_ChangeEnvironment(string environment, string trackingKey);
        string GetClientSdkVersion();
        void ResetGameEventRetryTimer();
        bool IsMyMessageSent(long queueLappNummer);
        void Debug_SetProcessGameEvents(bool processGameEvents);
        void Debug_ClearGameEventQueue();
        void Debug_ResetProgress();
        /// <summary>
        /// True when the game-event or the user retry tracker sits at its longest retry interval.
        /// </summary>
        bool IsServerDown();
        UserManager.State Debug_GetUserManagerState();
    }
}
