/*
 * Globals is a singleton MonoBehaviour, created lazily on first use, that builds and wires the
 * app's core services and then forwards Unity lifecycle callbacks to them. Get() creates a
 * GameObject, adds this component and runs Init, all in one synchronous call. Init builds the
 * services in dependency order: global data, settings and logging first, then sound, state
 * synchronization, the client API and game services, user progression, menus, input, and finally
 * crash log upload. Most properties read through globalData or universeDatabase, so they only work
 * once Init has assigned those fields.
 */
using System.Collections;

using System.Collections.Generic;
using System.IO;
using TeltaRex.Core.Logging;
using landetor.Assets.Source.Client.Response;
using landetor.Client.Mock;
using landetor.Client.ResponseProcessing;
using landetor.Client.Services;
using landetor.Common;
using landetor.Common.LocalNotifications;
using landetor.Content;
using landetor.Game;
using landetor.GameLogic.Core;
using landetor.GameLogic.Replay;
using landetor.GameLogic.Services;
using landetor.Menu;
using landetor.Scripts;
using landetor.Sound;
using landetor.UserProgress;
using landetor.UserProgress.Data;
using UnityEngine;
using landetor.GameLogic;
using landetor.GameLogic.Data;
using landetor.GameLogic.Board.Unit;
using landetor.GameLogic.Board;
using landetor.Client.DTO.Universe;
using Newtonsoft.Json;

namespace landetor
{
    /// <summary>
    /// Implementing ICoroutineStarter lets objects that are not MonoBehaviours, such as the web
    /// sender, client API and game services, which all receive this instance, start and stop
    /// coroutines on this component.
    /// </summary>
    public class Globals : MonoBehaviour, TeltaRex.Core.ICoroutineStarter
    {
        private LogManager logManager;
        public GlobalData globalData;
        public landetor.UserProgress.UserProgression userProgression;
        public landetor.Client.Services.GameServices gameServices;
        public Settings settings;
        public landetor.Content.UniverseDatabase universeDatabase;
        /// <summary>
        /// Assigned once in Init as a component on the same GameObject, so it lives and dies with
        /// Globals.
        /// </summary>
        public landetor.Sound.SoundManager soundManager { get; private set; }

        public landetor.Content.BountyManager bountyManager;
        public PublicReplayManager publicReplayManager;
        public TeltaRex.Client.Config.EnvironmentData environmentData;
        public landetor.Menu.MenuSystems menuSystems;
        public EffectManager effectManager;
        public landetor.Menu.RedDotCalcluator redDotCalcluator;
        public landetor.Common.LocalNotifications.LocalNotificationManager localNotificationManager;
        private LogAutoUploadManager logAutoUploadManager;
        private landetor.Menu.MenuCanvas menuCanvas;
        /// <summary>
        /// Read-only access to the canvas instance that Init builds from the menu setup prefab.
        /// </summary>
        public landetor.Menu.MenuCanvas MenuCanvas { get { return menuCanvas; } }
        private GlobalInput globalInput;
        private AppStartAndConnectionResponseHandler appStartAndConnectionHandler;

        /// <summary>
        /// Reads through two levels on every call, so using it before Init assigns globalData
        /// throws a NullReferenceException.
        /// </summary>
        public BuildSettings buildSettings
        {
            get { return globalData.activeBuildSettings.buildSettings; }
        }

        public ActiveBuildSettings activeBuildSettings
        {
            get { return globalData.activeBuildSettings; }
        }

        public Universe universe
        {
            get { return globalData.universe; }
        }

        /// <summary>
        /// universeDatabase is only created partway through Init, so this and itemDatabase are
        /// unusable in the steps before that point.
        /// </summary>
        public UnitDatabase unitDatabase
        {
            get { return universeDatabase.unitDatabase; }
        }

        public ItemDatabase itemDatabase
        {
            get { return universeDatabase.itemDatabase; }
        }

