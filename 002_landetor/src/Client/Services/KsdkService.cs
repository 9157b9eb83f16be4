/*
 * Drives the ValleMex SDK. Init builds the configuration parameters and, only if the SDK accepts
 * them, signals app start and begins the first connect. Update has to be called regularly, because
 * draining the SDK event queue there is the only way connect results reach OnConnect. A failed
 * connect schedules another attempt through the coroutine starter. The connected and connecting
 * flags let callers read the current state, and pause, resume, terminate and analytics calls are
 * forwarded directly.
 */
using System;
using TeltaRex.Core;
using TeltaRex.Core.Logging;
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;
using King.Sdk;
using King.PublishedSytebex;
using System.IO;
using landetor.Scripts;

namespace landetor.Client.Services
{
    /// <summary>
    /// Wraps the ValleMex lifecycle, event polling, analytics calls and the connect loop with
    /// growing retry delays.
    /// </summary>
    public class KsdkService
    {
        /// <summary>
        /// Index into backoffSeconds for the next retry delay; it goes back to 0 when a connect
        /// succeeds.
        /// </summary>
        private int backoffIndex = 0;
        /// <summary>
        /// Retry delays in seconds. With consecutive failures the waits are 5, 10, 30, 60 and 300,
        /// then 1800 for the sixth and every later failure, because the index is capped at the last
        /// entry.
        /// </summary>
        private readonly float[] backoffSeconds = new float[] { 5.0f, 10.0f, 30.0f, 60.0f, 300.0f, 1800.0f };
        private readonly ActiveBuildSettings activeBuildSettings;
        /// <summary>
        /// connected becomes true after the first successful connect and nothing in this class sets
        /// it false again; connecting is true from a Connect call until its result event is
        /// handled.
        /// </summary>
        private bool connected;
        private bool connecting;
        private readonly ICoroutineStarter coroutineStarter;

        public KsdkService(ActiveBuildSettings activeBuildSettings, ICoroutineStarter coroutineStarter)
        {
            this.activeBuildSettings = activeBuildSettings;
            this.coroutineStarter = coroutineStarter;
        }

        /// <summary>
        /// Screen width and height are read at the moment Init runs, so the SDK gets the resolution
        /// in effect at that time.
        /// </summary>
        public void Init()
        {
            var initParametersList = new List<InitParameter>();
            initParametersList.Add(new InitParameter { Key = ConfigKey.RatkoServerUrl, Value = activeBuildSettings.buildSettings.ratkoServerUrl });
            initParametersList.Add(new InitParameter { Key = ConfigKey.ServerUrl, Value = activeBuildSettings.buildSettings.kingServerUrl });
            initParametersList.Add(new InitParameter { Key = ConfigKey.ScreenWidth, Value = Screen.width.ToString() });
            initParametersList.Add(new InitParameter { Key = ConfigKey.ScreenHeight, Value = Screen.height.ToString() });
            initParametersList.Add(new InitParameter { Key = ConfigKey.KingAppId, Value = "YOUR_KING_APP_ID" });
            initParametersList.Add(new InitParameter { Key = ConfigKey.ClientVersion, Value = activeBuildSettings.gameVersion });
            // Resolving this path may write the certificate file to persistent storage the first
            // time.
            initParametersList.Add(new InitParameter { Key = ConfigKey.SslPemFilePath, Value =  GetSslPemFilePath("ca-bundle.crt") });
            initParametersList.Add(new InitParameter { Key = ConfigKey.GooglePlayPublicKey, Value = String.Empty });

            var initParameters = initParametersList.ToArray();
            // The count passed as a uint matches the array length because both come from the same
            // list.
            var initResult = ValleMex.Init(initParameters, (uint)initParametersList.Count);
            // On failure nothing retries Init, so no connect is ever attempted and the service
            // stays unconnected.
            if (initResult == Result.Success)
            {
                SPLogger.LogDebug("KSDK init success!");
                OnAppStart();
                Connect();
            } else
            {
                SPLogger.LogWarning("KSDK init failed! Check error logs.");
            }
        }

