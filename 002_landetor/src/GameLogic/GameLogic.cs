/*
 * Runs one match between a player board and an enemy board as a state machine driven once per
 * physics frame. StartLevel seeds the random generator, builds a GameState and creates both
 * boards. From then on FixedUpdate updates skills and boards and calls UpdateState. UpdateState
 * first waits for the boards to settle (sorting, matching, direct attacks) and then moves the turn
 * through its phases: level start, turn start, grow, spawn, input, attack, end of turn and the
 * victory sequence. Player input arrives through DoAction, which is gated by the optional action
 * validator and by the settle flag. TryEndGame decides the result once, fills the end data and
 * hands it to the events.
 */
using System;
using System.Collections.Generic;
using landetor.Game;
using landetor.Game.Board;
using landetor.Game.Events;
using landetor.Game.Loot;
using landetor.Game.Skills.Logic;
using landetor.Game.Tutorial;
using landetor.GameLogic.Attacks;
using landetor.GameLogic.Board;
using landetor.GameLogic.Board.Definition;
using landetor.GameLogic.Board.Unit;
using landetor.GameLogic.Core;
using landetor.GameLogic.Data;
using landetor.GameLogic.Match;
using landetor.GameLogic.Tasks;
using landetor.GameLogic.UnitBehavior;
using landetor.Menu;
using landetor.UserProgress;
using TeltaRex.Core;
using TeltaRex.Core.Logging;
using landetor.Game.Skills.Logic.SkillBehaviors;
using landetor.Client.Services;
using DamageProperties = landetor.Game.Skills.Logic.SkillBehaviors.DamageProperties;
using landetor.UserProgress.Data;
using UnityEngine;
using landetor.Client.Data;
namespace landetor.GameLogic
{
	/// <summary>
	/// Also acts as the IGameRandomProvider, handing out the seeded generator that StartLevel
	/// creates.
	/// </summary>
	public class GameLogic : IGameRandomProvider
	{
		/// <summary>
		/// Shared with both boards, reset in SetupLevel, and handed to the end data when the game
		/// is decided.
		/// </summary>
		public GameStats gameStats = new GameStats();
		private readonly GameLogicConfig gameLogicConfig;
		
		/// <summary>
		/// Both are assigned in StartLevel, and most members read them, so nothing that touches
		/// level data works before StartLevel has run.
		/// </summary>
		public Level level;
		public GameRoundValues gameRoundValues;
		
		private UnitLootDecider unitLootDecider;
		
		public Board.Board playerBoard;
		public Board.Board enemyBoard;
		
		private WaveSpawner waveSpawner;
		
		public BoardHints enemyBoardHints;
		
		/// <summary>
		/// Moves counted against GetMovesThisTurn. PlayerMoved and Reinforce add one, AddMove takes
		/// one off, and EndTurn jumps it to the turn's limit. EndSubTurn2 and ReviveGame reset it
		/// to 0, and SetupLevel starts pvp at 1.
		/// </summary>
		private int	movesUsedThisTurn;
		
		private readonly Matcher matcher;
		
		/// <summary>
		/// Index of the next non-initial reinforcement passed to the wave spawner. Only non-initial
		/// reinforcements and ReviveGame advance it.
		/// </summary>
		private int reinforceNo;
		
		public SkillManager skillManager;
		private readonly BehaviorFactory behaviorFactory;
		
		public SkillHelper skillHelper;
		
		/// <summary>
		/// Created in StartLevel from gameplaySeed, so a round with the same seed draws the same
		/// sequence.
		/// </summary>
		private IntBasedMersenneTwister gameRandom;
		
		private VictorySequence victorySequence;
		private readonly UserProgression userProgression;
		private DateTime gameStartTime;
		private bool paused;
		public GameEvents gameEvents;
		/// <summary>
		/// While set, FixedUpdate still updates the boards but skips UpdateState, and DoAction work
		/// that checks it (select, delete, queued drop replay) is held back.
		/// </summary>
		private bool blockInput;
		/// <summary>
		/// Set when a settle pass found a unit attacking directly. UpdateState then calls
		/// DirectAttacks every frame until no unit attacks and no skill runs.
		/// </summary>
		private bool directAttacks;
		/// <summary>
		/// Latch that makes every later TryEndGame return true without deciding again. StartLevel
		/// and ReviveGame clear it.
		/// </summary>
		private bool didEndGame;
		/// <summary>
		/// Whether skills were running at the previous check, so TryEndGame runs on the frame the
		/// last skill finishes.
		/// </summary>
		private bool attacksWereRunning;
		/// <summary>
		/// While true, UpdateState only steps StepWaitForStable. DoAction also refuses every action
		/// except None and Drop, and it queues a Drop instead of running it.
		/// </summary>
		private bool waitForStable;
		private readonly GameEndData gameEndData = new GameEndData();
		/// <summary>
		/// Handed to GameEndDecider.EndGame together with both boards' hp and the turn.
		/// </summary>
		private readonly List<KillTask> kills = new List<KillTask>();
		private readonly TweakValues tweakValues;
		private readonly Universe universe;
		/// <summary>
		/// Set by a move and cleared once a settle pass ends with no direct attack, which is when
		/// TutorialEvents.PlayerMoveDone fires.
		/// </summary>
		private bool playerMoved;
		private List<EnemyKilledData> enemiesKilled = new List<EnemyKilledData>();
		/// <summary>
		/// A single Drop held while the boards settle, replayed by PostFixedUpdate. While it is
		/// set, DoAction rejects every action and AcceptsUserInput is false.
		/// </summary>
		private GameAction queuedAction;
		private GameState gameState;
		/// <summary>
		/// Seconds left of the post-match pause. TryMatch sets it to 0.6, and FixedUpdate counts it
		/// down even while paused. The input phase does not end until it reaches 0.
		/// </summary>
		private float endTurnDelay;
		private IGameActionValidator actionValidator;
		/// <summary>
		/// Carries a failed Select over to the next DoAction call, which then logs a "select
		/// failed" move.
		/// </summary>
		private bool didAFailedSelect;
		public LevelEditorState levelEditorState = new LevelEditorState();
		/// <summary>
		/// One instance reused by every IsValidAction call and overwritten by Set each time, so the
		/// validator must not keep it.
		/// </summary>
		private readonly GameAction validateAction = new GameAction();

		/// <summary>
		/// Subscribes OnUnitKilled here. Destroy removes it, and StartLevel and ReviveGame remove
		/// it before adding it again, so the handler stays attached once.
		/// </summary>
		public GameLogic(GameLogicConfig gameLogicConfig, UserProgression userProgression, TweakValues tweakValues, Universe universe)
		{
			this.gameLogicConfig = gameLogicConfig;
			this.userProgression = userProgression;
			this.tweakValues = tweakValues;
			this.universe = universe;

			skillManager = new SkillManager();
			matcher = new Matcher(universe.unlocks.matchFiveUnit, userProgression);
			gameEvents = new GameEvents();

			gameEvents.onUnitKilled += OnUnitKilled;

			behaviorFactory = new BehaviorFactory(gameEvents);
		}
		
		private void SetWaitForStable(bool waitForStable)
		{
			this.waitForStable = waitForStable;
		}
		
		/// <summary>
		/// Before StartLevel has run, this logs an error and returns null.
		/// </summary>
		public IntBasedMersenneTwister GetGameRandom()
		{
			if (gameRandom == null)
			{
				SPLogger.LogError("something requested gamerandom before it was created");
			}
			
			return gameRandom;
		}
		
		public Matcher GetMatcher()
		{
			return matcher;
		}
		
		public void SetActionValidator(IGameActionValidator actionValidator)
		{
			this.actionValidator = actionValidator;
		}

		/// <summary>
		/// Blocking deselects the player's unit and stops UpdateState while the boards keep
		/// animating. Pausing makes FixedUpdate return right after the post-match countdown. Only
		/// the blocking flag is passed on to the GameState.
		/// </summary>
		public void SetPaused(bool blocking, bool pausing)
		{
			if (blocking)
			{
				Deselect(Side.Player);
			}
			paused = pausing;
			blockInput = blocking;

			if (gameState != null)
			{
				gameState.SetPaused(blocking);
			}
		}
		