        public TweakValues tweakValues
        {
            get { return globalData.tweakValues; }
        }

        public GameLogicConfig gameLogicConfig
        {
            get { return globalData.gameLogicConfig; }
        }

        public MenuSetup menuSetup
        {
            get { return globalData.menuSetup; }
        }

        public SoundSetup soundSetup
        {
            get { return globalData.soundSetup; }
        }

        public LayerMask raycastableLayers
        {
            get { return globalData.raycastableLayers; }
        }

        /// <summary>
        /// Returns the current instance, or null, without ever creating one. This suits teardown
        /// code, where calling Get would log an error.
        /// </summary>
        public static Globals GetDontCreate()
        {
            return globals;
        }

        /// <summary>
        /// Creates the instance on the first call and runs Init before returning, so callers always
        /// get a fully built instance except during shutdown.
        /// </summary>
        public static Globals Get()
        {
            // Unity's overloaded bool conversion treats a destroyed component as missing, so a
            // null field and a destroyed object both take this branch.
            if (!globals)
            {
                // created is never reset. After the first instance has been destroyed, Get logs
                // and returns null rather than rebuilding the services during application
                // teardown.
                if (created)
                {
                    SPLogger.LogError("Trying to instantiate globals on destroy");
                    return null;
                }

                // Both the flag and the instance field are set before Init runs. A Get call made
                // from inside Init's callees therefore returns this same, partly built instance
                // instead of recursing.
                created = true;

                globals = new GameObject
                {
                    name = "Globals"
                }.AddComponent<Globals>();

                globals.Init();
            }

            return globals;
        }

        private static bool created;
        private static Globals globals;

        /// <summary>
        /// Starts the routine on this component, so it stops when the Globals GameObject is
        /// destroyed.
        /// </summary>
        public Coroutine StartChildCoroutine(IEnumerator routine)
        {
            return StartCoroutine(routine);
        }

