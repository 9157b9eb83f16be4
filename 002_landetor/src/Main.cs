/*
 * Runs one level scene. Awake copies shared services out of Globals.Get(). Start builds the game
 * logic, views, replay, bot and input objects and wires them into the menus. The round itself
 * begins later: either the first FixedUpdate with autoStart set, or an explicit
 * StartLevelFromApplicationModel or StartCutScene call, reads the values the static LoadLevel
 * wrote into ApplicationModel before the scene load. Once started is true, FixedUpdate steps
 * replay, bots, logic, tutorial and views updateRate times per physics tick, while Update handles
 * input and view animation each frame. RestartLevel rebuilds every per-level object in place
 * rather than reloading the scene.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using landetor.Client.Services;
using landetor.Client.Services.Tracking;
using landetor.Common;
using landetor.Content;
using landetor.Game;
using landetor.GameLogic;
using landetor.GameLogic.Replay;
using landetor.Controls;
using landetor.Menu;
using landetor.Sound;
using landetor.UserProgress;
using landetor.UserProgress.Data;
using TeltaRex.Core.Logging;
using TeltaRex.Core;
using landetor.Assets.Source.Client.Response;
using landetor.Assets.Source.Game;
using landetor.Assets.Source.Menu;

namespace landetor
{

	public class Main : MonoBehaviour
	{

		[Header("Scene Config")]
		public Camera gameCamera;

        
        /// <summary>
        /// Both values are handed to gameViews.OnStartLevel at every level start, including
        /// restarts and replays.
        /// </summary>
        public GameObject introFocus;
        public float introZoomDistance = 60;

		/// <summary>
		/// Called at the end of RestartLevel, and only when DelegateHelper.IsValidCallback accepts
		/// it.
		/// </summary>
		public VoidFunction onLevelRestart;

		/// <summary>
		/// Only Start and RestartLevel honour this flag; StartLevelFromApplicationModel shows the
		/// HUD regardless.
		/// </summary>
		public bool hideGameHudFromStart;

		private PostGamePresenter postGamePresenter;

		private GameLogic.GameLogic gameLogic;
		private InputController inputController;
		private MenuSystems menuSystems;
		private UserProgression userProgression;
		private ReplayData replayData;
		private ReplayManager replayManager;
		/// <summary>
		/// botManager drives the player side through StartOrTogglePlayerBot; enemyBotManager drives
		/// the enemy side on aiBattle levels. Both are stepped on every simulation step whether or
		/// not a bot is running.
		/// </summary>
		private BotManager botManager;
		private BotManager enemyBotManager;
		private GameCommander gameCommander;
		private LevelEditorState levelEditorState;
		private GameViews gameViews;
		private Universe universe;
		private Settings settings;
		private SoundManager soundManager;
		private GlobalSoundController soundController;
		private GameLogicConfig gameLogicConfig;
		private LayerMask raycastableLayers;
		private Globals globals;
		private TutorialManager tutorialManager;
		private SoundSetup soundSetup;
		private UniverseDatabase universeDatabase;
		private TweakValues tweakValues;
		private MenuSetup menuSetup;
		private UnitDatabase unitDatabase;
		private GameServices gameServices;

		/// <summary>
		/// Gates all per-frame and per-tick work; it becomes true only after a round has been
		/// started.
		/// </summary>
		private bool started = false;
        /// <summary>
        /// Number of full simulation steps per FixedUpdate call. With 3, each physics tick runs
        /// replay, bots, logic and views three times, so the game runs three times faster.
        /// </summary>
        private int updateRate = 1;
        /// <summary>
        /// When true, the first FixedUpdate starts the round from ApplicationModel;
        /// AutoStart(false) leaves the start to an explicit call.
        /// </summary>
        private bool autoStart = true;

		private GameCameraMover cameraMover;
		/// <summary>
		/// Created only when the first standard location starts; otherwise it stays null and Update
		/// skips it.
		/// </summary>
		private FpsTracker fpsTracker;

        public Main()
        {
        }

		void Awake()
		{
			// Awake runs before Start, so every cached reference below is ready when Start builds
			// the game objects.
			globals = Globals.Get();
			settings = globals.settings;
			universe = globals.universe;
			userProgression = globals.userProgression;
			soundManager = globals.soundManager;
			gameLogicConfig = globals.gameLogicConfig;
			raycastableLayers = globals.raycastableLayers;
			soundSetup = globals.soundSetup;
			universeDatabase = globals.universeDatabase;
			tweakValues = globals.tweakValues;
			unitDatabase = globals.unitDatabase;
			menuSetup = globals.menuSetup;
			gameServices = globals.gameServices;

			// Caps the frame rate that drives Update. FixedUpdate, which runs the simulation,
			// follows Unity's fixed timestep instead.
			Application.targetFrameRate = 60;
		}
        
		void Start()
		{
			// The game logic comes first because the sound controller and quest progression both
			// take its gameEvents.
			gameLogic = new GameLogic.GameLogic(gameLogicConfig, userProgression, globals.tweakValues, universe);
			soundController = new GlobalSoundController(gameLogic.gameEvents, soundManager, globals.soundSetup);
			userProgression.questProgression.SetGameEvents(gameLogic.gameEvents);

			// LevelEditorState and GameViews refer to each other, so the editor state is created
			// empty and its gameViews, gameLogic and listener fields are filled once GameViews
			// exists.
			levelEditorState = new LevelEditorState();
			cameraMover = new GameCameraMover(gameCamera, tweakValues.moveEase, tweakValues.switchTargetsMoveEase, tweakValues.defaultCameraPosition);
			gameViews = new GameViews(globals.globalData.gameViewSetup, gameLogic, levelEditorState, globals.MenuCanvas, cameraMover, universe, tweakValues);
			levelEditorState.gameViews = gameViews;
            levelEditorState.gameLogic = gameLogic;
			levelEditorState.listener = new LevelEditorWaves(levelEditorState);
			gameLogic.SetLevelEditorState(levelEditorState);

			// The commander and the replay manager share this ReplayData, and both bot managers
			// and the input controller use the same commander.
			replayData = new ReplayData();
			gameCommander = new GameCommander(gameLogic, replayData, settings.GetDebugReplaysEnabled());
			replayManager = new ReplayManager(gameCommander, gameLogic, replayData);
			botManager = new BotManager(gameCommander, gameLogic);
			enemyBotManager = new BotManager(gameCommander, gameLogic);

			// The HUD is bound to this particular gameLogic and gameCommander, so every rebuild in
			// RestartLevel must call Init again.
			menuSystems = globals.menuSystems;
            menuSystems.GameHud.Init(gameLogic, gameCommander);
            if (!hideGameHudFromStart)
			    menuSystems.GameHud.Show();
			menuSystems.IngameMenu.InitGame(this, gameLogic);
            menuSystems.ReplayMenu.Init(replayManager);
            menuSystems.EndGameSwipe.Init(gameLogic, soundSetup, userProgression, soundManager, menuSystems, universe);
            
			menuSystems.PublicReplaysMenu.SetReplayManager(replayManager);

            
			// Added as a component on this GameObject; RestartLevel destroys it and adds a new one
			// bound to the new gameViews.
			postGamePresenter = gameObject.AddComponent<PostGamePresenter>();
			postGamePresenter.Init(menuSystems, this, userProgression, settings, universe, soundManager, soundSetup, universeDatabase, globals.MenuCanvas, gameViews);
    
			// The input controller is built last because it takes almost every object created
			// above.
			inputController = new InputController(gameLogic, gameViews, gameCamera, raycastableLayers, 
                    this, levelEditorState, gameCommander, universe, menuSystems, replayManager, 
                    settings, soundManager, userProgression);

            }

        /// <summary>
        /// Only takes effect if it is called before the first FixedUpdate; once started is true,
        /// the flag is no longer read.
        /// </summary>
        public void AutoStart(bool shouldAutoStart)
        {
            autoStart = shouldAutoStart;
        }
        
		/// <summary>
		/// Unity calls this when the object is destroyed; it tears down views, sound, logic and
		/// tutorial through Destroy().
		/// </summary>
		public void OnDestroy()
		{
			Destroy();
		}

		/// <summary>
		/// Per-frame presentation work only; the simulation is stepped in FixedUpdate.
		/// </summary>
		void Update()
		{
			if (!started)
				return;
			if (fpsTracker != null)
			{
				fpsTracker.Update(Time.timeSinceLevelLoad);
			}
			inputController.Update();
			gameViews.Update();
			if (tutorialManager != null)
			{
				tutorialManager.Update();
			}
		}

		/// <summary>
		/// The first call starts a bot on the player side. Later calls, while that bot runs, toggle
		/// its pause instead of creating another bot. useSmartBot selects TwoStepBot; false selects
		/// TestBot.
		/// </summary>
		public void StartOrTogglePlayerBot(bool useSmartBot = true)
		{
			if (botManager.IsRunning())
			{
				botManager.TogglePause();
			}
			else
			{
				Bot bot;
				if (useSmartBot)
				{
					bot = new TwoStepBot(gameLogic.playerBoard, gameLogic);
				}
				else
				{
    				bot = new TestBot(gameLogic.playerBoard, gameLogic.GetMatcher(), gameLogic);
				}
				botManager.StartBot(bot, Side.Player);
			}
		}
                
		/// <summary>
		/// Rebuilds ApplicationModel from the replay's start state: location from levelId,
		/// difficulty, unit types, and fixed unit and hero progress. The single recorded seed is
		/// passed as both the gameplay seed and the unit loot seed. Playback starts only after
		/// StartLevel, so it runs on the freshly started round.
		/// </summary>
		private void StartReplay(ReplayData replayData, bool cutScene = false)
		{
			Location location = universe.GetLocationForLevel(replayData.startState.levelId);
			ApplicationModel.location = location;
			ApplicationModel.difficulty = replayData.startState.difficulty;
			List<UnitType> playerUnits = new List<UnitType>();
			// The unit order follows startState.units. Because ApplicationModel.playerUnits is
			// then non-null, GetUnitLineup returns this list rather than the player's own lineup.
			foreach (UserProgressionData.UnitProgress progress in replayData.startState.units)
			{
				UnitType unitType = unitDatabase.GetUnitType(progress.unitId);
				playerUnits.Add(unitType);
			}
			ApplicationModel.playerUnits = playerUnits;
			ApplicationModel.playerUnitsFixedProgress = replayData.startState.units;
			ApplicationModel.heroFixedProgress = replayData.startState.hero;
			StartLevel(replayData.startState.seed, replayData.startState.seed, replay: true, cutScene: cutScene, gameRoundId: null);
			replayManager.StartReplay(replayData);
		}

		/// <summary>
		/// Replays the last recorded round on the current level without changing ApplicationModel.
		/// Starting the level saves that recording as the latest level and starts a new one in
		/// replayData, so the playback is read back from there.
		/// </summary>
		public void InstantReplay()
		{
			StartLevel(replayData.startState.seed, replayData.startState.seed, true, false, null);
			replayManager.StartReplay(ReplayManager.LoadReplay("Replays/latestlevel.json"));
		}

		public ReplayManager GetReplayManager()
		{
			return replayManager;
		}

		/// <summary>
		/// Sets started itself. This lets stepping begin, and it also stops the autoStart branch in
		/// FixedUpdate from starting a second round.
		/// </summary>
		public void StartCutScene(ReplayData replayData)
		{
			StartReplay(replayData, cutScene:true);
			started = true;
		}

		/// <summary>
		/// Does the same as the autoStart branch of FixedUpdate, then rebinds and shows the HUD.
		/// </summary>
		public void StartLevelFromApplicationModel()
		{
			int gameplaySeed = ApplicationModel.gameplaySeed;
			int unitLootSeed = ApplicationModel.unitLootSeed;
			string gameRoundId = ApplicationModel.gameRoundId;
			// The handed-over seeds and round id are consumed: for example, a gameplaySeed of 1234
			// is used for this round, and any later read finds 0.
			ApplicationModel.gameplaySeed = 0;
			ApplicationModel.unitLootSeed = 0;
			ApplicationModel.gameRoundId = null;

			if (ApplicationModel.activeReplay)
			{
				StartReplay(ApplicationModel.activeReplay);
			}
			else
			{
				StartLevel(gameplaySeed, unitLootSeed, replay: false, cutScene: false, gameRoundId: gameRoundId);
			}
			started = true;

            // Shows the HUD even when hideGameHudFromStart is set.
            menuSystems.GameHud.Init(gameLogic, gameCommander);
		    menuSystems.GameHud.Show();

		}

        /// <summary>
        /// Starts a round on the current objects: music, lineup and GameRoundValues first, then
        /// logic and views, an enemy bot for AI battles, the replay manager, then the tutorial,
        /// HUD, menus, sound and FPS tracking.
        /// </summary>
        private void StartLevel(int gameplaySeed, int unitLootSeed, bool replay,
			bool cutScene, string gameRoundId)
		{
            // Falls back to the last played location when ApplicationModel has none.
            Location location = GetLocation();

		    soundManager.PlayMusic(location.GetExperimentLevel().levelBackground.music);

            List<UnitType> playerUnits = GetUnitLineup(location);
            GameRoundValues gameRoundValues;
			gameRoundValues = new GameRoundValues(playerUnits, location, ApplicationModel.difficulty,
                    universe, gameplaySeed, unitLootSeed, replay, cutScene, gameRoundId, ApplicationModel.bounty);
			menuSystems.ModeIntro.Show(gameRoundValues.gameEndConditions);
			gameLogic.StartLevel(gameRoundValues);
            gameViews.OnStartLevel(location.GetExperimentLevel(), introFocus, introZoomDistance);
			
        
			// On aiBattle levels the enemy side is played by a TwoStepBot.
			if (location.GetExperimentLevel().data.aiBattle)
			{
				Bot bot = new TwoStepBot(gameLogic.enemyBoard, gameLogic);
				enemyBotManager.StartBot(bot, Side.Enemy);
			}
			replayManager.OnStartLevel(location.GetExperimentLevel(), gameRoundValues);

			// The old manager is torn down here, and the field is reassigned below on every path.
			DestroyTutorial();
			Tutorial tutorial = null;
			// A tutorial is picked for a cut scene, or for a training or not yet completed
			// location when no replay is playing. A completed, non-training location outside a cut
			// scene gets none.
			if (cutScene || ((location.GetExperimentLevel().data.trainingLevel ||
				!userProgression.locationProgression.IsLocationCompleted(location.id)) &&
				!replayManager.IsPlaying()))
			{
				tutorial = gameRoundValues.level.tutorial;
			}
			// Normal rounds always get a TutorialManager, even with a null tutorial. Replays and
			// cut scenes get none, so the validator, input and sound controller all receive null.
			if (!replay && !cutScene)
			{
				tutorialManager = new TutorialManager(tutorial, gameLogic, globals.tweakValues, 
                        globals.globalData.gameViewSetup, userProgression, globals.gameServices.gameTrackingServices.ftueTrackingService, 
						soundManager, soundSetup, gameLogic.gameStats, menuSetup, gameViews, universe.unlocks);
				tutorialManager.LevelStart();
			}
			else
				tutorialManager = null;
			gameLogic.SetActionValidator(tutorialManager);
			inputController.SetTutorialManager(tutorialManager);

            // Moves and reinforce are each enabled when no unlock location is configured, or when
            // that location has been completed.
            menuSystems.GameHud.StartLevel(gameRoundValues, tutorialManager, 
                    universe.unlocks.unlockMovesAfterLocation == null || userProgression.locationProgression.IsLocationCompleted(universe.unlocks.unlockMovesAfterLocation.id),
                    universe.unlocks.unlockReinforceAfterLocation == null || userProgression.locationProgression.IsLocationCompleted(universe.unlocks.unlockReinforceAfterLocation.id), gameViews);

            menuSystems.IngameMenu.Hide();
            menuSystems.PostGameMenu.HideForward();

			levelEditorState.StartLevel(location.GetExperimentLevel());
			// Cut scenes get no jingle. The hero's enter voice line plays only on non-boss levels,
			// outside cut scenes, when no tutorial is active on the level.
			if (!gameRoundValues.cutScene)
				soundManager.PlaySoundEvent(globals.soundSetup.levelStartJingle);
            if (!location.GetExperimentLevel().data.bossLevel)
            {
                if (tutorialManager == null || !tutorialManager.IsTutorialActiveOnCurrentLevel())
                {
				    if (!gameRoundValues.cutScene)
					    soundManager.PlaySoundEvent(globals.soundSetup.heroVOEnterLevel);
                }
            }
			soundManager.SetMixerSnapshot(location.GetExperimentLevel().levelBackground.audioMixerSnapshot);
			
			soundController.SetTutorialManager(tutorialManager);
			soundController.SetGameRoundValues(gameRoundValues);

			if (location == universe.standardLocations.firstLocation)
			{
				fpsTracker = new FpsTracker(gameServices.gameTrackingServices.ftueTrackingService, gameLogic.level.data.id, 3f, 120);
			}
		}

		/// <summary>
		/// A lineup already set in ApplicationModel, by LoadLevel or StartReplay, wins. Otherwise
		/// the lineup comes from unit progression for the level's playerUnitColors.
		/// </summary>
		private List<UnitType> GetUnitLineup(Location location)
		{
			List<UnitType> playerUnits = ApplicationModel.playerUnits;
			if (playerUnits == null)
				playerUnits = userProgression.unitProgression.GetUnitLineup(location.GetExperimentLevel().playerUnitColors);
			return playerUnits;
		}

		/// <summary>
		/// Writes the fallback back into ApplicationModel, so later calls return the same location.
		/// </summary>
		public Location GetLocation()
		{
			if (ApplicationModel.location == null)
				ApplicationModel.location = userProgression.locationProgression.GetLastPlayedLocation();
			return ApplicationModel.location;
		}

		/// <summary>
		/// Throws away and rebuilds every per-level object in the same order as Start, instead of
		/// reloading the scene. The round id and the old unit loot seed (held in oldUnitLootSeed) are
		/// read first so that the new round can reuse them.
		/// </summary>
		public void RestartLevel()
		{
		    // The old round values are kept before gameLogic is replaced, because the branch at
		    // the end depends on whether the old round was a replay or a cut scene.
		    gameViews.Destroy();
			soundController.Destroy();
			string oldGameRoundId = gameLogic.gameRoundValues.gameRoundId;
			int oldUnitLootSeed = gameLogic.gameRoundValues.unitLootSeed;

            GameRoundValues oldGameRoundValues = gameLogic.gameRoundValues;


		    gameLogic = new GameLogic.GameLogic(gameLogicConfig, userProgression, globals.tweakValues, universe);
		    soundController = new GlobalSoundController(gameLogic.gameEvents, soundManager, globals.soundSetup);
			userProgression.questProgression.SetGameEvents(gameLogic.gameEvents);

		    levelEditorState = new LevelEditorState();
			gameViews = new GameViews(globals.globalData.gameViewSetup, gameLogic, levelEditorState, globals.MenuCanvas, cameraMover, universe, tweakValues);
			levelEditorState.gameViews = gameViews;
            levelEditorState.gameLogic = gameLogic;
			levelEditorState.listener = new LevelEditorWaves(levelEditorState);
			gameLogic.SetLevelEditorState(levelEditorState);

		    replayData = new ReplayData();

		    gameCommander = new GameCommander(gameLogic, replayData, settings.GetDebugReplaysEnabled());
		    replayManager = new ReplayManager(gameCommander, gameLogic, replayData);

		    botManager = new BotManager(gameCommander, gameLogic);
		    enemyBotManager = new BotManager(gameCommander, gameLogic);

		    menuSystems = globals.menuSystems;
            menuSystems.GameHud.Init(gameLogic, gameCommander);
			
            if (!hideGameHudFromStart)
			    menuSystems.GameHud.Show();
			menuSystems.IngameMenu.InitGame(this, gameLogic);
            menuSystems.ReplayMenu.Init(replayManager);
            menuSystems.EndGameSwipe.Init(gameLogic, soundSetup, userProgression, soundManager, menuSystems, universe);

		    menuSystems.PublicReplaysMenu.SetReplayManager(replayManager);

		    Destroy(postGamePresenter);
		    postGamePresenter = gameObject.AddComponent<PostGamePresenter>();
		    postGamePresenter.Init(menuSystems, this, userProgression, settings, universe, soundManager, soundSetup, universeDatabase, globals.MenuCanvas, gameViews);
    
		    inputController = new InputController(gameLogic, gameViews, gameCamera, raycastableLayers, 
                    this, levelEditorState, gameCommander, universe, menuSystems, replayManager, 
                    settings, soundManager, userProgression);

			// Returns the simulation to normal speed whatever the time scale was before the
			// restart.
			TimeScaler.Get().SetTimeScale(1);

			SPLogger.LogDebug("Restarting level (it is a bit cheaty)");
			DismissTutorial();
			// A replayed cut scene replays as a cut scene, and a replay replays from
			// ApplicationModel.activeReplay. A normal round clears replay state and gets a fresh
			// gameplay seed while keeping its loot seed and round id; with a loot seed of 77, the
			// new round has new gameplay and loot 77 again.
			if (oldGameRoundValues.replay && oldGameRoundValues.cutScene)
			{
				StartCutScene(ApplicationModel.activeReplay);
			}
			else if (oldGameRoundValues.replay)
			{
				StartReplay(ApplicationModel.activeReplay);
			}
			else
			{
				ClearReplay();
				StartLevel(SeedGenerator.GetSeed(), oldUnitLootSeed, replay: false, cutScene: false, gameRoundId: oldGameRoundId);
			}
			// Hidden after the new round starts, since StartLevel also hides it and an old
			// post-game screen must not remain.
			menuSystems.PostGameMenu.HideForward();
			if (DelegateHelper.IsValidCallback(onLevelRestart))
			{
				onLevelRestart.Invoke();
			}
		}

		public void PreviousLevel()
		{
			ClearReplay();
			Location location = GetLocation();
			if (location.unlockCriteria.requiredCompletedOnceLocations.Count > 0)
			{
			}
		}

		/// <summary>
		/// Keeps a later normal start from picking up a replay or its fixed unit and hero progress.
		/// Location and playerUnits are left as they are.
		/// </summary>
		private void ClearReplay()
		{
			ApplicationModel.activeReplay = null;
			ApplicationModel.playerUnitsFixedProgress = null;
			ApplicationModel.heroFixedProgress = null;
		}

        /// <summary>
        /// Uses the player's own lineup for the level's unit colors, Easy difficulty and no bounty.
        /// </summary>
        public void PlayEasy(Location location, string gameRoundId, StartGameSeeds startLocationSeeds)
        {
            Play(location, Difficulty.Easy, userProgression.unitProgression.GetUnitLineup(location.GetExperimentLevel().playerUnitColors),
                    gameRoundId, startLocationSeeds, null);
        }

		/// <summary>
		/// Does nothing for a null location or one without an experiment level. Otherwise it hides
		/// the in-game menus and tutorial before the scene load, and passes the current
		/// dungeonLocation through unchanged.
		/// </summary>
		public void Play(Location location, Difficulty difficulty, List<UnitType> playerUnits, string gameRoundId, StartGameSeeds startLocationSeeds, Bounty bounty)
		{
			if (location != null && location.GetExperimentLevel() != null)
			{
				menuSystems.IngameMenu.Hide();
				menuSystems.PostGameMenu.HideForward();
				menuSystems.GameHud.Hide();
				DismissTutorial();
				LoadLevel(location, ApplicationModel.dungeonLocation, difficulty, playerUnits, gameRoundId, startLocationSeeds.gameplaySeed, startLocationSeeds.unitLootSeed, bounty);
			}
		}

		/// <summary>
		/// Writes every hand-off value into ApplicationModel before the scene load, so the new
		/// scene's Main can read them when its round starts.
		/// </summary>
		public static void LoadLevel(Location location, Location dungeonLocation, Difficulty difficulty, List<UnitType> playerUnits, string gameRoundId, int gameplaySeed, int unitLootSeed, Bounty bounty = null)
		{
			ApplicationModel.dungeonLocation = dungeonLocation;
			ApplicationModel.location = location;
			ApplicationModel.difficulty = difficulty;
			ApplicationModel.playerUnits = playerUnits;
			ApplicationModel.gameRoundId = gameRoundId;
			ApplicationModel.gameplaySeed = gameplaySeed;
			ApplicationModel.unitLootSeed = unitLootSeed;
			ApplicationModel.bounty = bounty;
			LoadLevel(location.GetExperimentLevel());
		}

        /// <summary>
        /// Stops music and loads the level's scene by name. A missing level, background or scene
        /// name only logs an error, and no scene loads.
        /// </summary>
        public static void LoadLevel(Level level)
		{
			if (level != null && level.levelBackground != null && !string.IsNullOrEmpty(level.levelBackground.levelScene))
			{
				Globals.Get().soundManager.StopPlaying(SoundCategory.Music);
				Loader.LoadScene(level.levelBackground.levelScene);
			}
			else
			{
				SPLogger.LogError("Missing level scene for level: " + ((level != null) ? level.GetDisplayName() : string.Empty));
			}
		}

		/// <summary>
		/// The auto start can happen in the first loop iteration, so with updateRate above 1 the
		/// remaining iterations already step the new round in the same tick. Within a step, replay
		/// and bots issue commands before gameLogic advances, and the tutorial runs between
		/// FixedUpdate and PostFixedUpdate.
		/// </summary>
		void FixedUpdate()
		{
			for (int i = 0; i < updateRate; i++)
			{
                if (!started && autoStart)
                {
					int gameplaySeed = ApplicationModel.gameplaySeed;
					int unitLootSeed = ApplicationModel.unitLootSeed;
					string gameRoundId = ApplicationModel.gameRoundId;
					ApplicationModel.gameplaySeed = 0;
					ApplicationModel.unitLootSeed = 0;
					ApplicationModel.gameRoundId = null;
					if (ApplicationModel.activeReplay)
					{
						StartReplay(ApplicationModel.activeReplay);
					}
					else
					{
						StartLevel(gameplaySeed, unitLootSeed, replay: false, cutScene: false, gameRoundId: gameRoundId);
					}

                    started = true;
                }

				if (started)
				{
					replayManager.FixedUpdate();
					botManager.FixedUpdate();
					enemyBotManager.FixedUpdate();
					gameLogic.FixedUpdate();
					if (tutorialManager != null)
					{
						tutorialManager.FixedUpdate();
					}
					gameLogic.PostFixedUpdate();
                    gameViews.FixedUpdate();
				}
			}
		}

		/// <summary>
		/// Unpauses, then calls FixedUpdate until the given turn is reached on the given side. For
		/// turn 5 and Enemy, it keeps going while the turn is below 5, or is 5 on the player's
		/// side. Each call runs updateRate steps, and the loop gives up after 1000 calls even if
		/// the target is not reached.
		/// </summary>
		public void FastForwardTo(int turn, Side side)
		{
			int safetyCount = 1000;
			gameLogic.SetPaused(false, false);
			while (safetyCount-- > 0 && (gameLogic.GetTurn() < turn || (gameLogic.GetTurn() == turn && gameLogic.GetTurnSide() != side)))
			{
				FixedUpdate();
			}
		}

		public GameLogic.GameLogic GetGame()
		{
			return gameLogic;
		}

		public void Destroy()
		{
            gameViews.Destroy();
			soundController.Destroy();
			gameLogic.Destroy();
			DestroyTutorial();
		}

		/// <summary>
		/// Does not clear the field; callers either reassign it or leave the scene.
		/// </summary>
		private void DestroyTutorial()
		{
			if (tutorialManager != null)
			{
				tutorialManager.Destroy();
			}
		}

		public void SetPlayerBaselineTakesDamage(bool takeDamage)
		{
			if (gameLogic != null)
				gameLogic.playerBoard.SetBaselineTakesDamage(takeDamage);
		}

		/// <summary>
		/// Marks the repeat-basic-skills flag when leaving that location, then clears replay state,
		/// stops music, hides the game menus and loads the world scene.
		/// </summary>
		public void Quit()
		{
			if (GetLocation() == universe.standardLocations.repeatBasicSkillsLocation)
				userProgression.ftueProgression.SetFtueProgressFlag(FtueProgressionData.Flags.RepeatBasicSkillsPlayed);
			ClearReplay();
			soundManager.StopPlaying(SoundCategory.Music);
            menuSystems.ReplayMenu.Hide();
            menuSystems.GameHud.Hide();
            menuSystems.IngameMenu.Hide();
            if (postGamePresenter != null)
                postGamePresenter.Hide();
            DestroyTutorial();
            Loader.LoadWorld();
		}

		public LevelEditorState GetEditorState()
		{
			return levelEditorState;
		}

		/// <summary>
		/// With dismissForcedMoves false, the manager is dismissed but told afterwards to keep its
		/// forced moves.
		/// </summary>
		public void DismissTutorial(bool dismissForcedMoves = true)
		{
			if (tutorialManager != null)
			{
				tutorialManager.Dismiss();
				if (!dismissForcedMoves)
					tutorialManager.KeepForcedMovesWhenDismissed();
			}
		}

		public void CheatWin()
		{
			gameViews.StartVictory(null, 0.1f, Vector2.zero);
			DismissTutorial(dismissForcedMoves: true);
		}

		public GameViews GetGameViews()
		{
			return gameViews;
		}

		public void ShakeCamera(float duration, float shakeStrength)
		{
			if (gameViews != null)
			{
				gameViews.cameraShaker.Shake(duration, shakeStrength);
			}
		}

        /// <summary>
        /// Every change is logged as a warning.
        /// </summary>
        public void SetUpdateRate(int rate)
        {
            updateRate = rate;
			SPLogger.LogWarning("update rate: " + rate);
        }

	}
}