        public void Destroy()
        {
            // The SDK is told the app is terminating before it is destroyed.
            ValleMex.OnAppTerminate();
            ValleMex.Destroy();
        }

        /// <summary>
        /// Copies the bundled certificate resource into the persistent data directory once; later
        /// calls return that path because the file already exists. If no resource named certName
        /// loads as a TextAsset, an empty string is returned and nothing is written.
        /// </summary>
        private string GetSslPemFilePath(string certName)
        {
            var certPath = Path.Combine(PathHelper.GetPersistantDataPath(), certName);
            if (File.Exists(certPath))
            {
                return certPath;
            }
            var pemTextAsset = Resources.Load(certName) as TextAsset;
            if (pemTextAsset == null)
            {
                return string.Empty;
            }
            File.WriteAllBytes(certPath, pemTextAsset.bytes);
            return certPath;
        }

        public bool IsConnected()
        {
            return connected;
        }

        public bool IsConnecting()
        {
            return connecting;
        }

        public void Update()
        {
            // The SDK update runs first, and the event queue is drained afterwards within the same
            // call.
            ValleMex.Update();
            PollEvents();
        }

        private void PollEvents()
        {
            // Polls until PollEvent returns null, so every queued event is consumed on each call;
            // event types other than GraphConnectCompleted are read and dropped.
            for (ValleMexEvent evt = ValleMex.PollEvent(); evt != null; evt = ValleMex.PollEvent())
            {
                switch (evt.Type)
                {
                    case King.Sdk.EventType.GraphConnectCompleted:
                        // If the event data cannot be read as a ConnectCompletedEvent, OnConnect
                        // is not called, so connecting stays true and no retry is scheduled.
                        ConnectCompletedEvent? connectResult = IntPtrExtensions.As<ConnectCompletedEvent>(evt.Data);
                        if (connectResult.HasValue)
                        {
                            OnConnect(connectResult.Value);
                        }
                        else
                        {
                            SPLogger.LogError("Failed to get ConnectCompletedEvent.");
                        }
                        break;
                }
            }
        }

        private void OnConnect(ConnectCompletedEvent connectCompleteEvent)
        {
            connecting = false;
            if (connectCompleteEvent.Success)
            {
                SPLogger.LogDebug("Connected to King!");
                backoffIndex = 0;
                connected = true;
            }
            else
            {
                // The delay is read before the index advances. On the second failure in a row,
                // backoffIndex is 1, so the wait is 10 seconds and the index moves to 2.
                SPLogger.LogDebug("Connecting to King failed! Trying again in " + (int)backoffSeconds[backoffIndex]  + "s.");
                coroutineStarter.StartChildCoroutine(WaitAndConnect(backoffSeconds[backoffIndex]));
                backoffIndex = Math.Min(backoffIndex + 1, backoffSeconds.Length - 1);
            }
        }

        /// <summary>
        /// WaitForSeconds counts scaled game time, so the wait stretches or stalls with
        /// Time.timeScale before Connect runs again.
        /// </summary>
        private IEnumerator WaitAndConnect(float waitTime)
        {
            yield return new WaitForSeconds(waitTime);
            Connect();
        }

        private void Connect()
        {
            // connecting is set before GraphConnect so that IsConnecting already reports true
            // while the request is outstanding.
            connecting = true;
            SPLogger.LogDebug("Connecting to King...");
            ValleMex.GraphConnect(SocialNetwork.Kingdom);
        }

        private void OnAppStart()
        {
            ValleMex.OnAppStart();
        }

        /// <summary>
        /// true maps to OnAppPause and false maps to OnAppResume.
        /// </summary>
        public void OnApplicationPause(bool pauseStatus)
        {
            if (pauseStatus)
            {
                ValleMex.OnAppPause();
            } else
            {
                ValleMex.OnAppResume();
            }
        }

        /// <summary>
        /// Passes the event id and parameter string to the SDK's analytics unchanged; nothing here
        /// checks whether Init succeeded.
        /// </summary>
        public void Track(long eventId, String parameters)
        {
            ValleMex.AnalyticsTrackEvent(eventId, parameters);
        }
    }
}
