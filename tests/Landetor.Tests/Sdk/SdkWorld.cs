using System;
using System.Collections;
using System.IO;
using OmniataSDK;
using TeltaRex.Client;
using TeltaRex.Client.API;
using TeltaRex.Client.API.BatchResponse;
using TeltaRex.Client.API.DataTypes;
using TeltaRex.Client.Config;
using TeltaRex.Client.Web;
using TeltaRex.Core;
using Landetor.Tests.Game;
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

        // The data folder, the closed server address and the reset statics, as a game's test has them.
        private readonly GameWorld world = new GameWorld();
        public readonly EnvironmentData EnvironmentData = new EnvironmentData(Environment);
        public readonly RecordingGameState GameState = new RecordingGameState();
        public CoroutineHost Host { get; private set; }

        public SdkWorld()
        {
            AddGlobals();
        }

        /// <summary>
        /// Like quitting and starting the app again: the objects are gone, the files stay.
        /// </summary>
        public void Restart()
        {
            EngineHost.Reset();
            GameWorld.ResetStatics();
            AddGlobals();
        }

        private void AddGlobals()
        {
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
            return world.PersistentFile(name);
        }

        public string ReadPersistent(string name)
        {
            return File.ReadAllText(PersistentFile(name));
        }

        public void RunSeconds(float seconds)
        {
            world.RunSeconds(seconds);
        }

        public void Dispose()
        {
            world.Dispose();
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
