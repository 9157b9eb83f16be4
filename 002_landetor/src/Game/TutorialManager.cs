/*
 * Runs the tutorials shown during a level: an optional scripted tutorial for the level, dynamic
 * popups raised by game events (player damage, enemy low HP, spam input, repeated invalid moves,
 * unit behaviour), and a timed move hint. TutorialManager subscribes to the game's events and the
 * static TutorialEvents in its constructor and must have Destroy called to unsubscribe. The host
 * drives it by calling Update every frame and FixedUpdate every physics step; FixedUpdate sends
 * the combined pause state to GameLogic whenever it changes. As an IGameActionValidator it lets
 * the scripted tutorial veto player actions. TutorialModalState wraps one tutorial part: its
 * popup, optional content prefab and its own move hint, and reports completion or skipping to
 * tracking.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using landetor.Assets.Source.Game;
using landetor.Assets.Source.Ui;
using landetor.Client.Services;
using landetor.Common;
using landetor.Game.Events;
using landetor.Game.Tutorial;
using landetor.GameLogic;
using landetor.GameLogic.Board;
using static landetor.GameLogic.Core.KeyValuePairs;
using landetor.Menu;
using landetor.Scripts;
using landetor.Sound;
using landetor.UserProgress;
using landetor.UserProgress.Data;
using TeltaRex.Core.Logging;

namespace landetor.Game
{
	public class TutorialManager : IGameActionValidator
	{
		/// <summary>
		/// Scripted tutorial for the current level; stays null when the level has none or the user
		/// already completed it, and every null check below then skips scripted behaviour.
		/// </summary>
		private TutorialState tutorialState;
		private readonly GameLogic.GameLogic gameLogic;
		private readonly TweakValues tweakValues;
		private readonly GameViewSetup gameViewSetup;
		/// <summary>
		/// Pairs of tutorial name and tutorial asset, searched by key in OnBehaviorTutorial.
		/// </summary>
		private readonly List<ObjectPair> behaviorTutorials;
		private DynamicMoveTutorial dynamicMoveTutorial;
		private MoveHint timedMoveHint;
		/// <summary>
		/// Seconds the player has been able to act without a hint being reset; cleared on any move,
		/// turn start and input enable.
		/// </summary>
		private float moveHintTimer;
		/// <summary>
		/// Fixed at construction from unlock progress; when false the timed hint never runs.
		/// </summary>
		private bool useMoveHints;
		private TutorialState dynamicPlayerTakeDamageTutorial;
		/// <summary>
		/// Every behaviour popup shown is appended here and kept until Destroy, so each is still
		/// updated and still counts toward blocking and modal checks.
		/// </summary>
		private readonly List<TutorialState> unitTutorials = new List<TutorialState>();
		private TutorialState dynamicEnemyLowHpTutorial;
		private TutorialState dynamicMoveCounterTutorial;
		private readonly UserProgression userProgression;
		private readonly InvalidMove invalidMove = new InvalidMove();
		/// <summary>
		/// Counted spam inputs since the last threshold hit or input enable.
		/// </summary>
		private int spamInputCount;
		/// <summary>
		/// Last combined blocking value sent to SetPaused, so SetPaused is only called when that
		/// value flips.
		/// </summary>
		private bool pausing;
		private readonly SoundManager soundManager;
		private readonly SoundSetup soundSetup;
		private readonly GameStats gameStats;
		private readonly MenuSetup menuSetup;
		private readonly FtueTrackingService ftueTrackingService;
		private readonly GameViews gameViews;
		private TutorialContainer tutorialContainer;
		private GameLogicLocalizationParameters gameLocalizationParameters;

		public TutorialManager(GameLogic.Tutorial tutorial, GameLogic.GameLogic gameLogic, TweakValues tweakValues, GameViewSetup gameViewSetup,  UserProgression userProgression, FtueTrackingService ftueTrackingService, SoundManager soundManager, SoundSetup soundSetup, GameStats gameStats, MenuSetup menuSetup, GameViews gameViews, Unlocks unlocks)
		{
			this.soundSetup = soundSetup;
			this.gameStats = gameStats;
			this.menuSetup = menuSetup;
			this.soundManager = soundManager;
			this.gameLogic = gameLogic;
			this.tweakValues = tweakValues;
			this.gameViewSetup = gameViewSetup;
			this.userProgression = userProgression;
			this.ftueTrackingService = ftueTrackingService;
			this.gameViews = gameViews;

			gameLocalizationParameters = new GameLogicLocalizationParameters(gameLogic);

			behaviorTutorials = gameViewSetup.behaviorTutorials;
			invalidMove.Init(tweakValues);

			tutorialContainer = RenderUtil.InstantiatePrefab(menuSetup.tutorialContainer);

			// The scripted tutorial is built only when a tutorial asset is given and not yet
			// completed by this user.
			if (tutorial && !TutorialState.IsTutorialCompleted(tutorial, userProgression))
			{
				tutorialState = new TutorialState(tutorialContainer, tutorial, ftueTrackingService, soundManager, soundSetup, menuSetup, tweakValues, gameLogic.level.data.id, gameLogic, gameViews);
			}

			// Handlers stay attached to the static TutorialEvents until Destroy removes them; the
			// static delegates keep this instance reachable meanwhile.
			gameLogic.gameEvents.onStartTurn += OnTurnStart;
			gameLogic.gameEvents.onMove += OnStartMove;
			TutorialEvents.onPlayerMoveDone += OnPlayerMoved;
			TutorialEvents.onPlayerInputEnabled += OnPlayerInputEnabled;
			TutorialEvents.onPlayerTurnEnd += OnPlayerTurnEnd;
			TutorialEvents.onPlayerTurnForceEnd += OnPlayerTurnForceEnd;
			TutorialEvents.onValidMove += OnValidMove;
			TutorialEvents.onInvalidMove += OnInvalidMove;
			TutorialEvents.onPlayerTakeDamage += OnPlayerTakeDamage;
			TutorialEvents.onBoardTakeDamage += OnBoardTakeDamage;
			TutorialEvents.onSpamInput += OnSpamInput;
			TutorialEvents.onBehaviorTutorial += OnBehaviorTutorial;
			TutorialEvents.onLevelStart += OnLevelStart;

			timedMoveHint = new MoveHint(menuSetup, tutorialContainer.world, gameLogic, gameViews);

			// With no stopShowingMoveHintsAfter location, hints are always on; otherwise they stop
			// once that location is completed.
			useMoveHints = unlocks.stopShowingMoveHintsAfter == null ||
			               !userProgression.userProgressionData.IsLocationCompleted(unlocks.stopShowingMoveHintsAfter.id);
		}

		/// <summary>
		/// Tears down every popup and hint this manager created, then removes each event handler
		/// added in the constructor.
		/// </summary>
		public void Destroy()
		{
			gameLocalizationParameters.Destroy();

			if (tutorialState != null)
			{
				tutorialState.Destroy();
				tutorialState = null;
			}
			if (tutorialContainer)
			{
				UnityEngine.Object.Destroy(tutorialContainer.gameObject);
				tutorialContainer = null;
			}

			if (dynamicMoveTutorial)
			{
				UnityEngine.Object.Destroy(dynamicMoveTutorial.gameObject);
			}

			if (dynamicPlayerTakeDamageTutorial != null)
			{
				dynamicPlayerTakeDamageTutorial.Destroy();
				dynamicPlayerTakeDamageTutorial = null;
			}

			timedMoveHint.Destroy();

			if (dynamicEnemyLowHpTutorial != null)
			{
				dynamicEnemyLowHpTutorial.Destroy();
				dynamicEnemyLowHpTutorial = null;
			}

			for (var i = 0; i < unitTutorials.Count; i++)
			{
				unitTutorials[i].Destroy();
			}
			unitTutorials.Clear();

			gameLogic.gameEvents.onStartTurn -= OnTurnStart;
			gameLogic.gameEvents.onMove -= OnStartMove;
			TutorialEvents.onPlayerMoveDone -= OnPlayerMoved;
			TutorialEvents.onPlayerInputEnabled -= OnPlayerInputEnabled;
			TutorialEvents.onPlayerTurnEnd -= OnPlayerTurnEnd;
			TutorialEvents.onValidMove -= OnValidMove;
			TutorialEvents.onInvalidMove -= OnInvalidMove;
			TutorialEvents.onPlayerTakeDamage -= OnPlayerTakeDamage;
			TutorialEvents.onBoardTakeDamage -= OnBoardTakeDamage;
			TutorialEvents.onSpamInput -= OnSpamInput;
			TutorialEvents.onBehaviorTutorial -= OnBehaviorTutorial;
			TutorialEvents.onLevelStart -= OnLevelStart;
			TutorialEvents.onPlayerTurnForceEnd -= OnPlayerTurnForceEnd;
		}

		/// <summary>
		/// Event-driven start honours disableTutorials, unlike the public LevelStart below.
		/// </summary>
		private void OnLevelStart()
		{
			if (tutorialState != null && !tweakValues.disableTutorials)
			{
				tutorialState.OnLevelStart();
			}
		}

		/// <summary>
		/// Ignored while the game is not running or a modal is up. With
		/// spamInputCountBeforeTutorial at 3, the third counted spam input checks the progression
		/// gate, and the counter returns to 0 whether or not the popup was shown.
		/// </summary>
		private void OnSpamInput()
		{
			if (!gameLogic.IsGameRunning() || IsShowingModal())
			{
				return;
			}

			spamInputCount++;
			gameStats.numSpamInputs++;

			if (spamInputCount >= tweakValues.spamInputCountBeforeTutorial)
			{
				if (userProgression.ftueProgression.CanShowDynamicMoveCounterTutorial())
				{
					ShowMoveCounterTutorial();
				}
				spamInputCount = 0;
			}
		}

		/// <summary>
		/// Uses the first pair whose key matches. When showOnce is set and the location was
		/// completed once on Easy, nothing is shown; otherwise a new popup with id "unit_behavior_"
		/// plus the name is shown and kept.
		/// </summary>
		private void OnBehaviorTutorial(string tutorialName, bool showOnce)
		{
			foreach (var tutorialPair in behaviorTutorials)
			{
				if (tutorialPair.key == tutorialName)
				{
					var locationCompleted =
						userProgression.locationProgression.HasCompletedOnce(gameLogic.gameRoundValues.location,
							Difficulty.Easy);

					if (locationCompleted && showOnce)
					{
						break;
					}

					var tutorial = CreateTutorialPopup(tutorialPair.value as GameLogic.Tutorial, "unit_behavior_" + tutorialName);
					tutorial.Show();
					unitTutorials.Add(tutorial);
					break;
				}
			}
		}

		public bool IsTutorialActiveOnCurrentLevel()
		{
			return tutorialState != null;
		}

		public void LevelStart()
		{
			// Clearing the flag makes the next FixedUpdate call SetPaused again if anything is
			// blocking at that point.
			pausing = false;

			if (tutorialState != null)
			{
				tutorialState.LevelStart();
			}
		}

		/// <summary>
		/// A move by either side hides the timed hint and restarts its timer; only player moves
		/// reach the scripted tutorial.
		/// </summary>
		public void OnStartMove(Side side, int move)
		{
			if (timedMoveHint.IsShowing())
			{
				timedMoveHint.Hide();
			}
			moveHintTimer = 0;

			if (tutorialState != null && side == Side.Player)
			{
				tutorialState.OnPlayerStartMove();
			}
		}

        /// <summary>
        /// Null-tolerant so optional tutorials can be updated without separate checks.
        /// </summary>
        private void UpdateTutorialState(TutorialState tutorialState)
        {
            if (tutorialState != null)
            {
                tutorialState.Update();
            }
        }

		public void Update()
		{
			// The hint timer only advances while the player may act. With moveHintDelay 5 and
			// moveHintTime 3, a hint appears after 5 s if no modal is up and no unit is selected.
			// It is hidden at 8 s, or as soon as a unit other than the hint's origin is selected.
			// The timer then restarts, so the hint can return 5 s later.
			if (gameLogic.AcceptsUserInput(Side.Player) && useMoveHints)
			{
				//timed
				moveHintTimer += UnityEngine.Time.deltaTime;

				if (moveHintTimer > tweakValues.moveHintDelay)
				{
					if (!IsShowingModal() && 
						!timedMoveHint.IsShowing() &&
						gameLogic.playerBoard.selection.selectedUnit == null)
					{
						// A Move-type forced move built on the fly, with no turn or move index set
						// here.
						var forcedMove = new ForcedMove();
						forcedMove.type = ForcedMove.Type.Move;
						forcedMove.dynamic = true;
						timedMoveHint.Show(forcedMove, true);
					}
					else if (timedMoveHint.IsShowing())
					{
						var selectedUnit = gameLogic.playerBoard.selection.selectedUnit != null;
						var selectedCorrectUnit = selectedUnit && timedMoveHint.GetForcedMove().fromPosition == gameLogic.playerBoard.selection.selectedUnit.GetPosition();
						var forceHide = moveHintTimer > tweakValues.moveHintDelay + tweakValues.moveHintTime;
						if (!selectedCorrectUnit && (selectedUnit || forceHide))
						{
							moveHintTimer = 0;
							timedMoveHint.Hide();
						}
					}
				}
				else
				{
					// Before the delay elapses, a modal appearing hides any hint still showing.
					if (IsShowingModal() && timedMoveHint.IsShowing())
					{
						timedMoveHint.Hide();
					}
				}
			}
			
			// Scripted, dynamic and behaviour tutorials are updated every frame, whether or not
			// the player can act.
			UpdateTutorialState(tutorialState);
			UpdateTutorialState(dynamicPlayerTakeDamageTutorial);
			UpdateTutorialState(dynamicEnemyLowHpTutorial);
			UpdateTutorialState(dynamicMoveCounterTutorial);
		    for (var i = 0; i < unitTutorials.Count; i++)
		    {
		        UpdateTutorialState(unitTutorials[i]);
		    }
		}

		private void FixedUpdateTutorialState(TutorialState tutorialState)
		{
			if (tutorialState != null)
			{
				tutorialState.FixedUpdate();
			}
		}

		public void FixedUpdate()
		{
			// Invalid-move counting toward the threshold is held back while a dynamic move
			// tutorial exists or a scripted modal is showing. When the threshold fires, the stat
			// is recorded and a new dynamic move tutorial is shown.
			if (invalidMove.FixedUpdate(dynamicMoveTutorial != null || (tutorialState != null && tutorialState.IsShowingModal())))
			{
				gameStats.numMoveWrongTutorials += 1;
				ShowDynamicMoveTutorial();
			}

			FixedUpdateTutorialState(tutorialState);
			FixedUpdateTutorialState(dynamicPlayerTakeDamageTutorial);
			FixedUpdateTutorialState(dynamicEnemyLowHpTutorial);
			FixedUpdateTutorialState(dynamicMoveCounterTutorial);
		    for (var i = 0; i < unitTutorials.Count; i++)
		    {
		        FixedUpdateTutorialState(unitTutorials[i]);
		    }

			// The two flags reach SetPaused separately, but a call is only made when their OR
			// changes.
			var blocking = IsBlockingInput() || IsCompletelyPausingGame();

			if (pausing != blocking)
			{
				gameLogic.SetPaused(IsBlockingInput(), IsCompletelyPausingGame());
				pausing = blocking;
			}
		}

		/// <summary>
		/// Only the move counter popup stops the game entirely, beyond blocking input.
		/// </summary>
		private bool IsCompletelyPausingGame()
		{
			return dynamicMoveCounterTutorial != null && dynamicMoveCounterTutorial.IsActive();
		}

		private void ShowDynamicMoveTutorial()
		{
			// A fresh instance is created each time; OnValidMove hides it and drops the reference.
			// The last invalid move's attack flag selects what it shows.
			dynamicMoveTutorial = RenderUtil.InstantiatePrefab<DynamicMoveTutorial>(gameViewSetup.dynamicMoveTutorial);
			dynamicMoveTutorial.Show(gameLogic.playerBoard, gameViews, gameLogic.CanPressReinforce(), invalidMove.attacking);
		}

		/// <summary>
		/// True while any of the three dynamic popups is active.
		/// </summary>
		private bool IsShowingBlockingDynamicTutorial()
		{
			return dynamicPlayerTakeDamageTutorial != null && dynamicPlayerTakeDamageTutorial.IsActive() ||
			       dynamicEnemyLowHpTutorial != null && dynamicEnemyLowHpTutorial.IsActive() ||
			       dynamicMoveCounterTutorial != null && dynamicMoveCounterTutorial.IsActive();
		}

		/// <summary>
		/// Input is blocked when the scripted tutorial pauses, a dynamic popup is active, or any
		/// behaviour popup pauses the game.
		/// </summary>
		private bool IsBlockingInput()
		{
		    var isBehaviorTutorialActive = false;
		    for (var i = 0; i < unitTutorials.Count; i++)
		    {
		        if (unitTutorials[i].IsPausingGame())
		        {
		            isBehaviorTutorialActive = true;
		            break;
		        }
		    }
		    
			return (tutorialState != null && tutorialState.IsPausingGame()) || 
					IsShowingBlockingDynamicTutorial() ||
			        isBehaviorTutorialActive;
		}

		/// <summary>
		/// Wider than IsBlockingInput: also true while a dynamic move tutorial object exists. It
		/// suppresses spam counting and timed hints.
		/// </summary>
		public bool IsShowingModal()
		{
		    var isBehaviorTutorialActive = false;
		    for (var i = 0; i < unitTutorials.Count; i++)
		    {
		        if (unitTutorials[i].IsShowingModal())
		        {
		            isBehaviorTutorialActive = true;
		            break;
		        }
		    }
		    
			return (tutorialState != null && tutorialState.IsShowingModal()) ||
					dynamicMoveTutorial ||
					IsShowingBlockingDynamicTutorial() ||
			       isBehaviorTutorialActive;
		}

		public void OnPlayerMoved()
		{
			if (tutorialState != null && !tweakValues.disableTutorials)
			{
				// GameLogic turns are passed on one-based, so turn index 0 reaches the tutorial as
				// turn 1.
				tutorialState.OnPlayerMoved(gameLogic.GetTurn() + 1, gameLogic.GetMovesUsedThisTurn());
			}
		}

		public void OnTurnStart(Side turnSide, int turn, int movesThisTurn)
		{
			moveHintTimer = 0;

			if (tutorialState != null && !tweakValues.disableTutorials)
			{
				// The event's turn is zero-based and is shifted the same way.
				tutorialState.OnTurnStart(turnSide, turn + 1);
			}
		}

		public void OnPlayerInputEnabled()
		{
			moveHintTimer = 0;
			// Enabling input restarts both the hint timer and the spam count.
			spamInputCount = 0;

			if (tutorialState != null && !tweakValues.disableTutorials)
			{
				tutorialState.OnPlayerInputEnabled(gameLogic.GetTurn() + 1, gameLogic.GetMovesUsedThisTurn());
			}
		}

		public void OnPlayerTurnEnd()
		{
			if (tutorialState != null && !tweakValues.disableTutorials)
			{
				tutorialState.OnPlayerTurnEnd(gameLogic.GetTurn() + 1);
				var flag = tutorialState.GetCompleteFlag();
				// The completion flag is saved only at the end of the tutorial's completion turn.
				// For example, with completedOnTurn 3 it is saved when GetTurn() is 2.
				if (flag != FtueProgressionData.Flags.None && gameLogic.GetTurn() + 1 == tutorialState.GetCompletedOnTurn())
				{
					userProgression.ftueProgression.SetFtueProgressFlag(flag);
				}
			}
		}

		public void OnPlayerTurnForceEnd()
		{
			if (tutorialState != null && !tweakValues.disableTutorials)
			{
				tutorialState.OnPlayerTurnForceEnd();
			}
		}

		/// <summary>
		/// Dismisses only the scripted tutorial and the take-damage popup.
		/// </summary>
		public void Dismiss()
		{
			if (tutorialState != null)
			{
				tutorialState.Dismiss();
			}

			if (dynamicPlayerTakeDamageTutorial != null)
			{
				dynamicPlayerTakeDamageTutorial.Dismiss();
			}
		}

		public void KeepForcedMovesWhenDismissed()
		{
			if (tutorialState != null)
			{
				tutorialState.KeepForcedMovesWhenDismissed();
			}

			if (dynamicPlayerTakeDamageTutorial != null)
			{
				dynamicPlayerTakeDamageTutorial.KeepForcedMovesWhenDismissed();
			}
		}

		/// <summary>
		/// Enemy actions always pass, as does everything when there is no scripted tutorial or
		/// tutorials are disabled; otherwise the scripted tutorial decides.
		/// </summary>
		public bool IsValidAction(int turn, int moves, GameAction action)
		{
			return action.side == Side.Enemy ||
				   tutorialState == null ||
				   tweakValues.disableTutorials ||
					tutorialState.IsValidAction(turn, moves, action);
		}

		public void OnInvalidMove(bool selectableType, bool attacking)
		{
			// Only the attack flag is used by the invalid-move counter.
			invalidMove.OnInvalidMove(attacking);
		}

		public void OnValidMove()
		{
			// A valid move removes the dynamic move tutorial and zeroes the invalid-move count.
			if (dynamicMoveTutorial)
			{
				dynamicMoveTutorial.Hide();
				dynamicMoveTutorial = null;
			}
			invalidMove.OnValidMove();
		}

		/// <summary>
		/// Logs and returns null when the asset is null; the dialog id is passed on for tracking.
		/// </summary>
		private TutorialState CreateTutorialPopup(GameLogic.Tutorial tutorial, string tutorialDialogId)
		{
			if (tutorial == null)
			{
				SPLogger.LogError("No tutorial found");
				return null;
			}

			return new TutorialState(tutorialContainer, tutorial, ftueTrackingService, soundManager, soundSetup, menuSetup, tweakValues, tutorialDialogId, gameLogic, gameViews);
		}

		private void ShowDynamicPlayerTakeDamageTutorial()
		{
			// Built once and reused on later calls.
			if (dynamicPlayerTakeDamageTutorial == null)
			{
				dynamicPlayerTakeDamageTutorial = CreateTutorialPopup(gameViewSetup.dynamicPlayerTakeDamageTutorial, "dynamic_player_take_damage");
			}

			dynamicPlayerTakeDamageTutorial.Show();
		}

		private void OnPlayerTakeDamage()
		{
			// The persisted flag is set and saved before showing, so this popup appears at most
			// once per saved profile.
			if (!userProgression.userProgressionData.ftueProgressionData.playerDamageTutorialShown && !tweakValues.disableTutorials)
			{
				userProgression.userProgressionData.ftueProgressionData.playerDamageTutorialShown = true;
				userProgression.userProgressionData.Save();
				ShowDynamicPlayerTakeDamageTutorial();
			}
		}

		private void OnBoardTakeDamage(GameLogic.Board.Board board)
		{
			// Only enemy HP below 5 matters. At HP 1 to 4 the low-HP tutorial may be triggered
			// once through the persisted flag; at 0 or below any low-HP popup is destroyed.
			if (board.side == Side.Enemy &&
				board.GetHp() < 5)
			{
				if (board.GetHp() > 0)
				{
					if (userProgression.ftueProgression.CanShowEnemyLowHpTutorial())
					{
						userProgression.userProgressionData.ftueProgressionData.enemyLowHpTutorialShown = true;
						userProgression.userProgressionData.Save();
						ShowEnemyLowHpTutorial();
					}
				}
				else
				{
					if (dynamicEnemyLowHpTutorial != null)
					{
						dynamicEnemyLowHpTutorial.Destroy();
						dynamicEnemyLowHpTutorial = null;
					}
				}
			}
		}

		private void ShowEnemyLowHpTutorial()
		{
			if (dynamicEnemyLowHpTutorial == null)
			{
			}
		}

		private void ShowMoveCounterTutorial()
		{
			// Built once and positioned over the HUD move counter, converting its UI world
			// position to screen space.
			if (dynamicMoveCounterTutorial == null)
			{
				var menuSystems = Globals.Get().menuSystems;
				dynamicMoveCounterTutorial = CreateTutorialPopup(gameViewSetup.dynamicMoveCounterTutorial, "dynamic_move_counter");
				dynamicMoveCounterTutorial.SetHighlightPosition(menuSystems.menuCanvas.UiWorldToScreenPos(menuSystems.GameHud.GetMovesCounterPosition()));
			}

			dynamicMoveCounterTutorial.Show();
		}

		public bool MustReinforce()
		{
			// Only checked when the scripted tutorial has nothing queued. On turn index 1 with 2
			// moves used, this looks for a Reinforce forced move at turn 2, move 3.
			if (tutorialState != null && tutorialState.GetNumQueuedTutorials() == 0)
			{
				var forcedMoves = tutorialState.GetForcedMoves();
				for (var i = 0; i < forcedMoves.Count; i++)
				{
					var forcedMove = forcedMoves[i];
					if (forcedMove.turn == gameLogic.GetTurn() + 1 &&
						forcedMove.move == gameLogic.GetMovesUsedThisTurn() + 1 &&
						forcedMove.type == ForcedMove.Type.Reinforce)
					{
						return true;
					}
				}
			}

			// A visible dynamic move tutorial also requires reinforcing.
			if (dynamicMoveTutorial && dynamicMoveTutorial.gameObject.activeSelf)
			{
				return true;
			}

			return false;
		}

		/// <summary>
		/// Tracks repeated invalid moves on fixed time. At most one invalid move is counted per
		/// second, and none in the first second, because the clock starts at 0.
		/// </summary>
		private class InvalidMove
		{
			public bool attacking = false;
			public int numInvalidMoves = 0;
			public float tutorialDelayTimer = 0;
			public float timeSinceCountedInvalidMove = 0;
			private TweakValues tweakValues;

			public void Init(TweakValues tweakValues)
			{
				this.tweakValues = tweakValues;
			}

			public void OnInvalidMove(bool attacking)
			{
				this.attacking = attacking;
				// Inputs within a second of the last counted one only update the attack flag.
				if (timeSinceCountedInvalidMove > 1)
				{
					numInvalidMoves++;
					timeSinceCountedInvalidMove = 0;
				}
			}

			public void OnValidMove()
			{
				// Clears the count but not the delay timer.
				numInvalidMoves = 0;
			}

			public void Reset()
			{
				numInvalidMoves = 0;
				tutorialDelayTimer = 0;
			}

			public bool FixedUpdate(bool showingTutorial)
			{
				timeSinceCountedInvalidMove += UnityEngine.Time.fixedDeltaTime;

				// With movesBeforeDynamicMoveTutorial at 3, once 3 counted moves are reached and
				// no tutorial is showing, 0.3 s of accumulated fixed time returns true once and
				// resets both counters.
				if (numInvalidMoves >= tweakValues.movesBeforeDynamicMoveTutorial && !showingTutorial)
				{
					tutorialDelayTimer += UnityEngine.Time.fixedDeltaTime;
					if (tutorialDelayTimer > 0.3f)
					{
						Reset();
						return true;
					}
				}

				return false;
			}
		}
	}

	/// <summary>
	/// Holds one tutorial part. It starts inactive with the popup hidden and the close button
	/// disabled; the button enables after tutorialButtonDisabledTime of active time.
	/// </summary>
	public class TutorialModalState
	{
		private readonly SoundManager soundManager;
		private readonly SoundSetup soundSetup;
		private readonly FtueTrackingService ftueTrackingService;
		private string tutorialDialogId;
		private VoidFunction onClose;
		/// <summary>
		/// True from construction and after ShowDelayed; Hide sets it false.
		/// </summary>
		private bool open = true;
		private float buttonDelay;
		private readonly TutorialPopup tutorialPopup;
		public readonly GameLogic.Tutorial.TutorialPart tutorialPart;
		private readonly UnityEngine.GameObject gameObject;
		private bool active;
		private readonly GameLogic.Tutorial tutorial;
		private readonly MoveHint moveHint;
		private bool showingForcedMove = false;
		private readonly GameLogic.GameLogic gameLogic;

		public TutorialModalState(GameLogic.Tutorial tutorial, UnityEngine.Transform canvasTransform, UnityEngine.Transform contentTransform, UnityEngine.Transform worldTransform, GameLogic.Tutorial.TutorialPart tutorialPart, SoundManager soundManager, SoundSetup soundSetup, FtueTrackingService ftueTrackingService, MenuSetup menuSetup, TweakValues tweakValues, GameLogic.GameLogic gameLogic, GameViews gameViews)
		{
			this.tutorialPart = tutorialPart;
			this.soundManager = soundManager;
			this.soundSetup = soundSetup;
			this.ftueTrackingService = ftueTrackingService;
			this.tutorial = tutorial;
			this.gameLogic = gameLogic;

			if (tutorialPart.prefab)
			{
				gameObject = RenderUtil.InstantiatePrefab(tutorialPart.prefab, contentTransform);
			}
			
			tutorialPopup = RenderUtil.InstantiatePrefab(menuSetup.tutorialPopup, canvasTransform);
			tutorialPopup.Init(tutorialPart.dialog, MetaTutorial.StingerPosition.None, null);
			UpdatePopupName();
			tutorialPopup.EnableCloseButton(false);
			tutorialPopup.Hide();
			buttonDelay = tweakValues.tutorialButtonDisabledTime;

			moveHint = new MoveHint(menuSetup, worldTransform, gameLogic, gameViews);
			moveHint.Hide(false);
			
			SetActive(false);
		}

		/// <summary>
		/// Labels the popup object from its trigger. A StartOfTurn part on turn 2 becomes "[2]
		/// StartOfTurn". An AfterMoves part with turn 2, moves 1 and priority 0 becomes "[2:1]
		/// AfterMoves", plus " - " and the name if one is set. Never gets no bracket.
		/// </summary>
		private void UpdatePopupName()
		{
			tutorialPopup.gameObject.name = string.Empty;
			if (tutorialPart.trigger == GameLogic.Tutorial.TutorialPart.Trigger.Never)
			{}
			else if (tutorialPart.trigger == GameLogic.Tutorial.TutorialPart.Trigger.StartOfTurn)
			{
				tutorialPopup.gameObject.name = "[" + tutorialPart.turn + "] ";
			}
			else if (tutorialPart.priority > 0)
			{
				tutorialPopup.gameObject.name = "[" + tutorialPart.turn + ":" + tutorialPart.moves + ":" + tutorialPart.priority+"] ";
			}
			else
			{
				tutorialPopup.gameObject.name = "[" + tutorialPart.turn + ":" + tutorialPart.moves+"] ";
			}
			
			tutorialPopup.gameObject.name += tutorialPart.trigger.ToString();
			if (!string.IsNullOrEmpty(tutorialPart.name))
			{
				tutorialPopup.gameObject.name += " - "+ tutorialPart.name;
			}
		}

		private void UpdateForcedMove()
		{
			// While the hint is up, it is told every frame whether a unit is selected.
			if (showingForcedMove)
			{
				moveHint.SetUnitSelected(gameLogic.playerBoard.selection.selectedUnit != null);
			}
			
			var forcedMove = GetForcedMove();
			if (forcedMove != null)
			{
				// The hint and the popup highlight are set only on the transition to showing,
				// using position and size only when the hint provides them.
				if (!showingForcedMove)
				{
					showingForcedMove = true;
					moveHint.Show(forcedMove, false);

					UnityEngine.Vector2 highlightPosition;
					bool hasHighlightPosition = moveHint.GetForcedHighlightPosition(out highlightPosition);
					
					UnityEngine.Vector2 highlightSize;
					bool hasHighlightSize = moveHint.GetForcedHighlightSize(out highlightSize);

					if (hasHighlightPosition)
					{
						tutorialPopup.SetHighlightPosition(highlightPosition);
					}
					
					if (hasHighlightSize)
					{
						tutorialPopup.SetHighlightSize(highlightSize);
					}
				}
			}
			else if (showingForcedMove)
			{
				showingForcedMove = false;
				moveHint.Hide(false);
			}
		}

		/// <summary>
		/// Parts that pause the game never carry a forced move. StartOfTurn takes the first forced
		/// move on its turn. AfterMoves needs move equal to moves plus one, so a part after 2 moves
		/// on turn 3 matches turn 3, move 3.
		/// </summary>
		private ForcedMove GetForcedMove()
		{
			if (tutorialPart.pausesGame)
			{
				return null;
			}

			for (var i = 0; i < tutorial.forcedMoves.Count; i++)
			{
				var forcedMove = tutorial.forcedMoves[i];
				if (forcedMove.turn == tutorialPart.turn &&
				    tutorialPart.trigger == GameLogic.Tutorial.TutorialPart.Trigger.StartOfTurn)
				{
					return forcedMove;
				}
				if (forcedMove.turn == tutorialPart.turn &&
				    forcedMove.move == tutorialPart.moves+1 && 
				    tutorialPart.trigger == GameLogic.Tutorial.TutorialPart.Trigger.AfterMoves)
				{
					return forcedMove;
				}
			}
			return null;
		}

		public bool IsActive()
		{
			return active;
		}

		public void Destroy()
		{
			UnityEngine.Object.Destroy(gameObject);
			moveHint.Destroy();
			if (tutorialPopup)
			{
				UnityEngine.Object.Destroy(tutorialPopup.gameObject);
			}
		}

		public void Update()
		{
			// Inactive parts skip both the button countdown and hint tracking.
			if (!IsActive())
			{
				return;
			}

			if (buttonDelay > 0)
			{
				buttonDelay -= UnityEngine.Time.deltaTime;
				if (buttonDelay <= 0)
				{
					tutorialPopup.EnableCloseButton(true);
				}
			}

			UpdateForcedMove();
		}

		public bool IsOpen()
		{
			return open;
		}

		/// <summary>
		/// Passed to the popup as its close callback: runs onClose, records completion, then hides.
		/// </summary>
		public void Close()
		{
			if (onClose != null)
			{
				onClose();
			}
			if (ftueTrackingService != null)
			{
				ftueTrackingService.TrackTutorialComplete(tutorialDialogId);
			}
			Hide();
		}

		public void Hide()
		{
			// For a Move-type forced move the hint is hidden with true first; it is then always
			// hidden with false.
			var forcedMove = GetForcedMove();
			if (forcedMove != null && forcedMove.type == ForcedMove.Type.Move)
			{
				moveHint.Hide(true);
			}
			SetActive(false);
			tutorialPopup.Hide();
			moveHint.Hide(false);

			open = false;
		}

		private void SetActive(bool active)
		{
			this.active = active;
			if (gameObject)
			{
				gameObject.SetActive(active);
			}
		}

		/// <summary>
		/// Does nothing if the object is already inactive. Otherwise it fades child backgrounds,
		/// plays the menu sound and triggers "Hide", then deactivates after 0.55 s.
		/// </summary>
		static IEnumerator HideCoroutine(UnityEngine.GameObject gameObject)
		{
			if (gameObject.activeSelf)
			{
				var fadingBackgrounds = gameObject.GetComponentsInChildren<FadingBackground>(true);
				foreach (var fadingBackground in fadingBackgrounds)
				{
					fadingBackground.OnHide();
				}
				EffectsPlayer.PlaySoundEvent(Globals.Get().soundSetup.showMenuSoundEvent);

				var animator = gameObject.GetComponent<UnityEngine.Animator>();
				if (animator)
				{
					animator.SetTrigger("Hide");
				}

				yield return new UnityEngine.WaitForSeconds(0.55f);

				gameObject.SetActive(false);
			}
		}

		public void SetTutorialId(string tutorialDialogId)
		{
			this.tutorialDialogId = tutorialDialogId;
		}

		/// <summary>
		/// Marks the part open again without activating or showing it.
		/// </summary>
		public void ShowDelayed()
		{
			open = true;
		}

		public void Show(VoidFunction onClose)
		{
			// The callback is stored for Close; the popup calls Close when dismissed by its
			// button.
			this.onClose = onClose;
			SetActive(true);
			tutorialPopup.Show(Close);

			if (soundManager && soundSetup)
			{
				soundManager.PlaySoundEvent(soundSetup.tutorialPopupSFX);
			}
		}

		/// <summary>
		/// Records a skip rather than a completion and does not run onClose.
		/// </summary>
		public void Dismiss()
		{
			if (ftueTrackingService != null)
			{
				ftueTrackingService.TrackTutorialSkipped(tutorialDialogId);
			}
			Hide();
		}

		public void SetHightlightPosition(UnityEngine.Vector2 position)
		{
			tutorialPopup.SetHighlightPosition(position);
		}
	}
}