        /// <summary>
        /// The order of the steps below follows the constructors' arguments. Each object must exist
        /// before the first constructor that takes it, and a few links are only closed after the
        /// fact by assignment.
        /// </summary>
        private void Init()
        {
            // Loaded first because settings, logging and every shortcut property read from it.
            globalData = GlobalDataHolder.GetGlobalData();
            settings = new Settings(buildSettings);
            logManager = new LogManager(settings);
            SPLogger.Init(settings, logManager);
            // Logging is set up before any other SPLogger call, and Unity's own log messages are
            // also routed into the log manager from here on.
            Application.logMessageReceived += logManager.Application_logMessageReceived;

            SPLogger.LogDebug("Globals.Init()");
            SPLogger.LogDebug("Omniata");
            gameObject.AddComponent<OmniataSDK.Omniata>();

            SPLogger.LogDebug("Validate Universe");
            // The universe is validated before any database, serializer or service is built from
            // it.
            new UniverseValidator(universe).ValidateUniverse();

            SPLogger.LogDebug("Sound");
            soundManager = gameObject.AddComponent<SoundManager>();
            soundManager.Init(settings, soundSetup.mixer);

            SPLogger.LogDebug("Effects");
            effectManager = new EffectManager();


            SPLogger.LogDebug("UserProgressionData and SDK");
            // This one progression data object is shared by the synchronizer, game services, user
            // progression and the profile manager, so they all see the same state.
            UserProgressionData userProgressionData = UserProgressionData.Create(universe);

            var gameStateSynchronizer = new GameStateSynchronizer(settings, buildSettings, universe, userProgressionData);
            var responseProcesser = new BatchResponseProcesser(gameStateSynchronizer);

            environmentData = new TeltaRex.Client.Config.EnvironmentData(settings.GetEnvironment());

            SPLogger.LogDebug("UniverseDatabase");
            universeDatabase = new UniverseDatabase(universe);

            // The MD5 of the serialized universe goes to the client API as a hash of the current
            // content. Any change to the universe data or to the serializer changes this value.
            string serializedUniverse = UniverseSerializer.SerializeUniverse(universe, universeDatabase);
            string md5 = TeltaRex.Core.Md5.CreateMD5(serializedUniverse);

            // This single web sender and endpoint data are shared by the universe, replay and
            // event services and by game services.
            TeltaRex.Client.Web.WebSender webSenderOld = new TeltaRex.Client.Web.WebSender(this);
            var serviceEndpointData = new TeltaRex.Client.Config.ServiceEndpointData(environmentData);


            UniverseService universeService = new UniverseService(serviceEndpointData, webSenderOld);



            TeltaRex.Client.IClientSaveData clientSaveDataInstance = new TeltaRex.Client.ClientSaveData(environmentData);
            var eventSenderOld = new TeltaRex.Client.Web.PlayerEventSender(webSenderOld, serviceEndpointData, clientSaveDataInstance);
            var clientAPI = new TeltaRex.Client.API.ClientAPI(this,
                                                                 gameStateSynchronizer,
                                                                 responseProcesser,
                                                                 environmentData,
                                                                 eventSenderOld,
                                                                 clientSaveDataInstance,
                                                                 buildSettings.facebookAppId,
                                                                 activeBuildSettings.gameVersion,
                                                                 md5,
                                                                 buildSettings.GetEnvironmentConfiguration(environmentData.EnvironmentName).trackingKey);

            ReplayService replayService = new ReplayService(serviceEndpointData, webSenderOld);

            // Its userProgression is filled in later, because progression itself needs
            // gameServices, which needs this sender.
            var eventSenderMock = new MockGameEventSender(gameStateSynchronizer, new TeltaRex.Core.Logging.UnityLogger());
            gameServices = new GameServices(clientAPI,
                                            userProgressionData,
                                            new GameEventSender(clientAPI, settings),
                                            eventSenderMock,
                                            eventSenderOld,
                                            settings,
                                            replayService,
                                            activeBuildSettings,
                                            buildSettings,
                                            webSenderOld,
                                            serviceEndpointData,
                                            this,
                                            universe);
            // Initialized before the log uploader, user progression and menus are built on top of
            // it.
            gameServices.Init();

            var debugData = new landetor.Common.DebugData(buildSettings, activeBuildSettings, settings, gameServices);
            logAutoUploadManager = new LogAutoUploadManager(gameServices, buildSettings, debugData);
            logAutoUploadManager.Dummy();// to avoid "declared but not used" warnings. Hmm.

            SPLogger.LogDebug("UserProgression");
            userProgression = new landetor.UserProgress.UserProgression(gameServices, gameServices.gameEventService, userProgressionData, universe, universeDatabase, buildSettings, settings);
            // This closes the circular link between the mock sender and progression once both
            // exist.
            eventSenderMock.userProgression = userProgression;

            SPLogger.LogDebug("PublicReplayManager");
            publicReplayManager = new PublicReplayManager(gameServices);
            bountyManager = new BountyManager(universe, userProgression, settings);
            // Bounties are generated before the menus receive the bounty manager.
            bountyManager.GenerateBounties();
            redDotCalcluator = new RedDotCalcluator(userProgression, universeDatabase.unitDatabase, universeDatabase.recipeDatabase, universeDatabase.itemDatabase);

            SPLogger.LogDebug("Menus");
            // Instantiated without a parent. DontDestroyOnLoad further down only protects the
            // Globals GameObject, not this canvas.
            menuCanvas = RenderUtil.InstantiatePrefab(menuSetup.canvas, null, -1);
            menuSystems = new MenuSystems(menuSetup, menuCanvas, userProgression, universe, universeDatabase, soundManager, settings, universeDatabase.itemDatabase, bountyManager, universeDatabase.recipeDatabase, universeDatabase.unitDatabase, gameServices, activeBuildSettings, buildSettings, globalData.gameViewSetup, tweakValues, soundSetup, publicReplayManager, universeService, debugData);
            
            
            // The handler reads menuSystems when a warning fires, which is after the assignment
            // above.
            gameStateSynchronizer.onSyncWarning += (message) =>
            {
                menuSystems.NotificationView.ShowDevWarningNotification("Sync warning\n" + message);
            };
            // Quest progression gets the menus only now, because the menus were constructed from
            // userProgression.
            userProgression.questProgression.menuSystems = menuSystems;

            appStartAndConnectionHandler = new AppStartAndConnectionResponseHandler(menuSystems, userProgression, buildSettings, gameServices);
            appStartAndConnectionHandler.Dummy(); // to avoid "declared but not used" warnings. Hmm.
            
            localNotificationManager = new LocalNotificationManager(gameServices.gameTrackingServices.ftueTrackingService, universe, userProgression, settings, menuSystems);



            // Input is created last among the per-frame systems that Update calls without null
            // checks.
            globalInput = new GlobalInput(settings, menuSystems, gameServices, userProgression, universe.standardItems);

            var profileManager = new PlayerProfileManager(gameServices.gameEventService, userProgressionData);
            profileManager.GivePlayerDefaultNameAndAvatarIfNeeded();

            // This keeps Globals, and the components added to it, alive across scene loads.
            DontDestroyOnLoad(gameObject);

            SPLogger.LogDebug("Crash logs");
            crashManager = new CrashManager(buildSettings);
            // Crash logs are uploaded at the end of Init, once logging and services are ready.
            crashManager.UploadCrashLogs();

            SPLogger.LogDebug("Globals.Init() done");
        }