		public void SetLevelEditorState(LevelEditorState levelEditorState)
		{
			this.levelEditorState = levelEditorState;
		}
		
		/// <summary>
		/// Writes straight into the player board's selection, so the boards must already exist.
		/// </summary>
		public void SetPickupColumn(int pickupColumn)
		{
			playerBoard.selection.pickupColumn = pickupColumn;
		}
		
		public void SetPickupRow(int pickupRow)
		{
			playerBoard.selection.pickupRow = pickupRow;
		}
		
		public void TogglePause()
		{
			paused = !paused;
		}

		/// <summary>
		/// Unhooks the kill handler before the boards go, so no kill event reaches a torn-down
		/// game.
		/// </summary>
		public void Destroy()
		{
			gameEvents.onUnitKilled -= OnUnitKilled;
			
			DestroyBoards();
		}

		/// <summary>
		/// Each board is nulled after it is destroyed, so a repeated call skips it. The skill
		/// manager is destroyed on every call.
		/// </summary>
		private void DestroyBoards()
		{
			if (playerBoard != null)
			{
				playerBoard.Destroy();
				playerBoard = null;
			}

			if (enemyBoard != null)
			{
				enemyBoard.Destroy();
				enemyBoard = null;
			}
			
			skillManager.Destroy();
		}

		/// <summary>
		/// Both boards are constructed before either Init, because each Init takes the other board
		/// as its opponent. BoardsCreated fires only after both are initialised. The loot decider
		/// is rebuilt from unitLootSeed, so a replayed round drops the same loot. In pvp the first
		/// turn starts with one move used: if GetMovesThisTurn returns 3, GetNumMovesLeft gives 2.
		/// </summary>
		private void SetupLevel()
		{
			DestroyBoards();
            
			gameStartTime = TimeManager.CurrentClientTimeUtc();
			
			skillHelper = new SkillHelper(skillManager, level.data.playerCanCrit, gameEvents);
            
			playerBoard = new Board.Board(gameStats, gameLogicConfig, universe, gameRoundValues, Side.Player, gameEvents, this, skillHelper, tweakValues);
			enemyBoard = new Board.Board(gameStats, gameLogicConfig, universe, gameRoundValues, Side.Enemy, gameEvents, this, skillHelper, tweakValues);
			
			playerBoard.Init(enemyBoard, behaviorFactory, tweakValues);
			enemyBoard.Init(playerBoard, behaviorFactory, tweakValues);
			
			gameEvents.BoardsCreated(this, playerBoard, enemyBoard);
			
			enemiesKilled.Clear();
			unitLootDecider = new UnitLootDecider(gameRoundValues.unitLootSeed);
			
			gameStats.Reset();
			
			movesUsedThisTurn = gameRoundValues.level.data.pvp ? 1 : 0;

			reinforceNo = 0;
		}
		
		/// <summary>
		/// True when the enemy side takes moves of its own (ai battle or pvp) instead of passing
		/// its input phase at once.
		/// </summary>
		private bool EnemyHasMoves()
		{
			return gameRoundValues.level.data.aiBattle || gameRoundValues.level.data.pvp;
		}

		/// <summary>
		/// The editor spawns both boards at once instead of using the frame-timed start in
		/// UpdateState, and it switches the GameState to editor mode.
		/// </summary>
		private void StartEditor()
		{
			SetupLevel();
			
			Spawn(enemyBoard);
			Spawn(playerBoard);
			
			enemyBoardHints = new BoardHints(enemyBoard, waveSpawner);
			gameState.SetEditor();
		}

		/// <summary>
		/// LevelStart fires before the boards exist. Spawning happens later, in the StartLevel
		/// state, frame by frame.
		/// </summary>
		private void StartGame()
		{
			gameEvents.LevelStart();
			
			SetupLevel();
			
			enemyBoardHints = new BoardHints(enemyBoard, waveSpawner);
		}
		
		/// <summary>
		/// Matches on the board whose turn it is. The mana bonus goes to the turn side's board,
		/// with the hero mana maximum as the second argument. A match sets a 0.6 second pause,
		/// which keeps the input phase from ending while matched units animate.
		/// </summary>
		private bool TryMatch()
		{
			Board.Board board = GetBoard(gameState.turnSide);
			
			MatchResult result = matcher.TryMatch(board, gameStats);
			
			GetBoard(GetTurnSide()).AddMana(result.manaBonus, GetMaxMana());
			
			if (result.didMatch)
			{
				endTurnDelay = 0.6f;
			}
			
			return result.didMatch;
		}

		/// <summary>
		/// In the editor, spawners are not activated and the next enemy wave is not generated. The
		/// WaveSpawned event fires if either a wave or a spawner produced something. After an enemy
		/// spawn outside the editor, the enemy wave for turn + 1 is generated right away.
		/// </summary>
		public bool Spawn(Board.Board board)
		{
			bool activatedSpawner = false;
			if (!levelEditorState.enabled)
			{
				activatedSpawner = board.ActivateSpawners(gameState.turn);
			}
			
			bool spawnedWave = waveSpawner.SpawnWave(board, gameState.turn);
			spawnedWave = spawnedWave || activatedSpawner;
			if (spawnedWave)
			{
				gameEvents.WaveSpawned(board.side, gameState.turn);
			}

			if (board.side == Side.Enemy && !levelEditorState.enabled)
			{
				waveSpawner.GenerateNextEnemyWave(enemyBoard, gameState.turn + 1);
			}
			
			return spawnedWave;
		}
		
		/// <summary>
		/// Only runs when CanReinforce allows it (pool left, moves left, validator). finalAttack
		/// skips that check. Initial reinforcements leave reinforceNo unchanged. The settle flag is
		/// always set so the new units land before anything else happens.
		/// </summary>
		private void SpawnReinforcement(bool initial, Side side, bool finalAttack = false)
		{
			if (CanReinforce() || finalAttack)
			{
				Deselect(side);

				waveSpawner.SpawnReinforcements(GetBoard(side), GetNumberOfReinforcements(side), initial, reinforceNo, initial);
				if (side == Side.Player)
				{
					gameEvents.PlayerReinforce(finalAttack, initial);
				}
				if (!initial)
				{
					reinforceNo++;
				}

				SetWaitForStable(true);
			}
		}

		/// <summary>
		/// The public overload. Unless the attack is instant, it lets one attack step through every
		/// attackDelay frames, or attackDelayForIntroSequence frames in a cutscene. With
		/// attackDelay 4, only frames 1, 5, 9 and so on attack. On the skipped frames it returns
		/// true, which the Attack state reads as still attacking.
		/// </summary>
		public bool Attack(Side attackingSide, bool instant)
		{
			// The enemy attacks a whole column at once only when the config asks for it.
			bool simultaneousColumn = attackingSide == Side.Enemy && gameLogicConfig.enemyTogetherAttackInColumn;
			if (instant || tweakValues.attackDelay <= 1 || (gameState.frame % (gameRoundValues.cutScene ? tweakValues.attackDelayForIntroSequence : tweakValues.attackDelay)) == 1)
				return Attack(attackingSide, instant, simultaneousColumn);

			return true;
		}

		/// <summary>
		/// Scans columns left to right and rows bottom index up, and stops after the first column
		/// in which some unit attacked. Without simultaneousColumn it stops at the first unit that
		/// attacks. With it, every unit in that column gets a TryAttack. The onlyDirect argument
		/// receives the public overload's instant flag.
		/// </summary>
		private bool Attack(Side attackingSide, bool onlyDirect, bool simultaneousColumn)
		{
			bool foundAttacker = false;
			for (int x = 0; x < GetBoard(attackingSide).unitGrid.size.x && !foundAttacker; ++x)
			{
				for (int y = 0; y < GetBoard(attackingSide).unitGrid.size.y; ++y)
				{
					if (foundAttacker && !simultaneousColumn)
						break;

					Unit unit = GetBoard(attackingSide).GetUnit(x, y);
					if (unit && unit.TryAttack(onlyDirect))
					{
						foundAttacker = true;
					}
				}
			}
			return foundAttacker;
		}
		
