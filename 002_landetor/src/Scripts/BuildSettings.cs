/*
 * A ScriptableObject that holds per-build configuration: the default environment name, server
 * addresses, development switches and a list of environment configurations. Debug settings count
 * as enabled when showDebugSettings is set or after UnlockDebugSettings has been called at
 * runtime. GetEnvironmentConfiguration looks up an environment by name and otherwise falls back to
 * a configuration built from the default environment name and defaultTrackingKey.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using landetor.Content;

namespace landetor.Scripts
{
    /// <summary>
    /// Deployable specific settings, used by files like BuildSettings.asset
    /// </summary>
    public class BuildSettings : SPScriptableObject
    {
        [Header("Configuration")]
        [Tooltip("Environment used by default")]
        public string environment;

        [Header("KSDK")]
        [Tooltip("King server Url")]
        public string kingServerUrl;
        [Tooltip("Ratkos server Url")]
        public string ratkoServerUrl;

        [Header("Dev Options (all off for external builds)")]
        [Tooltip("Crash reporting through Unity Game Performance")]
        public bool crashReporting = true;
        [Tooltip("Should the debug settings be available by default, otherwise you need to tap 10 times")]
        public bool showDebugSettings;
        [Tooltip("Show dev notifications and do extra validation")]
        public bool devBuild;
        [Tooltip("Store logs on disk, to be able to upload to servers.")]
        public bool saveLogsToFile;
        [Tooltip("Automatically upload logs when problems are detecteded. Otherwise needs to be done manually." +
            " Logs can be large. Will only try to upload logs a few times each day.")]
        public bool autoUploadLogs;
        [Tooltip("Allow cheating from the client (cheats are enabled from debug settings in the client)")]
        public bool allowCheats;
        [Tooltip("Use the ValleMex")]
        public bool useValleMex;
        [Tooltip("Need to be online to start playing on all locations")]
        public bool onlineOnly;
        [Tooltip("Force dont sync")]
        public bool dontSync;
        [Tooltip("Show a notification in the UI for each tracking event")]
        public bool showTrackingNotifications;
        [Tooltip("Tracking key to use if no tracking key is defined for the enironment")]
        public string defaultTrackingKey;
        [Tooltip("Facebook app id")]
        public string facebookAppId;

        [Header("Don't change")]
        [Tooltip("Enable tracking")]
        public bool tracking = true;

        [Tooltip("Available environments")]
        public List<EnvironmentConfiguration> environments;

        /// <summary>
        /// Not serialized, so the unlock lives only in memory and is never written to the asset.
        /// </summary>
        [NonSerialized]
        bool debugSettingsUnlocked = false;

        /// <summary>
        /// Reads only the serialized tracking flag.
        /// </summary>
        public bool IsTrackingEnabled()
        {
            return tracking;
        }

        public bool IsDebugSettingsEnabled()
        {
            return showDebugSettings || debugSettingsUnlocked;
        }

        public void UnlockDebugSettings()
        {
            debugSettingsUnlocked = true;
        }

        public EnvironmentConfiguration GetEnvironmentConfiguration(string environmentName)
        {
            // A linear scan that returns the first match, so with duplicate names the later
            // entries are never returned; a null environments list throws here.
            foreach (var environment in environments)
            {
                if (environment.environmentName == environmentName)
                {
                    return environment;
                }
            }


            // Here environment is the string field, since the loop variable is out of scope; each
            // unknown name gets a new configuration made from the default environment name and
            // defaultTrackingKey.
            return new EnvironmentConfiguration(environment, defaultTrackingKey);
        }
    }
}
