/*
 * Plays a level headlessly with a bot on the player side and reports the outcome, the end turn,
 * the recorded replay and, optionally, whether that replay validates. TestPlay builds a fresh game
 * logic, commander and replay manager around one replay record and publishes the setup through
 * ApplicationModel's static fields. It then drives fixed updates in a tight loop until the game
 * result event arrives, the bot fails or a limit is hit. The result is a single field that the
 * event handler fills in.
 */
using landetor.Game.Events;
using TeltaRex.Core.Logging;
using landetor.Client.DTO.Common;
using landetor.Client.Conversion;
using landetor.Game;
using landetor.GameLogic;
using landetor.GameLogic.Replay;
using landetor.UserProgress;
using landetor.UserProgress.Data;
using System;
using System.Collections.Generic;

namespace landetor {
	public class LevelTestResult {
		public string levelName = string.Empty;
		public GameEndData gameResult;
		public bool validationSuccess;
		public bool levelOk;
		public Location location;
		public ReplayData replay;
		public int endTurn;
	}

	public class BotLevelTester  {
		GameLogic.GameLogic gameLogic;
		BotManager botManager;
		ReplayData record;
		ReplayManager replayManager;
		GameCommander gameCommander;
		Globals globals;
		readonly LevelTestResult result = new LevelTestResult();

		bool done, abort;
		int startTime, step;

		public LevelTestResult TestPlay(Location testLocation, Difficulty difficulty, List<UserProgressionData.UnitProgress> units, UserProgressionData.HeroProgressionData heroProgress, bool validateReplay, int timeoutMs) {
			record = new ReplayData();
			globals = Globals.Get ();
			globals.soundManager.SetHeadlessMode(true);

			done = false;
			startTime = Environment.TickCount;

			result.location = testLocation;
			result.levelName = testLocation.level != null ? testLocation.level.GetDisplayName() : "(null)" ;
			// If there is no level, or the level has fewer than two player unit colours, the level
			// is reported as not ok and nothing is played.
			result.levelOk = testLocation.level && testLocation.level.playerUnitColors.Count >1; //minimum 2 units

			if (result.levelOk) {
				gameLogic = new GameLogic.GameLogic(globals.gameLogicConfig, globals.userProgression, globals.tweakValues, globals.universe);
				gameCommander = new GameCommander(gameLogic, record, false);
				replayManager = new ReplayManager(gameCommander, gameLogic,record);
				gameLogic.gameEvents.onGameResultDecided += OnGameResultDecided;

				Location location = testLocation;
				ApplicationModel.location = location;
				ApplicationModel.difficulty = difficulty;

				// Unit types are looked up in the same order as the supplied progress entries, so
				// playerUnits and playerUnitsFixedProgress line up index by index.
				var list = new List<UnitType>();
				foreach(var p in units) {
					list.Add(Globals.Get().unitDatabase.GetUnitType(p.unitId));
				}
				ApplicationModel.playerUnits = list;
				ApplicationModel.playerUnitsFixedProgress = units;
				ApplicationModel.heroFixedProgress = heroProgress;

				var id = TeltaRex.Core.IdGenerator.GenerateId();
				var roundValues = new GameRoundValues(list, location, ApplicationModel.difficulty, globals.universe, TeltaRex.Core.SeedGenerator.GetSeed(), TeltaRex.Core.SeedGenerator.GetSeed(), true, false, id, null);

				gameLogic.StartLevel(roundValues);
				replayManager.OnStartLevel(location.level, roundValues);

				botManager = new BotManager(gameCommander, gameLogic);

				Bot bot = new TwoStepBot(gameLogic.playerBoard, gameLogic);
				botManager.StartBot(bot, Side.Player);

				// Each step advances the replay manager, then the bot, then the game logic; done
				// is set by OnGameResultDecided during these updates.
				while(!done && !abort) {
					StepLogic();
					step++;
					var now = Environment.TickCount;
					// The loop stops after 216000 steps (60*60*60) or once the elapsed TickCount
					// milliseconds exceed timeoutMs, whichever comes first; a run stopped before
					// any result was decided is logged by Done as UNFINISHED.
					if (step > (60 * 60*60) || now - startTime > timeoutMs) {
						abort = true;
						SPLogger.LogError("BOT LEVEL PLAYER TIMEOUT ("+timeoutMs+"s)");
					}
				}
				result.endTurn = gameLogic.GetTurn();

				// Unsubscribes once the loop has ended, so later events from this game logic no
				// longer write into the result.
				gameLogic.gameEvents.onGameResultDecided -= OnGameResultDecided;
				Done();

				if (validateReplay) {
					var val = new ReplayValidator2();
					var res = val.Validate(record);
					result.validationSuccess = res;
				}

				result.replay = record;
				globals.soundManager.SetHeadlessMode(false);
			}

			return result;
		}

		private void OnGameResultDecided(GameEndData data) {
			result.gameResult = data;
			done = true;
		}

		private void Done() {
			int doneTime = Environment.TickCount;
			int delta = doneTime - startTime;
			SPLogger.LogDebug("Botrun done in " + delta +"ms. result: "+(result.gameResult != null ? (result.gameResult.IsVictory() ? "WIN" : "LOSS") :"UNFINISHED"));
		}

		private void StepLogic() {
			replayManager.FixedUpdate();
			// A false return from the bot sets abort only after this step's game logic update has
			// already been applied.
			bool ok = botManager.FixedUpdate();
			gameLogic.FixedUpdate();

			if (!ok) {
				abort = true;
				SPLogger.LogError("Bot level player aborted, bot stopped working");
			}
		}
	}
}