		/// <summary>
		/// Shared bookkeeping after a successful delete or drop: it counts the move, announces the
		/// moves left and makes the boards settle before the next action.
		/// </summary>
		private void PlayerMoved()
		{
			SetWaitForStable(true);
			movesUsedThisTurn++;
			gameEvents.StartMove(Side.Player, GetNumMovesLeft());
			playerMoved = true;
			gameStats.numMoves++;
		}

		private void EndTurn(Board.Board board)
		{
			board.StepEndTurn();
		}

		/// <summary>
		/// Order matters here. The post-match countdown runs even while paused. Skills update
		/// before the boards, both boards update and refresh their stability, and then the
		/// selection learns whether input is allowed. Only then, unless input is blocked, does the
		/// state machine advance.
		/// </summary>
		public void FixedUpdate()
		{
			endTurnDelay = Math.Max(0.0f, endTurnDelay - Time.fixedDeltaTime);
			if (paused)
			{
				return;
			}
			
			skillManager.FixedUpdate();
			
			playerBoard.FixedUpdate();
			playerBoard.UpdateStable();
			enemyBoard.FixedUpdate();
			enemyBoard.UpdateStable();
			playerBoard.selection.UpdateMovable(playerBoard, gameState.state==GameState.State.WaitForInput);
			
			if (blockInput)
			{
				return;
			}

			UpdateState();
			
			gameState.FixedUpdate();
		}

		/// <summary>
		/// The queued Drop is cleared before DoAction runs, because DoAction rejects any action
		/// while one is queued.
		/// </summary>
		public void PostFixedUpdate()
		{
			if (!blockInput && !waitForStable && queuedAction != null)
			{
				GameAction action = queuedAction;
				queuedAction = null;
				DoAction(action);
			}
		}

		/// <summary>
		/// Returns true while something is still settling. Once both boards are stable it does the
		/// first of these that applies: sort, match (not during the victory sequence), start direct
		/// attacks, or finish by updating linked attacks. After that it rechecks the turn board and
		/// tries to end the game on the frame skills stop running.
		/// </summary>
		private bool StepWaitForStable()
		{
			bool shouldStillWait = true;
			Board.Board board = GetBoard(gameState.turnSide);
			Side oppositeTurnSide = gameState.turnSide == Side.Player ? Side.Enemy : Side.Player;
			Board.Board oppositeBoard = GetBoard(oppositeTurnSide);
			if (board.IsStable() && oppositeBoard.IsStable())
			{
				// Because of ||, the opposite board is only sorted on a frame when the turn board
				// had nothing to sort.
				if (board.Sort() || oppositeBoard.Sort())
				{
					// Resort units in case they still need to animate.
				}
				// No matching while the victory or defeat sequence is running.
				else
				if (gameState.state != GameState.State.VictorySequence && TryMatch())
				{
					// Matched, don't start attack
				}
				else if (Attack(gameState.turnSide, true))
				{
					// Player should attack directly
					directAttacks = true;
					shouldStillWait = false;
				}
				else
				{
					shouldStillWait = false;
					
					// No unit wanted to attack directly, lets' update linked attacks
					board.UpdateLinkedAttacks();
					
					if (playerMoved)
					{
						TutorialEvents.PlayerMoveDone();
						playerMoved = false;
					}
				}

				// BoardStable fires only when UpdateStable reports true and the board ends up
				// stable. For the enemy side it fires only in ai battles and pvp.
				bool didUpdateStable = board.UpdateStable();
				shouldStillWait |= !board.IsStable();
				if (gameState.turnSide == Side.Player || gameRoundValues.level.data.aiBattle || gameRoundValues.level.data.pvp)
				{
					if (board.IsStable() && didUpdateStable)
					{
						gameEvents.BoardStable(board);
					}
				}
			}

			// Tries to end the game once, on the frame the last running skill finishes.
			if (attacksWereRunning && !skillManager.SkillsAreRunning())
			{
				TryEndGame();
			}
			attacksWereRunning = skillManager.SkillsAreRunning();
			shouldStillWait |= attacksWereRunning;

			return shouldStillWait;
		}

		/// <summary>
		/// Returns true to keep UpdateState in the direct-attack loop while a unit attacked or
		/// skills still run. When neither holds, the game may end here. Otherwise the boards go
		/// back to settling, so matches made by the attacks are picked up.
		/// </summary>
		private bool DirectAttacks()
		{
			bool attacked = Attack(gameState.turnSide, true);
			if (!attacked)
			{
				if (!skillManager.SkillsAreRunning())
				{
					if (!TryEndGame())
					{
						SetWaitForStable(true);          
					}
					return false;
				}
			}
			return true;
		} 
		
