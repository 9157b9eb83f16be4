using System;
using System.Collections;
using System.IO;
using Facebook.Unity;
using OmniataSDK;
using TeltaRex.Client;
using TeltaRex.Client.API;
using TeltaRex.Client.API.BatchResponse;
using TeltaRex.Client.API.DataTypes;
using TeltaRex.Client.Config;
using TeltaRex.Client.Session;
using TeltaRex.Client.Web;
using TeltaRex.Core;
using UnityEngine;

namespace Landetor.Tests.Sdk
{
    /// <summary>
    /// One test's world: a fresh LANDETOR_DATA folder, a reset engine and client statics, and a "Globals" object that
    /// holds the Omniata component and the coroutine host, as the game's Globals does. Every request a test might
    /// make is pointed at a closed loopback port.
    /// </summary>
    public sealed class SdkWorld : IDisposable
    {
        public const string Environment = "test";

        public readonly string DataFolder;
        public readonly EnvironmentData EnvironmentData = new EnvironmentData(Environment);
        public readonly RecordingGameState GameState = new RecordingGameState();
        public CoroutineHost Host { get; private set; }

        public SdkWorld()
        {
            DataFolder = Path.Combine(Path.GetTempPath(), "landetor-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(DataFolder);
            System.Environment.SetEnvironmentVariable("LANDETOR_DATA", DataFolder);
            System.Environment.SetEnvironmentVariable("LANDETOR_SERVER", "http://localhost:9");
            Restart();
        }

        /// <summary>
        /// Like quitting and starting the app again: the objects are gone, the files stay.
        /// </summary>
        public void Restart()
        {
            EngineHost.Reset();
            SessionHandler.SessionId = null;
            DateTime now = DateTime.UtcNow;
            TimeManager.SetServerTime(now, now);
            FB.LogOut();
            var globals = new GameObject("Globals");
            globals.AddComponent<Omniata>();
            Host = globals.AddComponent<CoroutineHost>();
        }

        /// <summary>
        /// Builds the client library as Globals.Init does.
        /// </summary>
        public ClientAPI CreateClientAPI()
        {
            var webSender = new WebSender(Host);
            var serviceEndpointData = new ServiceEndpointData(EnvironmentData);
            var saveData = new ClientSaveData(EnvironmentData);
            var playerEventSender = new PlayerEventSender(webSender, serviceEndpointData, saveData);
            return new ClientAPI(Host, GameState, new IgnoringBatchResponseProcesser(), EnvironmentData, playerEventSender,
                saveData, "facebook-app-id", "1.0", "built-in-universe", "tracking-key");
        }

        /// <summary>
        /// Saves a user as a successful register would.
        /// </summary>
        public void SaveUser(string userId)
        {
            var saveData = new ClientSaveData(EnvironmentData);
            saveData.GetUserData().userId = userId;
            saveData.GetUserData().clientSecret = "secret-of-" + userId;
            saveData.Save();
        }

        public static GameEvent NewGameEvent(string gameEventType)
        {
            return new GameEvent("{\"type\":\"" + gameEventType + "\"}", IdGenerator.GenerateId(), gameEventType,
                TimeManager.CurrentClientTimeUtc().ToMillisSince1970(), "built-in-universe", new CheatData(false, true), null);
        }

        public string PersistentFile(string name)
        {
            return Path.Combine(Application.persistentDataPath, name);
        }

        public string ReadPersistent(string name)
        {
            return File.ReadAllText(PersistentFile(name));
        }

        public void RunSeconds(float seconds)
        {
            EngineHost.RunFrames((int) Math.Ceiling(seconds * 60f) + 1);
        }

        public void Dispose()
        {
            EngineHost.Reset();
            System.Environment.SetEnvironmentVariable("LANDETOR_DATA", null);
            System.Environment.SetEnvironmentVariable("LANDETOR_SERVER", null);
            Directory.Delete(DataFolder, true);
        }
    }

    /// <summary>
    /// Runs the client library's coroutines, as the game's Globals does.
    /// </summary>
    public class CoroutineHost : MonoBehaviour, ICoroutineStarter
    {
        public Coroutine StartChildCoroutine(IEnumerator routine)
        {
            return StartCoroutine(routine);
        }
    }

    public class RecordingGameState : IGameStateSynchronizer
    {
        public int resets;

        public void ResetProgression()
        {
            resets++;
        }

        public void OnAnyServerGameResponse()
        {
        }

        public void SetProgression(string playerState)
        {
        }

        public void ApplyEventData(string eventList)
        {
        }
    }

    public class IgnoringBatchResponseProcesser : IBatchResponseProcesser
    {
        public IBatchResponse DeserializeBatchResponse(string batchResponseString)
        {
            return null;
        }

        public bool WillUpdatePlayerState(IBatchResponse batchResponse)
        {
            return false;
        }

        public void ProcessBatchResponse(IBatchResponse batchResponse)
        {
        }
    }
}
