/*
 * Keeps user and developer settings in one JSON-serialized data object, stored as settings.json
 * through SaveLoad, and merges them with the BuildSettings passed in. The constructor loads or
 * creates the data. It then reconciles the stored feature toggles with the featureToggles list: a
 * name missing from storage gets its default, and a stored name absent from the list is dropped.
 * Every setter that changes data writes the whole object back at once. Some getters combine the
 * stored value with build flags, so what they return can differ from what was set.
 */
using System;
using System.Collections.Generic;
using landetor.Content;
using UnityEngine;
using Newtonsoft.Json;
using landetor.Scripts;
using TeltaRex.Core.Logging;
using TeltaRex.Core.SaveLoading;

namespace landetor
{
	public class Settings : ILoggingSettings
	{
		// Default values are set by the constructor of the data object
		[Serializable]
		
		private class SettingsData
		{
			public readonly ExperimentsOverrides experimentsOverrides = new ExperimentsOverrides();
			public Dictionary<string, bool> featureToggleDictionary = new Dictionary<string, bool>();
			public bool showWorldLocationNames;
			public bool soundEnabled = true;
			public bool musicEnabled = true;
			public bool ambienceEnabled = true;
			public bool useEditorLevel;
			public bool cheatMode;
			public bool devQuestsEnabled;
			public bool devLocationsEnabled;
			public bool dontSync;
			public bool refuseUniverseUpdates;
			public bool autoUpgradeUnits;
			/// <summary>
			/// None means the player has not answered yet; Yes and No both record an answer.
			/// </summary>
			public NotificationStatus notificationStatus;
			public VerboseLoggingFlags verboseLoggingSettings;
			public bool debugReplaysEnabled;
			public bool? saveLogsToDisk = true;
			/// <summary>
			/// Empty means no override, so GetEnvironment falls back to the build's default
			/// environment.
			/// </summary>
			public string environment = string.Empty;
		}


		public List<FeatureToggle> featureToggles = new List<FeatureToggle>();
		private SettingsData settingsData;
		public readonly BuildSettings buildSettings;

		public Settings(BuildSettings buildSettings)
		{
			this.buildSettings = buildSettings;
			Load();

			foreach (var featureToggle in featureToggles)
			{
				if (!settingsData.featureToggleDictionary.ContainsKey(featureToggle.name))
				{
					settingsData.featureToggleDictionary.Add(featureToggle.name, featureToggle.defaultValue);
				}
			}

			// Names are collected first and removed afterwards, because removing from the
			// dictionary while enumerating its Keys would throw InvalidOperationException.
			List<string> removedTogges = new List<string>();

			foreach (string toggleName in settingsData.featureToggleDictionary.Keys)
			{
				var toggle = featureToggles.Find(featureToggle => featureToggle.name == toggleName);
				
				if (toggle == null)
				{
					removedTogges.Add(toggleName);
				}
			}

			foreach (string removedToggle in removedTogges)
			{
				settingsData.featureToggleDictionary.Remove(removedToggle);
			}
		}

		public class FeatureToggle
		{
			public string name;
			public bool defaultValue;
		}


		private static readonly string settingsFilename = "settings.json";

		/// <summary>
		/// An unknown toggle name reads as false rather than throwing.
		/// </summary>
		public bool GetFeatureToggle(string name)
		{
			if (settingsData.featureToggleDictionary.ContainsKey(name))
			{
				return settingsData.featureToggleDictionary[name];
			}

			return false;
		}

		/// <summary>
		/// Only names already in the dictionary can be set; an unknown name is ignored and nothing
		/// is saved.
		/// </summary>
		public void SetFeatureToggle(string name, bool value)
		{
			if (settingsData.featureToggleDictionary.ContainsKey(name))
			{
				settingsData.featureToggleDictionary[name] = value;
				Save();
			}
		}


		public ExperimentsOverrides GetExperimentsOverrides()
		{
			return settingsData.experimentsOverrides;
		}

		/// <summary>
		/// Returns false when an existing override was removed, and true when a new one was set;
		/// groupIndex is ignored in the removal case.
		/// </summary>
		public bool ToggleExperimentOverride(ExperimentId experimentId, int groupIndex)
		{
			if (RemoveExperimentOverride(experimentId))
			{
				return false;
			}

			SetExperimentOverride(experimentId, groupIndex);
			return true;
		}