		/// <summary>
		/// Each frame at most one state branch runs. Settling and direct attacks come first and
		/// return early, so no phase advances while units are still moving.
		/// </summary>
		private void UpdateState()
		{
			if (gameState.state == GameState.State.Delay)
			{
				// Wait...
			}
			else
			{
				// even if we are waiting for a match or anything else, we still want to allow the game to continue updating after all of that is complete
				// we need this to allow stuff like pickups to still work..
				if (waitForStable)
				{
					SetWaitForStable(StepWaitForStable());
					if (waitForStable)
					{
						return;
					}
				}
				if (directAttacks)
				{
					directAttacks = DirectAttacks();
					if (directAttacks)
					{
						return;
					}
				}
				Board.Board board = GetBoard(gameState.turnSide);

				// A frame-timed opening. With startEnemiesDelay 30 and startFriendliesDelay 60:
				// frame 0 builds the enemy waves and obstacles, frame 20 starts the tutorial,
				// frame 30 spawns enemies, frame 40 announces the first turn, frame 60 spawns the
				// player units and initial reinforcements, and frame 61 moves on.
				if (gameState.state == GameState.State.StartLevel)
				{
					int spawnEnemiesFrame = gameRoundValues.cutScene ? tweakValues.startEnemiesDelayForIntroSequence : tweakValues.startEnemiesDelay;
					int spawnFriendliesFrame = gameRoundValues.cutScene ? tweakValues.startFriendliesDelayForIntroSequence : tweakValues.startFriendliesDelay;

					if (gameState.frame == 0)
					{
						waveSpawner.GenerateEnemyWavesAndSpawnObstacles(enemyBoard);
						// Hints for turn -1 are shown before anything spawns. They are refreshed
						// for turn 0 once the first enemy wave is in.
						enemyBoardHints.UpdateHints(-1);
						gameEvents.BoardPopulated();
					}
					
					if (gameState.frame == spawnEnemiesFrame - 10)
					{
						TutorialEvents.LevelStart();
					}
					
					if (gameState.frame == spawnEnemiesFrame)
					{
						Spawn(enemyBoard);
						enemyBoardHints.UpdateHints(0);
					}
					
					if (gameState.frame == spawnFriendliesFrame - 20)
					{
						gameEvents.StartTurn(gameState.turnSide, gameState.turn, GetMovesThisTurn());
						gameEvents.FirstEnemyWave();
					}
					
					if (gameState.frame == spawnFriendliesFrame)
					{
						Spawn(playerBoard);
						
						if (EnemyHasMoves())
						{
							// Spawn enemy reinforcement
							SpawnReinforcement(true, Side.Enemy);
						}

						// An initial reinforcement leaves reinforceNo unchanged, but it still
						// passes CanReinforce, so it needs a positive pool and moves left.
						SpawnReinforcement(true, gameState.turnSide);
					}

					if (gameState.frame > spawnFriendliesFrame && gameState.frame > spawnEnemiesFrame)
					{
						// The spawned units must settle before the first turn phase starts.
						SetWaitForStable(true);
						gameState.NextState(0);
					}
				}
				else if (gameState.state == GameState.State.StartTurn)
				{
					// We need to skip the first turn start as it was already sent in the level start action..
					if (gameState.turn > 0 || gameState.turnSide == Side.Enemy)
					{
						gameEvents.StartTurn(gameState.turnSide, gameState.turn, GetMovesThisTurn());
					}
					
					bool hasTileEffects = board.HasTileEffects();
					// A pause before damage-over-time effects happens only when the board has tile
					// effects. Player and enemy use separate delays.
					int delay = !hasTileEffects ? 0 : gameState.turnSide == Side.Player ? tweakValues.playerBeforeDotsDelay : gameState.turnSide == Side.Enemy ? tweakValues.enemyBeforeDotsDelay : 0;
					gameState.NextState(delay);
				}
				else if (gameState.state == GameState.State.StartTurn2)
				{
					// Runs the board's turn-start step. The pause before growing is skipped if
					// some unit will count down, and a cutscene always uses its fixed intro delay.
					board.StepStartTurn();

					bool unitWillCountDown = board.AnyUnitWillCountDown();
					int delay2 = 0;
					if (gameRoundValues.cutScene)
					{
						delay2 = tweakValues.delayBeforeAiAttackInIntro;
					}
					else
					{
						delay2 = unitWillCountDown ? 0 : gameState.turnSide == Side.Player ? tweakValues.playerBeforeGrowDelay : gameState.turnSide == Side.Enemy ? tweakValues.enemyBeforeGrowDelay : 0;
					}

					gameState.NextState(delay2);
				}
				else if (gameState.state == GameState.State.GrowPhase)
				{
					// Nothing grows on turn 0. Only the enemy side, or any growth in a cutscene,
					// earns a pause afterwards.
					bool didGrow = false;
					if (gameState.turn > 0)
					{
						didGrow = board.Grow();
					}

					if (!gameRoundValues.cutScene)
					{
						gameState.NextState(didGrow && gameState.turnSide == Side.Enemy ? tweakValues.enemyGrowDelay : 0);
					}
					else
					{
						gameState.NextState(didGrow ? tweakValues.introGrowDelay : 0);
					}
				}
				else if (gameState.state == GameState.State.Spawn)
				{
					bool didSpawn = false;
					
					// Turn 0 spawning was already done during the level start, so it is skipped
					// here.
					if (gameState.turn > 0)
					{
						didSpawn = Spawn(board);
					}
					
					enemyBoardHints.UpdateHints(gameState.turn);
					
					// Freshly spawned units must settle before input opens.
					SetWaitForStable(true);
					gameState.NextState(didSpawn ? tweakValues.enemyTurnDelay : 0);
				}
				else if (gameState.state == GameState.State.WaitForInput)
				{
					if (attacksWereRunning && !skillManager.SkillsAreRunning())
					{
						TryEndGame();
					}
					attacksWereRunning = skillManager.SkillsAreRunning();

					// An enemy that takes no moves of its own uses up its whole move budget at
					// once, so its input phase ends at once.
					if (gameState.turnSide == Side.Enemy && !gameRoundValues.level.data.aiBattle && !gameRoundValues.level.data.pvp)
					{
						movesUsedThisTurn = GetMovesThisTurn();
					}
					
					if (gameState.frame == 1 && gameState.turnSide == Side.Player)
					{
						TutorialEvents.PlayerInputEnabled();
					}
					
					// The input phase ends once the move budget is spent and the post-match pause
					// is over. A longer pause before attacking applies only if some unit is
					// charging with attackDelay 0.
					if (movesUsedThisTurn >= GetMovesThisTurn() && endTurnDelay <= 0.0f)
					{
						bool attacks = UnitsWillAttackAtTurnEnd();
						if (!gameRoundValues.cutScene)
						{
							gameState.NextState(attacks ? tweakValues.playerAttackDelay : 0);
						}
						else
						{
							gameState.NextState(attacks ? tweakValues.playerAttackDelayForIntroSequence : 0);
						}

						if (attacks)
						{
							gameEvents.StartAttacks(gameState.turnSide, gameState.turn);
						}
					}
				}
				else if (gameState.state == GameState.State.Attack)
				{
					// A settled board first tries to match. Otherwise it runs a throttled attack
					// step. The turn ends only when no unit attacked, no skill runs, the board is
					// stable and nothing needed sorting.
					if (board.IsStable() && TryMatch())
					{
						// Matched, don't start attack
					}
					else if (!Attack(gameState.turnSide, false) && !skillManager.SkillsAreRunning() && board.IsStable() && !board.Sort())
					{
						SetWaitForStable(true);
						gameState.NextState(tweakValues.endPlayerTurnDelay);
						if (gameState.turnSide == Side.Player)
						{
							TutorialEvents.PlayerTurnEnd();
						}
					}
					bool didUpdate = board.UpdateStable();
					if (board.IsStable() && didUpdate)
					{
						gameEvents.BoardStable(board);
					}
				}
				else if (gameState.state == GameState.State.EndSubTurn)
				{
					// If the game has ended, only the EndTurn event fires. TryEndGame has already
					// switched the state to victory or defeat.
					if (!TryEndGame())
					{
						GetBoard(gameState.turnSide).StepEndTurn();
						gameState.NextState(0);
						SetWaitForStable(true);
					}
					else
					{
						gameEvents.EndTurn(gameState.turnSide, gameState.turn);
					}
				}
				else if (gameState.state == GameState.State.EndSubTurn2)
				{
					// The move counter resets here, at the end of each side's sub-turn. The pause
					// before the enemy turn applies only after the player's sub-turn.
					gameEvents.EndTurn(gameState.turnSide, gameState.turn);
					movesUsedThisTurn = 0;
					GetBoard(gameState.turnSide).PostStepEndTurn();
					gameState.NextState(gameState.turnSide == Side.Player ? tweakValues.startEnemyTurnDelay : 0);
				}
				else if (gameState.state == GameState.State.EndTurn)
				{
					if (!TryEndGame())
					{
						gameState.NextState(tweakValues.playerTurnIndicatorDelay);
					}
				}
				else if (gameState.state == GameState.State.VictorySequence)
				{
					// The sequence is created on the first frame in this state and updated from
					// the next frame on. The enemy baseline is destroyed only after running skills
					// finish.
					if (victorySequence == null)
					{
						victorySequence = new VictorySequence(playerBoard);
					}
					else
					{
						victorySequence.FixedUpdate();
						
						if (victorySequence.ShouldDestroyBaselineWhenAttacksAreFinished() && !skillManager.SkillsAreRunning())
						{
							victorySequence.BaselineDestroyed();
							
							gameEvents.BaselineDestroyed(enemyBoard);
						}
						
						if (victorySequence.IsDone())
						{
							victorySequence.Destroy();
							victorySequence = null;
							gameState.EndGame();
							
							// Progress is saved only for non-replay rounds that carry a round id.
							// The completion result, loot, kills and xp all come from the end data
							// filled in TryEndGame.
							if (!gameRoundValues.replay
								&& !string.IsNullOrEmpty(gameEndData.gameRoundValues.gameRoundId))
							{
								LevelPlayData levelPlayData = new LevelPlayData(level.data.id, gameEndData);

								userProgression.locationProgression.CompleteLocation(
									gameEndData.gameRoundValues.location,
									 gameEndData.IsVictory(),
									gameEndData.gameRoundValues.difficulty,
									levelPlayData,
									gameEndData.enemiesKilledLoot,
									gameEndData.enemiesKilled,
									gameEndData.xpGained,
									gameEndData.gameRoundValues.gameRoundId,
									(GameEventService.CompleteLocationCompleted)null);

								if (gameRoundValues.bounty != null)
								{
									Globals.Get().bountyManager.CompleteBounty(gameRoundValues.bounty);
								}
							}

							if (String.IsNullOrEmpty(gameEndData.gameRoundValues.gameRoundId))
							{
								SPLogger.LogWarning("GameRoundId not set when completing location. Hopefully the level was started in a cheaty way.");
							}

							gameEvents.GameEnd(gameEndData);
						}
					}
				}
				else
					if (gameState.state == GameState.State.DefeatSequence)
				{
					// Wait for window to close...
				}
			}
		}

