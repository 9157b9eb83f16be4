/*
 * Replays a recorded replay with no scene, on a fresh GameLogic, by stepping fixed updates in a
 * tight loop, and reports whether it ran through without a snapshot mismatch. Validate first
 * copies the replay's start state into the ApplicationModel statics. It then builds GameLogic,
 * GameCommander and ReplayManager and starts the level from the replay's seed. Only after that is
 * the recorded replay handed to the manager. The loop stops when a game result is decided, when
 * snapshots fail, when the step cap is hit, or 1800 steps after playback stops.
 */
using System;
using System.Collections.Generic;
using landetor.GameLogic;
using landetor.GameLogic.Replay;
using landetor.Game;
using landetor.Game.Events;
using landetor.UserProgress.Data;

namespace landetor
{
	public class ReplayValidator2
	{
		GameLogic.GameLogic gameLogic;
		ReplayData replayData;
		ReplayManager replayManager;
		GameCommander gameCommander;
		Globals globals;
		
		bool done;
		bool abort;
		int startTime;
		GameEndData result;
		int step;
		int endFrames;

		public bool Validate(ReplayData replayData)
		{
			this.replayData = replayData;
			globals = Globals.Get();
			
			done = false;
			startTime = DateTime.Now.Second * 1000 + DateTime.Now.Millisecond;
			
			// Set before the game logic is made, so its matcher takes the replay's unlocks.
			ApplicationModel.activeReplay = replayData;
			gameLogic = new GameLogic.GameLogic(globals.gameLogicConfig, globals.userProgression, globals.tweakValues, globals.universe);
			// The commander and the manager share this fresh ReplayData, which is a separate
			// object from the replay being validated; that replay reaches the manager only through
			// StartReplay.
			ReplayData data = new ReplayData();
			gameCommander = new GameCommander(gameLogic, data, false);
			replayManager = new ReplayManager(gameCommander, gameLogic, data);

			gameLogic.gameEvents.onGameResultDecided += OnGameResultDecided;


			Location location = globals.universe.GetLocationForLevel(replayData.startState.levelId);
			

			ApplicationModel.location = location;
			ApplicationModel.difficulty = replayData.startState.difficulty;
			
			List<global::landetor.Game.UnitType> playerUnits = new List<global::landetor.Game.UnitType>();
			
			foreach (UserProgressionData.UnitProgress unitProgress in replayData.startState.units)
			{
				global::landetor.Game.UnitType unitType = Globals.Get().unitDatabase.GetUnitType(unitProgress.unitId);
				playerUnits.Add(unitType);
			}
			
			ApplicationModel.playerUnits = playerUnits;
			ApplicationModel.playerUnitsFixedProgress = replayData.startState.units;
			ApplicationModel.heroFixedProgress = replayData.startState.hero;
				
			// The replay's single seed is passed as both the level seed and the unit loot seed, as
			// ReplayValidator also does.
			GameRoundValues gameRoundValues = new GameRoundValues(playerUnits, location, ApplicationModel.difficulty, globals.universe, replayData.startState.seed, replayData.startState.seed , true, false, null, null);
			gameLogic.StartLevel(gameRoundValues);
			replayManager.StartReplay(replayData);

			// Each pass advances the replay manager before the game logic, so recorded commands
			// for a tick are issued before that tick runs.
			while (!done && !abort)
			{
				StepLogic();
				step++;

				if (replayManager.DidSnapshotsFail())
				{
					abort = true;
					TeltaRex.Core.Logging.SPLogger.LogError("snapshot state differed, aborting validation");
				}
				else if (step > 216000) // just over one hour of 100% effective playtime, to speed up validation in case something got stuck
				{
					abort = true;
					TeltaRex.Core.Logging.SPLogger.LogError("step over one hour of 100% effective playtime, something got stuck");
				}

				// endFrames counts only steps after playback has stopped. At the 60 steps per
				// second implied by the one-hour cap (216000 / 3600), 1800 steps is 30 seconds.
				if (!replayManager.IsPlaying())
				{
					++endFrames;
					if( endFrames > 1800 )// Just to be sure it waits long enough so it playback gets a chance to fail
					{
						done = true;
					}
				}
				
			}

			ApplicationModel.activeReplay = null;
			// Unsubscribing stops this GameLogic's result event from calling back into this
			// validator once validation has returned.
			gameLogic.gameEvents.onGameResultDecided -= OnGameResultDecided;

			Done();

			// Success only needs no snapshot failure and no abort, so a run that ends by the
			// end-frame timeout with no decided result still returns true.
			return !replayManager.DidSnapshotsFail() && !abort;
		}
		
		void OnGameResultDecided(GameEndData data)
		{
			result = data;
			done = true;
		}

		void Done()
		{
			int t = DateTime.Now.Second * 1000 + DateTime.Now.Millisecond;
			TeltaRex.Core.Logging.SPLogger.LogDebug("Validate done (" + replayData.record.Count + " steps) in " + (t - startTime) + "ms");
			TeltaRex.Core.Logging.SPLogger.LogDebug("result: " + (result != null ? (result.IsVictory() ? "WIN" : "LOSS") : "UNFINISHED"));
		}
		
		void StepLogic()
		{
			replayManager.FixedUpdate();
			gameLogic.FixedUpdate();
		}
	}
}