        private CrashManager crashManager;

        public void OnDestroy()
        {
            // Assumes Init completed, since gameServices is not null-checked here.
            gameServices.Destroy();
        }

        public void FixedUpdate()
        {
            // Game services step before the menus in each physics tick.
            gameServices.FixedUpdate();
            menuSystems.FixedUpdate();
        }

        public void Update()
        {
            // Adds the unscaled frame time once a frame, so the total tracks real time whatever
            // the time scale is.
            PGTime.unscaledTimeSinceStartup += Time.unscaledDeltaTime;
            globalInput.Update();
            localNotificationManager.Update();
            SPInput.Update();
        }

        void OnApplicationFocus(bool hasFocus)
        {
            // These callbacks are null-checked because Unity may deliver them before Init has
            // assigned the services.
            if (gameServices != null)
            {
                gameServices.OnApplicationFocus(hasFocus);
            }

        }

        void OnApplicationPause(bool pauseStatus)
        {
            if (gameServices != null)
            {
                gameServices.OnApplicationPause(pauseStatus);
            }

            // Pause is forwarded to notifications too, separately guarded because that manager is
            // created late in Init.
            if (localNotificationManager != null)
            {
                localNotificationManager.OnApplicationPause(pauseStatus);
            }
        }

        public void Start()
        {
            // Unity calls Start after the synchronous Init, so app start logic sees fully wired
            // services.
            if (gameServices != null)
                gameServices.AppStart();
        }

        void oh(string message)
        {
            menuSystems.NotificationView.ShowDevWarningNotification("Sync warning\n" + message);
        }

        /// <summary>
        /// These explicit interface members forward to the MonoBehaviour methods of the same names,
        /// so coroutine owners can stop what they started through this component.
        /// </summary>
        void TeltaRex.Core.ICoroutineStarter.StopCoroutine(IEnumerator routine)
        {
            StopCoroutine(routine);
        }

        void TeltaRex.Core.ICoroutineStarter.StopCoroutine(string routineName)
        {
            StopCoroutine(routineName);
        }

        void TeltaRex.Core.ICoroutineStarter.StopAllCoroutines()
        {
            StopAllCoroutines();
        }
    }
}