		/// <summary>
		/// True if any unit on the turn side's board is charging an attack with no delay left,
		/// which means attacks will follow the input phase.
		/// </summary>
		private bool UnitsWillAttackAtTurnEnd()
		{
			Board.Board board = GetBoard(gameState.turnSide);
			List<Unit> units = board.unitGrid.GetAllUnitsSnapshot();
			
			foreach (Unit unit in units)
			{
				if (unit.IsChargingAttack() && unit.unitState.stats.attackDelay == 0)
				{
					return true;
				}
			}
			
			return false;
		}
		
		public int GetMovesUsedThisTurn()
		{
			return movesUsedThisTurn;
		}

		/// <summary>
		/// moveTurns entries use 1-based turns, so turn 0 looks for an entry with turn 1. An
		/// endWhenAllUnitsMatched entry gives 0 moves once every player unit is charging or dying,
		/// and 999 until then, which keeps input open until that happens. Without an entry, the
		/// level's movesPerTurn is used if positive, else the config default. With no level it
		/// returns 0.
		/// </summary>
		private int GetMovesThisTurn()
		{
			if (level == null)
			{
				return 0;
			}
			
			for (int i = 0; i < level.data.moveTurns.Count; i++)
			{
				if (level.data.moveTurns[i].turn == gameState.turn + 1)
				{
					if (level.data.moveTurns[i].endWhenAllUnitsMatched)
					{
						bool everyThingIsOnAttackTrail = true;

						List<Unit> units = playerBoard.unitGrid.GetAllUnitsSnapshot();
						for (int j = 0; j < units.Count; j++)
						{
							if (!units[j].IsChargingAttack() && !units[j].IsDying())
							{
								everyThingIsOnAttackTrail = false;
								break;
							}
						}

						return everyThingIsOnAttackTrail ? 0 : 999;
					}

					return level.data.moveTurns[i].moves;
				}
			}
			
			return level.data.movesPerTurn > 0 ? level.data.movesPerTurn : gameLogicConfig.defaultNumMovesPerTurn;
		}
		
		/// <summary>
		/// Decides the result once, through GameEndDecider, from both boards' hp, the turn and the
		/// kills list. Only a victory or a defeat sets the latch, fills gameEndData and switches
		/// the state. Any other result returns false and leaves everything unchanged.
		/// </summary>
		private bool TryEndGame(bool quit = false)
		{
			// Shown in the end data as showEgp. It is false for quits, replays and cutscenes.
			bool shouldTrackCompleteLocation = !quit && !gameRoundValues.replay && !gameRoundValues.cutScene;
			if (didEndGame)
			{
				return true;
			}
			
			GameEndDecider.Result result = GameEndDecider.EndGame(gameRoundValues.gameEndConditions, playerBoard.GetHp(), enemyBoard.GetHp(), gameState.turn, kills);
			
			if (result.type == GameEndDecider.ResultType.Victory)
			{
				enemyBoardHints.ClearHints();
				
				// finalAttack skips CanReinforce, so the player still reinforces at victory even
				// with no moves or pool left.
				SpawnReinforcement(false, Side.Player, true);
			}
			
			if (result.type == GameEndDecider.ResultType.Victory || result.type == GameEndDecider.ResultType.Defeat)
			{
				didEndGame = true;
				
				Deselect(Side.Player);
				
				gameEndData.gameRoundValues = gameRoundValues;
				
				// Completion is read before this attempt is recorded, which happens later in the
				// victory sequence. That way the first-time reward is judged on the earlier state.
				LocationProgressionData locationProgress = userProgression.locationProgression.GetLocationProgress(gameRoundValues.location);
				bool levelCompletedBeforeStateBeforeAttempt = false;
				if (locationProgress != null)
				{
					levelCompletedBeforeStateBeforeAttempt = locationProgress.HasCompleted(gameRoundValues.difficulty);
					gameEndData.completedBefore = locationProgress.IsCompletedOnce();
				}
				
				gameEndData.dungeonLocation = ApplicationModel.dungeonLocation;
				gameEndData.playerHpLeft = playerBoard.GetHp();
				gameEndData.enemyHpLeft = enemyBoard.GetHp();
				gameEndData.numberOfRoundsPlayed = gameState.turn;
				gameEndData.showEgp = shouldTrackCompleteLocation;
				gameEndData.freeEgp = gameRoundValues.location == universe.standardLocations.firstLocation;
				
				DateTime gameEndTime = TimeManager.CurrentClientTimeUtc();
				
				gameEndData.secondsToPlay = (int) (gameEndTime - gameStartTime).TotalSeconds;
				// 900 seconds is 15 minutes, so a 1200 second game is stored as 900.
				gameEndData.secondsToPlayMax15Minutes = Math.Min(900, gameEndData.secondsToPlay);
				gameEndData.xpBeforeGame = userProgression.heroProgression.GetHeroProgress().xp;

				// Later kills, such as those in the victory sequence, no longer add loot or stats.
				gameEvents.onUnitKilled -= OnUnitKilled;

				// Victory gives Win. Otherwise a quit gives Quit, and anything else gives Loss.
				// QuitLevel gets here by zeroing the player's hp first.
				gameEndData.endReason = result.type == GameEndDecider.ResultType.Victory ? LevelPlayData.LevelEndReason.Win : quit ? LevelPlayData.LevelEndReason.Quit : LevelPlayData.LevelEndReason.Loss;
				gameEndData.xpGained = 0;
				gameEndData.enemiesKilledLoot = unitLootDecider.GetEnemiesKilledLoot();
				gameEndData.enemiesKilled = enemiesKilled;
                gameEndData.ownUnitsKilled = gameStats.enemyStats.numUnitsKilled;
                gameEndData.gameStats = gameStats;
				
				// A bounty gives its villain's xp. Otherwise xp comes from the reward for the
				// difficulty: the first-time xp is added only if this difficulty was not completed
				// before. With a first-time xp of 50 and a regular xp of 20, a first clear gives
				// 70 and later clears give 20.
				if (gameEndData.IsVictory())
				{
					if (gameRoundValues.bounty != null)
					{
						gameEndData.xpGained = gameRoundValues.bounty.GetVillainEntry().reward.xp;
					}
					else
					{
						EncounterReward encounterReward = level.GetReward((int) gameRoundValues.difficulty);
						
						if (encounterReward != null)
						{
							if (!levelCompletedBeforeStateBeforeAttempt)
							{
								gameEndData.xpGained = encounterReward.firstTimeLootReward.xp;
							}

							gameEndData.xpGained += encounterReward.lootReward.xp;
						}
					}

					gameState.Victory();
				}
				else
				{
					gameState.Defeat();
				}
				
				playerBoard.GameEnded();
				enemyBoard.GameEnded();

				gameEvents.GameResultDecided(gameEndData);
				
				return true;
			}
			
			return false;
		}
		
		/// <summary>
		/// Gives back one move by lowering the used count. From 0 it drops to -1, which allows one
		/// move over the limit.
		/// </summary>
		public void AddMove()
		{
			movesUsedThisTurn--;
		}
		
		/// <summary>
		/// Adds the full hero mana to the turn side's board.
		/// </summary>
		public void FillEnergy()
		{
			GetBoard(GetTurnSide()).AddMana(GetMaxMana(), GetMaxMana());
		}
		
		/// <summary>
		/// The GameState is built before the boards because Spawn, used by the editor start, reads
		/// gameState.turn. The handler is removed before it is added, so a second StartLevel does
		/// not attach it twice.
		/// </summary>
		public void StartLevel(GameRoundValues gameRoundValues)
		{
			didEndGame = false;
			gameEvents.onUnitKilled -= OnUnitKilled;
			gameEvents.onUnitKilled += OnUnitKilled;

			this.gameRoundValues = gameRoundValues;
			gameRandom = new IntBasedMersenneTwister(gameRoundValues.gameplaySeed);
			level = gameRoundValues.level;
			waveSpawner = new WaveSpawner(gameLogicConfig, levelEditorState, gameRoundValues);

			gameState = new GameState(gameRoundValues.level.data.aiBattle || gameRoundValues.level.data.pvp, gameRoundValues.cutScene, tweakValues );
			gameState.Start(tweakValues.startPlayerTurnDelay);

			if (levelEditorState.enabled)
			{
				StartEditor();
			}
			else
			{
				StartGame();
			}
		}