		/// <summary>
		/// Removes the first override with a matching id, and saves only when something was
		/// removed.
		/// </summary>
		public bool RemoveExperimentOverride(ExperimentId experimentId)
		{
			for (int i = 0; i < settingsData.experimentsOverrides.experimentOverrides.Count; i++)
			{
				var experimentOverride = settingsData.experimentsOverrides.experimentOverrides[i];
				if (experimentOverride.experimentId == experimentId)
				{
					settingsData.experimentsOverrides.experimentOverrides.RemoveAt(i);
					Save();
					return true;
				}
			}

			return false;
		}

		public ExperimentsOverrides.ExperimentOverride GetExperimentOverride(ExperimentId experimentId)
		{
			for (int i = 0; i < settingsData.experimentsOverrides.experimentOverrides.Count; i++)
			{
				var experimentOverride = settingsData.experimentsOverrides.experimentOverrides[i];
				if (experimentOverride.experimentId == experimentId)
				{
					return experimentOverride;
				}
			}

			return null;
		}

		/// <summary>
		/// Updates a matching override in place, or appends a new one; either path saves exactly
		/// once.
		/// </summary>
		public void SetExperimentOverride(ExperimentId experimentId, int groupIndex)
		{
			for (int i = 0; i < settingsData.experimentsOverrides.experimentOverrides.Count; i++)
			{
				var experimentOverride = settingsData.experimentsOverrides.experimentOverrides[i];
				if (experimentOverride.experimentId == experimentId)
				{
					experimentOverride.groupIndex = groupIndex;
					Save();
					return;
				}
			}

			var newExperiment = new ExperimentsOverrides.ExperimentOverride {experimentId = experimentId, groupIndex = groupIndex, };

			settingsData.experimentsOverrides.experimentOverrides.Add(newExperiment);
			Save();
		}

		public class ExperimentsOverrides
		{
			public List<ExperimentOverride> experimentOverrides = new List<ExperimentOverride>();

			public class ExperimentOverride
			{
				public ExperimentId experimentId;
				public int groupIndex;
			}
		}

		public enum NotificationStatus
		{
			None,
			Yes,
			No
		}

		/// <summary>
		/// The stored environment counts only if it names one of the build's environments.
		/// Otherwise the build default is returned, and without buildSettings the result is empty.
		/// </summary>
		public string GetEnvironment()
		{
			if (buildSettings)
			{
				for (int i = 0; i < buildSettings.environments.Count; i++)
				{
					if (settingsData.environment.Equals(buildSettings.environments[i].environmentName))
					{
						return settingsData.environment;
					}
				}

				return buildSettings.environment;
			}
			else
			{
				return string.Empty;
			}
		}

		/// <summary>
		/// Choosing the build default stores an empty string instead of the name, so a later change
		/// to the build default is picked up. Any other name is stored as given.
		/// </summary>
		public void SetEnvironment(string environment)
		{
			if (buildSettings)
			{
				if (environment.Equals(buildSettings.environment))
				{
					settingsData.environment = string.Empty;
				}
				else
				{
					settingsData.environment = environment;
				}

				Save();
			}
		}

		public bool RefuseUniverseUpdates()
		{
			return settingsData.refuseUniverseUpdates;
		}

		public void SetRefuseUniverseUpdates(bool iRefuse)
		{
			settingsData.refuseUniverseUpdates = iRefuse;
			Save();
		}

		public bool UseEditorLevel()
		{
			return settingsData.useEditorLevel;
		}

		public void SetUseEditorLevel(bool useEditorLevel)
		{
			settingsData.useEditorLevel = useEditorLevel;
			Save();
		}

		/// <summary>
		/// The build can force no-sync. The user's flag only counts when the build is not
		/// online-only: with dontSync false, a user flag of true and onlineOnly true, the result is
		/// false.
		/// </summary>
		public bool DontSync()
		{
			return buildSettings.dontSync || (settingsData.dontSync && !buildSettings.onlineOnly);
		}

		public void SetDontSync(bool dontSync)
		{
			settingsData.dontSync = dontSync;
			Save();
		}

