using System;
using System.Collections.Generic;
using UnityEngine;
using landetor.Game.Events;

namespace landetor
{
	/**
	 * For testing server side validation of added replays
	 */
	public class ReplayValidator : MonoBehaviour
	{
		GameLogic.GameLogic gameLogic;
		UserProgress.UserProgression userProgression;
		Game.Universe universe;
		GameLogic.Replay.ReplayData replayData;
		GameLogic.Replay.ReplayManager replayManager;
		GameLogic.GameCommander gameCommander;
		GameLogicConfig gameLogicConfig;
		Globals globals;
		
		bool done;
		int extraSteps;
		int startTime;
		int validateStartTime;
		GameEndData result;


		private void Awake()
		{
			globals = Globals.Get();
			universe = globals.universe;
			userProgression = globals.userProgression;
			gameLogicConfig = globals.gameLogicConfig;
		}

		void Start()
		{
			done = false;
			extraSteps = 0;
			
			// Only seconds and milliseconds of the wall clock are used, so a span that crosses a
			// minute boundary yields a negative or short figure; the value is for log output only.
			startTime = DateTime.Now.Second * 1000 + DateTime.Now.Millisecond;
			
			// Set before the game logic is made, so its matcher takes the replay's unlocks. A missing
			// file gives an empty replay, which has no start state to build the battle from.
			ApplicationModel.activeReplay = GameLogic.Replay.ReplayManager.LoadReplay("Replays/playback.json");
			if (ApplicationModel.activeReplay.record.Count == 0)
			{
				ApplicationModel.activeReplay = null;
				return;
			}
			gameLogic = new GameLogic.GameLogic(gameLogicConfig, userProgression, globals.tweakValues, universe);
			replayData = new GameLogic.Replay.ReplayData();
			gameCommander = new GameLogic.GameCommander(gameLogic, replayData, false);
			replayManager = new GameLogic.Replay.ReplayManager(gameCommander, gameLogic, replayData);

			// Subscribing before the replay starts ensures a result decided on the very first step
			// still sets done.
			gameLogic.gameEvents.onGameResultDecided += OnGameResultDecided;
			StartReplay();

			// Runs the whole replay synchronously inside Start, so the frame blocks until Validate
			// returns.
			Validate();
		}

		void Validate()
		{
			validateStartTime = DateTime.Now.Second * 1000 + DateTime.Now.Millisecond;
			// Steps until the game result is decided; once the replay has stopped or paused itself,
			// at most 500 further steps are allowed so a replay that never decides a result still ends.
			while (!done && extraSteps < 500)
				StepLogic();

			ApplicationModel.activeReplay = null;
			Done();
		}

		
		void Update()
		{
			if (Input.GetKeyUp(KeyCode.R))
			{
				// Pressing R re-runs the same file through ReplayValidator2, which builds its own
				// game logic and returns a pass or fail.
				var val = new ReplayValidator2();
				replayData = GameLogic.Replay.ReplayManager.LoadReplay("Replays/playback.json");
				val.Validate(replayData);
			}
		}

		void OnGameResultDecided(GameEndData data)
		{
			result = data;
			done = true;
		}

		void Done()
		{
			int t = DateTime.Now.Second * 1000 + DateTime.Now.Millisecond;
			TeltaRex.Core.Logging.SPLogger.LogDebug("Validate done (" + replayData.record.Count + " steps) in " + (t - validateStartTime) + "ms, plus initiation that took " + (validateStartTime - startTime) + "ms");
			// A null result means the step limit ran out before any outcome was reported.
			TeltaRex.Core.Logging.SPLogger.LogDebug("result: " + (result != null ? (result.IsVictory() ? "WIN" : "LOSS") : "UNFINISHED"));
		}
		
		void StartReplay()
		{
			replayData = ApplicationModel.activeReplay;
			if (replayData != null)
			{
				var location = universe.GetLocationForLevel(replayData.startState.levelId);
				ApplicationModel.location = location;
				// The level is rebuilt from the replay's start state, as ReplayValidator2 does.
				ApplicationModel.difficulty = replayData.startState.difficulty;
				ApplicationModel.playerUnits = replayData.startState.units.ConvertAll(unit => globals.unitDatabase.GetUnitType(unit.unitId));
				ApplicationModel.playerUnitsFixedProgress = replayData.startState.units;
				ApplicationModel.heroFixedProgress = replayData.startState.hero;
				
				// The replay's seed is passed as both the round seed and the unit loot seed.
				StartLevel(replayData.startState.seed, replayData.startState.seed);
				replayManager.StartReplay(replayData);
			}
		}

		private void StartLevel(int seed, int unitLootSeed)
		{
			var location = GetLocation();
			var lineup = userProgression.userProgressionData.lineup;


			// True when no units were handed in and the saved lineup has entries; despite the
			// name, the lineup is then used, not skipped.
			bool isLineupEmpty = (ApplicationModel.playerUnits == null && lineup.Count > 0);


			// With explicit units absent and an empty lineup, units come from the unit progression
			// matching the level's player unit colors.
			var playerUnits = isLineupEmpty ? null :
				(ApplicationModel.playerUnits ?? userProgression.unitProgression.GetUnitLineup(location.level.playerUnitColors));

			if (isLineupEmpty)
			{
				playerUnits = new List<Game.UnitType>();
				foreach (KeyValuePair<GameLogic.Board.Unit.UnitElement, string> unit in lineup)
				{
					playerUnits.Add(globals.unitDatabase.GetUnitType(unit.Value));
				}
			}
			
			

			GameLogic.GameRoundValues gameRoundValues = new GameLogic.GameRoundValues(playerUnits, location, ApplicationModel.difficulty, universe, seed , unitLootSeed, true, false, null, null);
			gameLogic.StartLevel(gameRoundValues);
				
			replayManager.OnStartLevel(location.level, gameRoundValues);
		}


		public Game.Location GetLocation()
		{
			if( ApplicationModel.location == null )
			{
				ApplicationModel.location = userProgression.locationProgression.GetLastPlayedLocation();
			}

			return ApplicationModel.location;
		}

		private void StepLogic()
		{
			// The replay manager steps before the game logic so recorded commands for a tick apply
			// before that tick is simulated.
			replayManager.FixedUpdate();
			gameLogic.FixedUpdate();
			// extraSteps only counts ticks after playback has finished or paused, bounding the wait
			// for a result.
			if (!replayManager.IsPlaying() || replayManager.IsPaused())
				extraSteps++;
		}
	}
}