		/// <summary>
		/// Any side other than Enemy maps to the player board.
		/// </summary>
		public Board.Board GetBoard(Side side)
		{
			return side == Side.Enemy ? enemyBoard : playerBoard;
		}

		public bool CanPlayerDeleteUnit()
		{
			return userProgression.lockProgression.GetLockProgressionData().unlockedDelete;
		}

		/// <summary>
		/// Works only during the input phase without blocked input. The check is validated as a
		/// Player action whatever side is passed. A delete costs a move, holds the state for 10
		/// frames and clears the selection.
		/// </summary>
		private bool DeleteUnit(int unitId, Side side)
		{
			Board.Board board = GetBoard(side);
			
			Unit unit = board.GetUnit(unitId);
			if (unit && !blockInput && gameState.state == GameState.State.WaitForInput)
			{
				Vector2i position = unit.GetPosition();
				// Using user power
				if (IsValidAction(GameActionType.Delete, position, unitId, Side.Player))
				{
					if (CanPlayerDeleteUnit() && unit && unit.CanBeDeleted())
					{
						TutorialEvents.ValidMove();
						
						gameStats.numDiscarded++;

						board.UserRemoveUnit(unit);
						PlayerMoved();
						gameState.Delay(10);
						Deselect(side);
						
						return true;
					}
				}
			}
			
			return false;
		}
		
		public void UpdateSelectionTarget(bool target, Vector2i targetPoint)
		{
			Board.Board board = GetBoard(GetTurnSide());
			board.UpdateSelectionTarget(target, targetPoint);
		}

		/// <summary>
		/// Returns false only when the validator rejects the drop. A selection that cannot be
		/// picked up is just deselected, and the method still returns true. DoAction inverts this
		/// into didDrop.
		/// </summary>
		private bool DropSelectedAt(Vector2i at, Side side)
		{
			bool validMove = true;
			
			if (IsSelectable(GetBoard(side).selection.selectedUnit))
			{
				if (gameState.state == GameState.State.WaitForInput)
				{
					if (IsValidAction(GameActionType.Drop, at, 0, Side.Player))
					{
						if (GetBoard(side).selection.selectedUnit == null)
						{
							SPLogger.LogError("ERROR: no unit selected to drop");
							GlobalEvents.PauseReplay();
							return false;
						}

						// An occupied target is logged and pauses a running replay. The unit is
						// not moved, but the selection is still cleared.
						if (GetBoard(side).GetUnit(at) != null)
						{
							SPLogger.LogError("Dropping a unit at (" + at.x + "," + at.y + ") but there is already a unit there!!!");
							GlobalEvents.PauseReplay();
						}
						else
						{
							// The match check runs before the move, while the unit is still at its
							// old position.
							bool matched = matcher.WillMatchAfterMove(GetBoard(side), GetBoard(side).selection.selectedUnit.GetPosition(), at);
							GetBoard(side).MoveUnit(GetBoard(side).selection.selectedUnit.GetPosition(), at, matched);
							PlayerMoved();
						}
					}
					else
					{
						gameStats.numInvalidDropsInTutorial++;

						validMove = false;
					}
					
					Deselect(side);
				}
			}
			else
			{
				Deselect(side);
			}
			
			return validMove;
		}
		
		/// <summary>
		/// Scans from the highest row index down to 0 and returns the first row holding a unit that
		/// is not charging an attack. It returns -1 if there is none. With 6 rows it checks 5, 4, …
		/// 0.
		/// </summary>
		public int GetFirstSelectableRow(Board.Board board, int column)
		{
			Vector2i check = new Vector2i(column, 0);
			check.y = board.unitGrid.size.y - 1;
			
			while (check.y >= 0)
			{
				Unit unit = board.GetUnit(check);
				
				if (unit && unit.type == null)
				{
					unit = null; // This happens if someone managed to select a lock which does not belong to the game anymore (still in local data)
				}
				
				if (unit && !unit.IsChargingAttack())
				{
					return check.y;
				}
				
				check.y -= 1;
			}
			
			return -1;
		}
		
		/// <summary>
		/// Only the last unit in its column on the turn side's board can be picked up, and only if
		/// it has a type and allows selection.
		/// </summary>
		private bool IsSelectable(Unit unit)
		{
			Board.Board board = GetBoard(gameState.turnSide);

			return unit != null && unit.type != null && unit == board.GetLastUnitInColumn(unit.GetPosition().x) && unit.IsSelectable();
		}

		/// <summary>
		/// Needs the input phase, a move left and no unit already selected. On a rejected pick, a
		/// unit that could be deleted plays its tap feedback instead of the invalid one.
		/// </summary>
		private bool Select(int unitId, Side side)
		{
			if (!blockInput && gameState.state == GameState.State.WaitForInput)
			{
				if (GetNumMovesLeft() > 0)
				{
					Board.Board board = GetBoard(side);
					if (!board.selection.selectedUnit)
					{
						Unit unit = board.GetUnit(unitId);
						
						if (unit && unit.type != null)
						{
							bool invalidAction = !IsValidAction(GameActionType.Select, unit.GetPosition(), unitId, side);
							bool isSelectable = !invalidAction && IsSelectable(unit);
							if (isSelectable)
							{
								if (board.Select(unit))
								{
									TutorialEvents.ValidMove();
									UpdateSelectionTarget(true, board.selection.selectedUnit.GetPosition());
									return true;
								}
							}
							else
							{
								TutorialEvents.InvalidMove(unit.type.data.selectable, unit.IsChargingAttack());

								// Let's see if it is valid for player to delete this unit
								bool canDeleteUnit = IsValidAction(GameActionType.Delete, unit.GetPosition(), unitId, Side.Player);
								if (canDeleteUnit)
								{
									// Since it was not selectable but is deletable, we should have more a on tapped effect instead of the invalid action
									unit.listener.OnTapped();
								}
								else
								{
									unit.listener.OnInvalidAction();
								}
							}
						}
					}
				}
			}
			
			return false;
		}

		private void Deselect(Side side)
		{
			GetBoard(side).Deselect();
		}

		/// <summary>
		/// Sets the used moves to the turn's limit, so the input phase ends on its next update.
		/// </summary>
		public bool EndTurn(Side side)
		{
			if (IsValidAction(GameActionType.EndTurn, Vector2i.Zero, 0, Side.Player))
			{
				TutorialEvents.PlayerTurnForceEnd();
				movesUsedThisTurn = GetMovesThisTurn();
				Deselect(side);
				return true;
			}
			return false;
		}

		/// <summary>
		/// The pool minus the board's population minus the cost of next turn's wave. With a pool of
		/// 20, a population of 12 and a next wave of 2 random units plus one unit costing 3, the
		/// result is 20 − 12 − 5 = 3. The result can be negative.
		/// </summary>
		public int GetNumberOfReinforcements(Side side)
		{
			int reinforcePool = side == Side.Player ? level.data.reinforcementPool : level.data.enemyReinforcementPool;
			Board.Board board = GetBoard(side);

			int cost = board.population;

			Wave nextWave = board.GetWave(gameState.turn + 1);
			if (nextWave != null)
			{
				cost += nextWave.spawnRandomUnits;
				for (int i = 0; i < nextWave.units_new.size; ++i)
				{
					if (nextWave.units_new[i] != null && nextWave.units_new[i].unitType)
					{
						int unitCost = UserProgress.UnitCalculator.GetSpawnCost(nextWave.units_new[i].unitType, gameLogicConfig);
						cost += unitCost;
					}
				}
			}

			return reinforcePool - cost;
		}
		
		/// <summary>
		/// With no validator every action is valid. The validator is given the 1-based turn and the
		/// 1-based number of the move about to be made.
		/// </summary>
		private bool IsValidAction(GameActionType actionType, Vector2i target, int value = 0, Side side = Side.Player)
		{
			validateAction.Set(side, actionType, target, value);
			return actionValidator == null || actionValidator.IsValidAction(gameState.turn + 1, movesUsedThisTurn + 1, validateAction);
		}
		