		/// <summary>
		/// Cheat mode needs both the user flag and the build's allowCheats; setting the flag alone
		/// has no effect in builds that disallow cheats.
		/// </summary>
		public bool IsCheatMode()
		{
			return settingsData.cheatMode && buildSettings.allowCheats;
		}

		public void SetCheatMode(bool cheatMode)
		{
			settingsData.cheatMode = cheatMode;
			Save();
		}
		
		public void SetDevQuestsEnabled(bool enabled)
		{
			settingsData.devQuestsEnabled = enabled;
			Save();
		}
		
		public void SetDevLocationsEnabled(bool enabled)
		{
			settingsData.devLocationsEnabled = enabled;
			Save();
		}

		public bool GetShowWorldLocationNames()
		{
			return settingsData.showWorldLocationNames;
		}

		public void SetShowWorldLocationNames(bool showWorldLocationNames)
		{
			settingsData.showWorldLocationNames = showWorldLocationNames;
			Save();
		}

		public bool GetSoundEnabled()
		{
			return settingsData.soundEnabled;
		}

		public bool GetMusicEnabled()
		{
			return settingsData.musicEnabled;
		}

		public bool GetAmbienceEnabled()
		{
			return settingsData.ambienceEnabled;
		}
		
		public void SetSoundEnabled(bool soundEnabled)
		{
			settingsData.soundEnabled = soundEnabled;
			Save();
		}

		public void SetMusicEnabled(bool musicEnabled)
		{
			settingsData.musicEnabled = musicEnabled;
			Save();
		}

		public void SetAmbienceEnabled(bool ambienceEnabled)
		{
			settingsData.ambienceEnabled = ambienceEnabled;
			Save();
		}
		
		/// <summary>
		/// Reads only the build setting, not the stored saveLogsToDisk value.
		/// </summary>
		public bool SaveLogsToDiskEnabled()
		{			
			return buildSettings.saveLogsToFile;
		}

		/// <summary>
		/// True only when every bit of the given category is set. An empty category (0) always
		/// yields true, since x &amp; 0 == 0.
		/// </summary>
		public bool ShouldLogForCategory(VerboseLoggingFlags loggingCategory)
		{
			return (settingsData.verboseLoggingSettings & loggingCategory) == loggingCategory;
		}
		
		/// <summary>
		/// For a single-flag category, XOR flips that bit. The state check makes a repeated call
		/// with the same value a no-op with no save.
		/// </summary>
		public void SetLogEnabledeForCategory(VerboseLoggingFlags loggingCategory, bool enabled)
		{
			var alreadyEnabled = ShouldLogForCategory(loggingCategory);

			if (enabled != alreadyEnabled)
			{
				settingsData.verboseLoggingSettings ^= loggingCategory;
				Save();
			}
		}

		private void Load()
		{
			settingsData = SaveLoad.LoadOrCreateJson<SettingsData>(settingsFilename);
		}

		private void Save()
		{
			SaveLoad.SaveJson(settingsFilename, settingsData);
		}

		public bool IsDevQuestsEnabled()
		{
			return settingsData.devQuestsEnabled;
		}

		public bool IsDevLocationsEnabled()
		{
			return settingsData.devLocationsEnabled;
		}
		
		public bool IsAutoUpgradeUnits()
		{
			return settingsData.autoUpgradeUnits;
		}
		
		public void SetAutoUpgradeUnits(bool autoUpgradeUnits)
		{
			settingsData.autoUpgradeUnits = autoUpgradeUnits;
			Save();
		}
		
		/// <summary>
		/// True once the player has answered either way, since SetRegisteredForNotifications stores
		/// Yes or No.
		/// </summary>
		public bool IsRegisteredForNotifications()
		{
			return settingsData.notificationStatus != NotificationStatus.None;
		}
		
		public void SetRegisteredForNotifications(bool registered)
		{
			settingsData.notificationStatus = registered ? NotificationStatus.Yes : NotificationStatus.No;
			Save();
		}

		public void SetDebugReplaysEnabled(bool enabled)
		{
			settingsData.debugReplaysEnabled = enabled;
			Save();
		}
		public bool GetDebugReplaysEnabled()
		{
			return settingsData.debugReplaysEnabled;
		}
	}
}
