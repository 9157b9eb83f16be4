/*
 * Debug and settings modal that copies sound, cheat, logging and developer switches from Settings
 * and SoundManager into UI toggles, and writes each toggle change back through a matching OnToggle
 * handler. Init must run first: it stores the services, hides the object, builds the
 * feature-toggle and experiment rows and wires the tab buttons. Show refreshes every toggle from
 * stored state and rebuilds the environment and language grids. Update then recomputes button
 * interactability, group visibility and status text every frame. Opening the replays or
 * player-templates menu hides this one with forward set, so onClose does not fire, and those menus
 * reopen it with Show(null).
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using I2.Loc;
using CodeStage.AdvancedFPSCounter;

using System;
using System.Collections.Generic;
using System.Linq;

using TeltaRex.Client.Web.DTO.Request;
using TeltaRex.Client.Config;

using TeltaRex.Client;
using TeltaRex.Client.API;
using TeltaRex.Core.Logging;
using landetor.Client.Services;
using landetor.UserProgress;
using landetor.Common;
using landetor.Content;
using landetor.Game;
using landetor.Scripts;
using landetor.Sound;
using landetor.Client.DTO.Universe;
using landetor.Client.Util;
using TeltaRex.Core;

namespace landetor.Menu
{
    public class DebugSettingsMenu : IModal
    {
        /// <summary>
        /// Fixed password passed by both OnLogin and OnRegisterUser, so an account created here can
        /// be logged back into by typing its name alone.
        /// </summary>
        const string testUserPassword = "TEST_USER_PASSWORD";

        public Button syncButton;
        public Button loginButton;
        public Button newUserButton;
        public Button registerUserButton;
        public Button fbLoginButton;
        public InputField userNameInput;

        public ProfileCard profileCard;

        public Toggle soundToggle;
        public Toggle musicToggle;
        public Toggle ambienceToggle;
        public Toggle cheatsToggle;
        public Toggle debugReplaysToggle;

        public Text clientStateText;

        public GameObject userSettingsGroup;
        public GameObject debugSettingsGroup;
        public GameObject cheatsGroup;

        public Transform tabButtonsContainer;
        public Transform tabsContainer;

        public Toggle worldLocationNamesToggle;
        public Toggle setLevelToggle;
        public Toggle dontSyncToggle;
        public Toggle devQuestsToggle;
        public Toggle devLocationsToggle;
        public Toggle showNetworkLogsToggle;
        public Toggle showTrackingLogsToggle;

        public Toggle showFpsToggle;
        public Toggle showDeviceInfoToggle;
        public Toggle autoUpgradeUnits;

        public GameObject environmentButtonPrefab;
        public GameObject environmentsGroup;
        public GameObject debugSettingsGroup2;
        public GameObject featureToggleGroup;

        public Transform environmentsGrid;
        public Transform languagesGrid;
        public Transform featureToggleList;
        public Transform experimentsList;

        public GameObject featureTogglePrefab;
        public GameObject experimentPrefab;

        private GameServices gameServices;
        private UserProgression userProgression;
        private Settings settings;
        private SoundManager soundManager;
        private MenuSystems menuSystems;

        private BuildSettings buildSettings;

        /// <summary>
        /// Run by Hide on a non-forward close; Show keeps it when passed null, so it survives a
        /// round trip through a sub-menu.
        /// </summary>
        private VoidFunction onClose;

        private ActiveBuildSettings activeBuildSettings;

        private UniverseService universeService;
        private UniverseDatabase universeDatabase;
        private Universe universe;
        private DebugData debugData;

        /// <summary>
        /// Must be called before Show, Start or Update, because those dereference the services
        /// stored here. The feature-toggle and experiment lists are emptied before they are filled,
        /// so their rows are rebuilt rather than appended.
        /// </summary>
        public void Init(MenuSystems menuSystems, GameServices gameServices, UserProgression userProgression, Settings settings, SoundManager soundManager, ActiveBuildSettings activeBuildSettings,
                         BuildSettings buildSettings, Universe universe, UniverseService universeService, UniverseDatabase universeDatabase, DebugData debugData)
        {
			this.menuSystems = menuSystems;
			this.gameServices = gameServices;
            this.userProgression = userProgression;
            this.settings = settings;
            this.soundManager = soundManager;
            this.activeBuildSettings = activeBuildSettings;
            this.buildSettings = buildSettings;
            this.universeService = universeService;
            this.universeDatabase = universeDatabase;
            this.universe = universe;
            this.debugData = debugData;

			gameObject.SetActive(false);

			// Feature toggles:
			RenderUtil.DestroyChildren(featureToggleList);
			foreach (Settings.FeatureToggle featureToggle in settings.featureToggles)
			{
				// Copying the loop variable gives each delegate its own captured toggle. The
				// delegate writes the new state under that toggle's name, while the initial state
				// is read from Settings rather than from the list entry.
				Settings.FeatureToggle localFeatureToggle = featureToggle;
				ToggleButton button = RenderUtil.InstantiatePrefab<ToggleButton>(featureTogglePrefab, featureToggleList);
				button.Init(featureToggle.name, settings.GetFeatureToggle(featureToggle.name), delegate(bool enabled) { settings.SetFeatureToggle(localFeatureToggle.name, enabled); });
			}

            // Experiment Variants
            RenderUtil.DestroyChildren(experimentsList);
            // One row is created per experiment in the universe, and each row is handed the
            // progression and settings to work with.
            foreach (Experiment experiment in this.universe.experiments.experiments)
            {
                DebugSettingsExperiment button = RenderUtil.InstantiatePrefab<DebugSettingsExperiment>(this.experimentPrefab, this.experimentsList);
                button.Init(userProgression, settings, experiment);
            }

			//Every tab should have a button that when clicked, the corresponding tab is enabled, and all other tabs are disabled
			for (int tabButtonIndex = 0; tabButtonIndex < this.tabButtonsContainer.childCount; tabButtonIndex++)
			{
				// Tab buttons and tab pages are matched by child index: the button at sibling
				// index n shows the page at index n, so both containers must keep the same order.
				Transform tabButtonTransform = this.tabButtonsContainer.GetChild(tabButtonIndex);
				Button tabButton = tabButtonTransform.gameObject.GetComponent<Button>();
				if (tabButton)
				{
					// tabButton is declared inside the loop, so each listener captures its own
					// button and resolves that button's index when it is clicked.
					tabButton.onClick.AddListener(() => { this.OnTabClicked(tabButton); });
				}
			}
			// Opening state: the first page is visible and its button is disabled.
			this.OnTabClicked(0);
		}

		/// <summary>
		/// Activates only the page whose index equals tabIndex and makes that tab's button
		/// non-interactable, while every other button stays clickable. For example, tabIndex 2 with
		/// four pages leaves pages 0, 1 and 3 inactive and buttons 0, 1 and 3 enabled. An index
		/// past the last child hides every page.
		/// </summary>
		void OnTabClicked(int tabIndex)
		{
			for (int tabIndexIt = 0; tabIndexIt < this.tabsContainer.childCount; tabIndexIt++)
			{
				Transform tabTransform = this.tabsContainer.GetChild(tabIndexIt);
				tabTransform.gameObject.SetActive(tabIndexIt == tabIndex);
			}
			for (int tabButtonIndex = 0; tabButtonIndex < this.tabButtonsContainer.childCount; tabButtonIndex++)
			{
				Transform tabButtonTransform = this.tabButtonsContainer.GetChild(tabButtonIndex);
				Button tabButton = tabButtonTransform.gameObject.GetComponent<Button>();
				if (tabButton)
				{
					tabButton.interactable = tabButtonIndex != tabIndex;
				}
			}
		}

		void OnTabClicked(Button clickedButton)
		{
			// The sibling index is read at click time, so moving a button in the hierarchy changes
			// which page it opens.
			OnTabClicked(clickedButton.transform.GetSiblingIndex());
		}

        public void Show(VoidFunction onClose)
        {
            // A null callback keeps the earlier one. Sub-menus reopen this menu with Show(null),
            // so the original close callback is preserved.
            if(onClose != null)
            {
                this.onClose = onClose;
            }
			menuSystems.modalManager.Show(this);
            UpdateSoundSettings();
            cheatsToggle.isOn = settings.IsCheatMode();
            worldLocationNamesToggle.isOn = settings.GetShowWorldLocationNames();
            setLevelToggle.isOn = settings.UseEditorLevel();
            dontSyncToggle.isOn = settings.DontSync();
            debugReplaysToggle.isOn = settings.GetDebugReplaysEnabled();
            devQuestsToggle.isOn = settings.IsDevQuestsEnabled();
            showNetworkLogsToggle.isOn = settings.ShouldLogForCategory(VerboseLoggingFlags.NETWORK);
            showTrackingLogsToggle.isOn = settings.ShouldLogForCategory(VerboseLoggingFlags.TRACKING);
            devLocationsToggle.isOn = settings.IsDevLocationsEnabled();

            autoUpgradeUnits.isOn = settings.IsAutoUpgradeUnits();

            // Both overlay toggles start off on every open rather than reflecting the AFPSCounter
            // state.
            showFpsToggle.isOn = false;
            showDeviceInfoToggle.isOn = false;

            // The grids are rebuilt on every open, so they pick up the current build settings and
            // localization languages.
            UpdateEnvironments();
            UpdateLanguages();
        }

        /// <summary>
        /// forward true means another menu is taking over: onClose is skipped so the caller is not
        /// told this menu closed, and UIUtils.Hide receives the same flag.
        /// </summary>
        public void Hide(bool forward = false)
        {
            if(onClose != null && !forward)
            {
                onClose();
            }
			UIUtils.Hide(this, forward);
        }

        /// <summary>
        /// Prefills the name field with the logged-in user's pgUsername, or with an empty string
        /// when that is null, so Update can compare the typed name against the current account.
        /// </summary>
        void Start()
        {
            UpdateSoundSettings();
            string username = gameServices.GetLoginUser().pgUsername;
            userNameInput.text = username == null ? string.Empty : username;
        }

        /// <summary>
        /// The music and ambience toggles are interactable only while sound is enabled, but their
        /// isOn still shows their own stored setting.
        /// </summary>
        void UpdateSoundSettings()
        {
            soundToggle.isOn = soundManager.GetSoundEnabled();
            musicToggle.isOn = soundManager.GetMusicEnabled();
            ambienceToggle.isOn = soundManager.GetAmbienceEnabled();
            musicToggle.interactable = soundManager.GetSoundEnabled();
            ambienceToggle.interactable = soundManager.GetSoundEnabled();
        }

        public void OnToggleSound()
        {
            soundManager.SetSoundEnabled(soundToggle.isOn);
            // Refreshing afterwards locks or unlocks the music and ambience toggles together with
            // the master switch.
            UpdateSoundSettings();
        }

        public void OnToggleMusic()
        {
            soundManager.SetMusicEnabled(musicToggle.isOn);
        }

        public void OnToggleAmbience()
        {
            soundManager.SetAmbienceEnabled(ambienceToggle.isOn);
        }

        public void OnToggleCheats()
        {
            settings.SetCheatMode(cheatsToggle.isOn);
        }

        public void OnToggleDebugReplays()
        {
            settings.SetDebugReplaysEnabled(debugReplaysToggle.isOn);
        }

        public void OnResetButton()
        {
            SPLogger.LogDebug("SettingsMenu::Reset pressed");
            // The reset runs only from the popup's confirm callback, not on the button press
            // itself.
            menuSystems.MessagePopup.Show(
                "Do you want to reset all your progress?", 
                true,
                () => {
                    userProgression.Debug_SetStartState(); 
                }
                );
        }

        public void OnReplaysButton()
        {
            // This menu is hidden with forward set so onClose does not fire. The replays menu's
            // close callback reopens it with Show(null), which keeps the original onClose.
            menuSystems.PublicReplaysMenu.Show(delegate()
            {
                Show(null);
            });
			Hide(true);
        }

        public void OnPlayerTemplatesButton()
        {
            // Same hand-off as OnReplaysButton, through the player-templates menu.
            menuSystems.PlayerTemplatesMenu.Show(delegate()
            {
                Show(null);
            });
            Hide(true);
        }

        public void OnBackButton()
        {
            Hide();
        }

        public void Update()
        {
            // Runs every frame, so button states follow connection changes, login changes and the
            // typed name without needing events.
            var profile = gameServices.playerProfileService.GetMyPlayerProfile();
            var loginUser = gameServices.GetLoginUser();
            var connected = gameServices.IsConnected();

            syncButton.interactable = connected;

            // Login is enabled when offline, when the session is not a standard account, or when
            // it is a standard account whose pgUsername differs from the typed name. It is false
            // only when connected as the same standard user, for example when connected as a
            // standard user with a matching name, where every clause fails.
            bool loginInteractable = (
                //Account does not match the logged in account
                ( connected && (loginUser.pgUsername != userNameInput.text && loginUser.userType == UserType.StandardUser))

                //We are connected with another kind of account, or we are offline
                || (
                    (connected && loginUser.userType != UserType.StandardUser)
                    || !connected
                )
            );
            // Login additionally needs a typed name and a non-empty userId on the current login
            // user.
            loginButton.interactable = loginInteractable && !string.IsNullOrEmpty(userNameInput.text) && !string.IsNullOrEmpty(loginUser.userId);
            newUserButton.interactable = true;
            // Registering follows exactly the same rule as logging in.
            registerUserButton.interactable = loginButton.interactable;
            // Facebook login is offered unless the client is already connected as a Facebook user,
            // and only once a userId exists.
            fbLoginButton.interactable =  (!gameServices.IsConnected() || loginUser.userType != UserType.FacebookUser) && !string.IsNullOrEmpty(loginUser.userId);

            //SettingsItem buttons only show in debug views
            debugSettingsGroup.SetActive(buildSettings.IsDebugSettingsEnabled());
            debugSettingsGroup2.SetActive(buildSettings.IsDebugSettingsEnabled());
            featureToggleGroup.SetActive(buildSettings.IsDebugSettingsEnabled());
            userSettingsGroup.SetActive(buildSettings.IsDebugSettingsEnabled());
            // The cheats group follows allowCheats from the build settings, independently of the
            // debug-settings switch.
            cheatsGroup.SetActive(buildSettings.allowCheats);

            profileCard.SetUserProfile(profile);
            clientStateText.text = debugData.GetDebugString();

            // UpdateEnvironments creates these children in the order of
            // buildSettings.environments, so index i matches environments[i]. The button for the
            // environment currently stored in settings is disabled, and children beyond the list
            // length are left untouched.
            for (int i = 0; i < environmentsGrid.childCount; i++)
            {
                if (i < buildSettings.environments.Count)
                {
                    environmentsGrid.GetChild(i).GetComponent<Button>().interactable = !settings.GetEnvironment().Equals(buildSettings.environments[i].environmentName);
                }
            }
            environmentsGroup.SetActive(buildSettings.IsDebugSettingsEnabled());

            // Escape closes the menu like the back button, which fires onClose.
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                Hide();
            }
        }


        public void OnSyncButton()
        {
            SPLogger.LogDebug("SettingsMenu::Sync pressed");
            gameServices.SyncGameState();
        }

        public void OnNewUser()
        {
            SPLogger.LogDebug("SettingsMenu::NewUser pressed");
            menuSystems.MessagePopup.Show(
                "Do you want to create a new user and reset all your progress?",
                true,
                () => { userProgression.Debug_NewUser(); }
            );
        }

        public void OnLogin()
        {
            // Logs in with the name typed in the field and the shared test password.
            gameServices.PgConnect(userNameInput.text, testUserPassword);
        }

        public void OnRegisterUser()
        {
            SPLogger.LogDebug("SettingsMenu::PGRegisterUser pressed");
            gameServices.PgRegisterUser(userNameInput.text, testUserPassword);
        }
        public void OnFbLogin()
        {
            SPLogger.LogDebug("SettingsMenu::FBLogin pressed");
            gameServices.FacebookConnect();
        }
        public void OnShowStats()
        {
			menuSystems.MessagePopup.Show("User stats: REMOVED");
        }

        public void OnVersionClicked()
        {
        }

        public void OnToggleWorldLocationNames()
        {
            settings.SetShowWorldLocationNames(worldLocationNamesToggle.isOn);
        }

        public void OnToggleDevQuests()
        {
            settings.SetDevQuestsEnabled(devQuestsToggle.isOn);
        }

        public void OnToggleDevLocations()
        {
            settings.SetDevLocationsEnabled(devLocationsToggle.isOn);
        }

        public void OnToggleShowNetworkLogs()
        {
            // Network and tracking verbose logging are separate flags in Settings; Show reads each
            // of them back through ShouldLogForCategory.
            settings.SetLogEnabledeForCategory(VerboseLoggingFlags.NETWORK, showNetworkLogsToggle.isOn);
        }

        public void OnToggleShowTrackingLogs()
        {
            settings.SetLogEnabledeForCategory(VerboseLoggingFlags.TRACKING, showTrackingLogsToggle.isOn);
        }

        public void OnToggleSetLevel()
        {
            settings.SetUseEditorLevel(setLevelToggle.isOn);
        }

        public void OnToggleDontSync()
        {
            settings.SetDontSync(dontSyncToggle.isOn);
        }

        public void OnToggleAutoUpgradeUnits()
        {
            settings.SetAutoUpgradeUnits(autoUpgradeUnits.isOn);
        }

        public void OnToggleShowFps()
        {
            // The FPS and device-info overlays share one AFPSCounter instance, so turning one on
            // clears the other's toggle.
            if (showFpsToggle.isOn)
            {
                showDeviceInfoToggle.isOn = false;
            }
            ShowFps(showFpsToggle.isOn);
        }
         public void OnToggleShowDeviceInfo()
        {
            if (showDeviceInfoToggle.isOn)
            {
                showFpsToggle.isOn = false;
            }
            ShowDeviceInfo(showDeviceInfoToggle.isOn);
        }

        
        /// <summary>
        /// Disposes any existing counter, then, if requested, adds a new one that shows FPS and
        /// memory in the upper right, padded 20 by 90, with green, yellow and red FPS colours for
        /// normal, warning and critical. With showFps false the method only removes the counter.
        /// </summary>
        public void ShowFps(bool showFps)
        {
            if (AFPSCounter.Instance)
                AFPSCounter.Dispose();

            if (showFps)
            {
                AFPSCounter.AddToScene();
                AFPSCounter.Instance.OperationMode = OperationMode.Normal;
                AFPSCounter.Instance.memoryCounter.Enabled = true;
                AFPSCounter.Instance.deviceInfoCounter.Enabled = false;
                AFPSCounter.Instance.fpsCounter.Enabled = true;
                AFPSCounter.Instance.FontSize = 24;
                AFPSCounter.Instance.SortingOrder = 2000;
                AFPSCounter.Instance.fpsCounter.Color = Color.green;
                AFPSCounter.Instance.fpsCounter.ColorWarning = Color.yellow;
                AFPSCounter.Instance.fpsCounter.ColorCritical = Color.red;
                AFPSCounter.Instance.fpsCounter.Anchor = CodeStage.AdvancedFPSCounter.Labels.LabelAnchor.UpperRight;
                AFPSCounter.Instance.Shadow = true;
                AFPSCounter.Instance.ShadowColor = Color.black;
                AFPSCounter.Instance.ShadowDistance = new Vector2(2, -2);
                AFPSCounter.Instance.memoryCounter.Color = Color.yellow;
                AFPSCounter.Instance.memoryCounter.Anchor = CodeStage.AdvancedFPSCounter.Labels.LabelAnchor.UpperRight;
                AFPSCounter.Instance.PaddingOffset = new Vector2(20, 90);
            }
        }
             
        /// <summary>
        /// Same dispose-then-recreate pattern as ShowFps, but it enables only the device-info
        /// counter, drawn in black in the upper left at font size 16.
        /// </summary>
        public void ShowDeviceInfo(bool showDevice)
        {
            if (AFPSCounter.Instance)
                AFPSCounter.Dispose();

            if (showDevice)
            {
                AFPSCounter.AddToScene();
                AFPSCounter.Instance.OperationMode = OperationMode.Normal;
                AFPSCounter.Instance.memoryCounter.Enabled = false;
                AFPSCounter.Instance.deviceInfoCounter.Enabled = true;
                AFPSCounter.Instance.fpsCounter.Enabled = false;
                AFPSCounter.Instance.FontSize = 16;
                AFPSCounter.Instance.Shadow = true;
                AFPSCounter.Instance.ShadowColor = Color.black;
                AFPSCounter.Instance.ShadowDistance = new Vector2(2, -2);
                AFPSCounter.Instance.deviceInfoCounter.Color = Color.black;
                AFPSCounter.Instance.deviceInfoCounter.Anchor = CodeStage.AdvancedFPSCounter.Labels.LabelAnchor.UpperLeft;
                AFPSCounter.Instance.PaddingOffset = new Vector2(20, 90);
            }
        }

        public void OnUploadLogsButton()
        {
             // The metadata tags the upload as a manual performance upload carrying the device,
             // user id, universe version and current debug string. The input source is EDITOR
             // inside the Unity editor and XCODE otherwise.
             var data = new LogMetadata(
                            DeviceData.GetDeviceName(),
                            DeviceData.GetModel(),
                            gameServices.GetLoginUser().userId,
                            gameServices.GetUniverseVersion(),
                            LogCategory.PERFORMANCE,
                            UploadType.MANUAL_UPLOAD,
                            "MANUAL_UPLOAD_UNKNOWN_ERROR",
                            Application.isEditor ? InputSource.EDITOR : InputSource.XCODE,
                            debugData.GetDebugString());
             // Every file under the logs path is sent with this same metadata.
             gameServices.Debug_UploadAllFilesInDirectory(FilePaths.LogsPath(), data);
        }

        /// <summary>
        /// Rebuilds one button per configured environment. Clicking a button switches the services
        /// to that environment with its tracking key, then stores the name in settings so that
        /// Update disables that button.
        /// </summary>
        public void UpdateEnvironments()
        {
            RenderUtil.DestroyChildren(environmentsGrid);
            for (int i = 0; i < buildSettings.environments.Count; i++)
            {
                EnvironmentConfiguration environmentConfig = buildSettings.environments[i];
                Button button = RenderUtil.InstantiatePrefab<Button>(environmentButtonPrefab, environmentsGrid);
                if (environmentConfig.environmentName.Equals(buildSettings.environment))//if its the same as build setting mark it
                {
                    button.transform.FindChild("Text").GetComponent<Text>().text = "Default\n" + environmentConfig.environmentName;
                }
                else
                {
                    button.transform.FindChild("Text").GetComponent<Text>().text = environmentConfig.environmentName;
                }
                // environmentConfig is declared inside the loop, so each listener captures its own
                // entry.
                button.onClick.AddListener(() => 
                {
                    gameServices.Debug_ChangeEnvironment(environmentConfig.environmentName, environmentConfig.trackingKey);
                    settings.SetEnvironment(environmentConfig.environmentName);
                });
            }
        }

        /// <summary>
        /// Builds one button per localization language from the environment button prefab and
        /// labels each as name followed by code in brackets. The first language returned gets a
        /// Default prefix.
        /// </summary>
        public void UpdateLanguages()
        {
            RenderUtil.DestroyChildren(languagesGrid);
            List<string> languages = LocalizationManager.GetAllLanguages();
            for (int i = 0; i < languages.Count; i++)
            {
                string language = languages[i];
                string languageCode = LocalizationManager.GetLanguageCode(language);
                Button button = RenderUtil.InstantiatePrefab<Button>(environmentButtonPrefab, languagesGrid);
                if (i == 0)//if its default mark it
                {
                    button.transform.FindChild("Text").GetComponent<Text>().text = "Default " + language + " (" + languageCode + ")";
                }
                else
                {
                    button.transform.FindChild("Text").GetComponent<Text>().text = language + " (" + languageCode + ")";
                }
                button.onClick.AddListener(() =>
                {
                    // Sets the active language, then disables the clicked button and re-enables
                    // every other child of the grid. Until the first click, all language buttons
                    // stay interactable.
                    LocalizationManager.CurrentLanguage = language;
                    for (int j = 0; j < languagesGrid.childCount; j++)
                    {
                        Button perspectiveButton = languagesGrid.GetChild(j).GetComponent<Button>();
                        perspectiveButton.interactable = button != perspectiveButton;
                    }
                });
            }
        }

        public void OnUploadUniverse()
        {
            // The MD5 is computed from the exact serialized string that is uploaded with it.
            string serializedUniverse = UniverseSerializer.SerializeUniverse(universe, universeDatabase);
            string universeMD5 = Md5.CreateMD5(serializedUniverse);
            universeService.UploadUniverse(universeMD5, serializedUniverse);
        }

        public void OnTestLocalNotification()
        {
            Globals.Get().localNotificationManager.TestLocalNotifications();
        }
        public void CheatAddCurrencies()
        {
            // Adds 10000 of the gold item and 100 of the hc item, then shows a notification for 2
            // seconds.
            userProgression.itemProgression.Cheat_AddItem(Globals.Get().universe.standardItems.goldItem, 10000);
            userProgression.itemProgression.Cheat_AddItem(Globals.Get().universe.standardItems.hcItem, 100);
            menuSystems.NotificationView.ShowDevInfoNotification("Added 10000 gold and 100 diamonds", 2.0f);
        }
    }
}