		public bool CanEndTurn()
		{
			return IsValidAction(GameActionType.EndTurn, Vector2i.Zero) && !waitForStable && gameState.state == GameState.State.WaitForInput && AcceptsUserInput(GetTurnSide());
		}

		/// <summary>
		/// Uses the turn side for the pool, not the side passed to SpawnReinforcement.
		/// </summary>
		private bool CanReinforce()
		{
			return GetNumberOfReinforcements(GetTurnSide()) > 0
			       && GetNumMovesLeft() > 0
			       && IsValidAction(GameActionType.Reinforce, Vector2i.Zero, 0);
		}

		public bool CanPressReinforce()
		{
			bool didAlwaysReinforce = gameRoundValues.level.data.aiBattle || gameRoundValues.level.data.pvp;

			return gameState.state == GameState.State.WaitForInput && CanReinforce() && (didAlwaysReinforce || gameState.turnSide == Side.Player) && !waitForStable;
		}
		
		/// <summary>
		/// Does the same bookkeeping as PlayerMoved, except that the settle flag is set inside
		/// SpawnReinforcement.
		/// </summary>
		public bool Reinforce(Side side)
		{
			if (gameState.state == GameState.State.WaitForInput && movesUsedThisTurn < GetMovesThisTurn() && CanReinforce())
			{
				TutorialEvents.ValidMove();
				
				gameStats.numReinforcements++;
				
				SpawnReinforcement(false, side);
				
				movesUsedThisTurn++;
				playerMoved = true;
				
				gameStats.numMoves++;
				
				gameEvents.StartMove(side, GetNumMovesLeft());
				
				return true;
			}
			
			return false;
		}

		public int GetNumMovesLeft()
		{
			return GetMovesThisTurn() - movesUsedThisTurn;
		}

		public GameState.State GetState()
		{
			return gameState != null ? gameState.state : GameState.State.StartLevel;
		}
		
		public bool AcceptsUserInput(Side side)
		{
			bool acceptsInput = !waitForStable 				//waitForStable is false when units are done dying, grow and moing
									&& !directAttacks 			//directAttacks is false when there are no more attacks to queue up
									&& gameState.turnSide == side //this tells us whos turn it is
									&& gameState.state == GameState.State.WaitForInput //short lived gameState only occuries after direct attacks and right before a person can take a turn
									&& !blockInput //a thing that stops use input, should be false when its a persons turn in a pvp game
									&& GetNumMovesLeft() > 0 //how many moves a player has left this turn
									&& queuedAction == null; //the last few inputs that weren't processed when there are too many;
			return acceptsInput;
		}
		
		public bool HasNoQueuedAction()
		{	
			return queuedAction == null; //the last few inputs that weren't processed when there are too many;
		}

		/// <summary>
		/// True on the player's turn (or on any turn in pvp) outside the Attack state while fewer
		/// than three moves have been used.
		/// </summary>
		public bool CanPlayerReasonablyDoActions()
		{
			bool isMyTurn = gameState.turnSide == Side.Player || gameRoundValues.level.data.pvp;
			bool usedMoveThisTurn = movesUsedThisTurn >= 3;
			bool turnEnding = gameState.state == GameState.State.Attack; // just say we can't reasonably do anything if the attack is happening..
			
			return isMyTurn && !turnEnding && !usedMoveThisTurn;
		}

		public int GetTurn()
		{
			return gameState != null ? gameState.turn : 0;
		}
		
		public Side GetTurnSide()
		{
			return gameState != null ? gameState.turnSide : Side.Player;
		}

		/// <summary>
		/// Drains the enemy's full hp, so the end check finds a victory.
		/// </summary>
		public void CheatWin()
		{
			enemyBoard.DealDamage(enemyBoard.GetHp(), false, -1);
			TryEndGame(); // Will win...
		}
		
		public void CheatLose()
		{
			playerBoard.DealDamage(playerBoard.GetHp(), false, -1);
			TryEndGame(); // Will lose...
		}

		/// <summary>
		/// Zeroing the player's hp makes the decider report a defeat, and passing true as the quit
		/// flag records the reason as Quit.
		/// </summary>
		public void QuitLevel()
		{
			if (IsGameRunning())
			{
				playerBoard.SetHpToZero();
				TryEndGame(true); // Will lose...
			}
		}

		public void CheatCompleteLocationAndStartNext(string nextLocationId, Difficulty difficulty, string currentLocationGameRoundId, GameEventService.StartLocationCompleted startLocationCompleted)
		{
			userProgression.locationProgression.Cheat_CompleteLevelAndStartNext(gameRoundValues.location.id, nextLocationId, difficulty, currentLocationGameRoundId, startLocationCompleted);
		}
		
		/// <summary>
		/// Kills on the enemy board give loot and are counted for the player. Any other kill counts
		/// for the enemy.
		/// </summary>
		private void OnUnitKilled(Unit unit)
		{
			if (unit.board == enemyBoard)
			{
				int unitLevel = unit.unitState.level;
				
				HandleLootForEnemyKilled(unit, unit.type, unitLevel);
				
				// For now we just persist all the data in the battle saga player level no matter if we are at max level or not...
				enemiesKilled.Add(new EnemyKilledData(unit.type, unitLevel));
				gameStats.playerStats.numUnitsKilled++;
			}
			else
			{
                gameStats.enemyStats.numUnitsKilled++;
			}
		}
		
		/// <summary>
		/// Training levels drop nothing. An enemy unit type with a chest also raises a chest event.
		/// </summary>
		private void HandleLootForEnemyKilled(Unit unit, UnitType unitType, int unitLevel)
		{
			if (!level.data.trainingLevel)
			{
				LootResult lootResult = unitLootDecider.UnitKilled(unitType, unitLevel);

				gameEvents.LootDropped(lootResult, unit);
				if (unit.board.side == Side.Enemy && unit.type.dropsChest != null)
				{
					gameEvents.ChestDropped(unit.type.dropsChest);
				}
			}
		}

		/// <summary>
		/// Rejects a null action, any action while a drop is queued, and everything but None and
		/// Drop while the boards settle. Drop and Select are not tracked here. A failed Select is
		/// logged with the next action, unless that action is a delete.
		/// </summary>
		public bool DoAction(GameAction action)
		{
			if (action == null)
			{
				SPLogger.LogError("Attempted null action");
				return false;
			}
			
			if (queuedAction != null)
			{
				return false;
			}
			
			if (waitForStable && action.type != GameActionType.None && action.type != GameActionType.Drop)
			{
				return false;
			}

			int moveTrackingBefore = movesUsedThisTurn;

			bool didAction = true;
			bool didDrop = false;
			bool wasSelect = false;
			bool wasDrop = false;
			bool didKillUnitAction = false;
			bool previousSelectFailed = didAFailedSelect;
			didAFailedSelect = false;

			switch (action.type)
			{
				case GameActionType.Delete:
					didAction = DeleteUnit(action.value, action.side);
					didKillUnitAction = didAction;
					break;
				case GameActionType.Deselect:
					Deselect(action.side);
					break;
				case GameActionType.Reinforce:
					didAction = Reinforce(action.side);
					break;
				case GameActionType.Drop:
					if (waitForStable)
					{
						// The drop waits here until PostFixedUpdate replays it. The replay runs
						// through DoAction again and is tracked then.
						queuedAction = action;
						wasDrop = true;
					}
					else
					{
						// didDrop is true when the validator rejected the drop, and it marks the
						// tracked move as failed.
						didDrop = !DropSelectedAt(action.target, action.side);
					}
					break;
				case GameActionType.EndTurn:
					didAction = EndTurn(action.side);
					break;
				case GameActionType.Select:
					didAction = Select(action.value, action.side);
					if (!didAction)
					{
						didAFailedSelect = true;
					}
					wasSelect = true;
					break;
				case GameActionType.SkillActivate:
					didAction = ActivateSkill(action.side, action.value);
					break;
					
				case GameActionType.KillUnit:
					didAction = KillUnit(action.side, action.value);
					break;
				case GameActionType.AddMove:
					AddMove();
					FillEnergy();
					break;
				default:
					SPLogger.LogError("Unknown action: " + action.type);
					break;
			}

			if (previousSelectFailed && !didKillUnitAction)
			{
				Globals.Get().gameServices.gameTrackingServices.levelMovesTracker.TrackPlayerMove(gameRoundValues.location.level.data.id,GetTurn(),moveTrackingBefore,"select failed");
			}

			if (!wasDrop && !wasSelect)
			{
				Globals.Get().gameServices.gameTrackingServices.levelMovesTracker.TrackPlayerMove(gameRoundValues.location.level.data.id,GetTurn(),moveTrackingBefore,action.type+(didAction && !didDrop ? string.Empty : " failed"));
			}

			return didAction;
		}

		/// <summary>
		/// Deals damage built from the unit's own strength at its position, with no source unit,
		/// and lets the boards settle afterwards.
		/// </summary>
		private bool KillUnit(Side side, int unitId)
		{
			Board.Board board = side == Side.Player ? playerBoard : enemyBoard;

			Unit unit = board.GetUnit(unitId);
			
			if (unit)
			{
				DamageProperties damageProperties = new DamageProperties(unit.GetStrength(), 0,new DamageSource(null), unit.GetPosition());

				unit.Damage(damageProperties);
				SetWaitForStable(true);
				
				return true;
			}
			
			return false;
		}

		/// <summary>
		/// Mana is taken from the board of the given side, but the skill is cast from the turn
		/// side's hero unit with the hero's spell power.
		/// </summary>
		private bool ActivateSkill(Side side, int index)
		{
			if (CanPlayerCastSpell(index))
			{
				GetBoard(side).AddMana(-gameRoundValues.heroStats.skills[index].manaCost, GetMaxMana());
				SkillProperties skillProperties = new SkillProperties(GetBoard(GetTurnSide()).heroUnit, gameRoundValues.heroStats.spellPower, gameRoundValues.heroStats.spellPower, 0, 0);
				skillHelper.CreateSkill(gameRoundValues.heroStats.skills[index], skillProperties);
				waitForStable = true;
				gameStats.numSpells++;
				gameEvents.SpellCast(side, GetTurn());
				return true;
			}

			return false;
		}

		/// <summary>
		/// Clears the end latch, reattaches the kill handler and restores the player to 75 percent
		/// of max hp: a maximum of 200 gives 150. It then adds a reinforcement without the
		/// reinforce event and counts a purchase.
		/// </summary>
		public void ReviveGame()
		{
			didEndGame = false;
			gameEvents.onUnitKilled -= OnUnitKilled;
			gameEvents.onUnitKilled += OnUnitKilled;
			gameState.Revive();
			
			movesUsedThisTurn = 0;
			playerBoard.hp = (int) (gameRoundValues.GetPlayerMaxHp() * 0.75f);
			
			gameEndData.numberOfPurchases++;
			
			waveSpawner.SpawnReinforcements(playerBoard, GetNumberOfReinforcements(Side.Player), true, reinforceNo, false);
			reinforceNo++;
			
			gameEvents.GameRevive();
		}
		
		public int GetMana(Side side)
		{
			return GetBoard(side).GetMana();
		}
		
		public int GetMaxMana()
		{
			return gameRoundValues.heroStats.mana;
		}

		/// <summary>
		/// Compares skill costs with the hero's maximum mana, not the current mana, so it says
		/// whether any spell could ever be cast.
		/// </summary>
		public bool CanPlayerUseSpells()
		{
			bool didHaveSome = false;
			
            foreach (var spell in gameRoundValues.heroStats.skills)
            {
                if (GetMaxMana() >= spell.manaCost)
                {
                    didHaveSome = true;
                    break;
                }
            }
			
			return didHaveSome;
		}
		
		/// <summary>
		/// Fails for an index past the skill list, outside the input phase, while the boards
		/// settle, or when the turn side's mana is below the cost.
		/// </summary>
		public bool CanPlayerCastSpell(int index)
		{
			if (index >= gameRoundValues.heroStats.skills.Count || gameState.state != GameState.State.WaitForInput || GetMana(GetTurnSide()) < gameRoundValues.heroStats.skills[index].manaCost || waitForStable)
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// Clears both boards and sets the turn, then shows either that turn's reinforcements or
		/// its waves.
		/// </summary>
		public void EditorSetBoardWave(int turn, bool reinforcement)
		{
			playerBoard.RemoveAll(true);
			enemyBoard.RemoveAll(true);
			gameState.turn = turn;

			if (reinforcement)
			{
				EditorSpawnReinforcement(playerBoard, turn);
				EditorSpawnReinforcement(enemyBoard, turn);
			}
			else
			{
				Spawn(playerBoard);
				Spawn(enemyBoard);
			}
		}

		private void EditorSpawnReinforcement(Board.Board board, int turn)
		{
			Wave wave = board.GetReinforcement(turn);
			bool reinforced;
			waveSpawner.SpawnWave(wave, board, false, out reinforced, false);
		}
		
		public void EditorRemoveUnit(Side side, Vector2i position)
		{
			Board.Board board = side == Side.Player ? playerBoard : enemyBoard;
			board.RemoveUnit(board.GetUnit(position), true);
		}

		/// <summary>
		/// The local level shadows the field, hence this.level. Enemy levels come from the level
		/// data; player units use the editor player level.
		/// </summary>
		public void EditorAddUnit(Side side, Vector2i position, WaveItem waveItem)
		{
			Board.Board board = side == Side.Player ? playerBoard : enemyBoard;
			board.RemoveUnit(board.GetUnit(position), true);

			int level;

			if (side == Side.Enemy)
			{
				level = this.level.GetEnemyLevel(waveItem.unitType, gameRoundValues.GetEnemyLevel());
			}
			else
			{
				level = this.level.data.editorPlayerLevel;
			}

			board.SpawnUnit(position, waveItem.unitType, level, (UnitConfig)null, false, false, 0, waveItem.GetUnitFormToSpawn(), waveItem.overrideStats ? waveItem.unitStats : null, waveItem.instanceData);
		}

		public void EditorMoveItem(Side side, Vector2i fromPosition, Vector2i toPosition)
		{
			Board.Board board = side == Side.Player ? playerBoard : enemyBoard;
			board.SwapUnits(fromPosition, toPosition);
		}

		/// <summary>
		/// Returns -1 when the round has no turn limit.
		/// </summary>
		public int GetNumTurnsLeft()
		{
			if (gameRoundValues != null && gameRoundValues.gameEndConditions != null && gameRoundValues.gameEndConditions.HasMaxTurns())
			{
				return gameRoundValues.gameEndConditions.GetTurnsLeft(GetTurn());
			}
			else
			{
				return -1;
			}
		}

		public bool IsGameRunning()
		{
			return gameState.state != GameState.State.None  && gameState.state != GameState.State.DefeatSequence && gameState.state != GameState.State.GameEnded && gameState.state != GameState.State.VictorySequence && gameState.state != GameState.State.Exit;
		}

		/// <summary>
		/// Jumps back to turn 0 on the player side in the given state, with the boards made to
		/// settle and all running skills destroyed.
		/// </summary>
		public void ResetTurnState(GameState.State state)
		{
			waitForStable = true;
			gameState.turn = 0;
			gameState.turnSide = Side.Player;
			gameState.state = state;
			movesUsedThisTurn = 0;
			skillManager.Destroy();
		}

		public bool IsStable()
		{
			// This is true only at a settled input point on a side that acts, with no skill
			// running. With no move left it is not one: the turn only waits for the post-match delay.
			return playerBoard.IsStable() && enemyBoard.IsStable() && !waitForStable && gameState.state == GameState.State.WaitForInput &&
				   (GetTurnSide() == Side.Player || this.EnemyHasMoves()) && GetNumMovesLeft() > 0 && !skillManager.SkillsAreRunning();
		}
	}
}
