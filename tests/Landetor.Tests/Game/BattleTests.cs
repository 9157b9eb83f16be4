using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using landetor;
using landetor.Game;
using landetor.Game.Events;
using landetor.GameLogic;
using landetor.GameLogic.Core;
using landetor.GameLogic.Replay;
using landetor.Game.Tutorial;
using Newtonsoft.Json.Linq;
using TeltaRex.Core.SaveLoading;
using UnityEngine;
using Xunit;
using Board = landetor.GameLogic.Board.Board;
using Unit = landetor.GameLogic.Board.Unit.Unit;

namespace Landetor.Tests.Game
{
    /// <summary>
    /// A level played from its start: a player past the intro on the world map starts the first location, and the
    /// moves go in as the player's clicks make them (GameCommander) or as the bot makes them.
    /// </summary>
    public class BattleTests
    {
        private readonly List<string> exceptions = new List<string>();
        private readonly List<string> logged = new List<string>();

        // A fixed seed, since a new round's seed differs on every start. Seed 169's win picks the unit in the middle
        // column's last row, in front of the hero's reinforce object.
        [Theory]
        [InlineData(169, false)]
        [InlineData(2, true)]
        public void AUserPlaysABattleWithTheMouseToAWinAndALoss(int seed, bool passOnly)
        {
            using (var world = Start(seed))
            {
                Main main = MainOf();
                GameEndData end = PlayToTheEnd(main, passOnly, byMouse: true);

                List<GameAction> moves = Field<ReplayData>(main, "replayData").record;
                Assert.NotNull(end);
                Assert.Equal(!passOnly, end.IsVictory());
                Assert.Equal(0, passOnly ? end.playerHpLeft : end.enemyHpLeft);
                Assert.Equal(!passOnly, moves.Any(a => a.type == GameActionType.Drop));
                Assert.Equal(passOnly, moves.Any(a => a.type == GameActionType.EndTurn));
                Assert.Contains(moves, a => a.type == GameActionType.Reinforce);
                Assert.NotNull(end.enemiesKilledLoot);
                if (passOnly)
                {
                    world.Globals.menuSystems.EndGameSwipe.EndGame();
                    EngineHost.RunFrames(10);
                }
                Assert.NotEmpty(Queued(world, passOnly ? "FAIL_LOCATION" : "COMPLETE_LOCATION"));
                // Every unit the spawner picked was allowed.
                Assert.DoesNotContain(logged, w => w.StartsWith("Could not pick a random unit"));
                Assert.Empty(exceptions);
            }
        }

        [Fact]
        public void AMatchingMoveMakesAChargingUnitThatAttacksTheEnemy()
        {
            using (var world = Start(1))
            {
                Main main = MainOf();
                GameLogic game = main.GetGame();
                int units = game.playerBoard.unitGrid.GetAllUnits().Count;
                int enemyHp = game.enemyBoard.GetHp();

                Assert.True(PlayerMove(game, Field<GameCommander>(main, "gameCommander"), onlyMatching: true));
                Assert.True(EngineHost.RunUntil(() => game.IsStable(), 600));

                Unit charging = game.playerBoard.unitGrid.GetAllUnits().Single(u => u.IsChargingAttack());
                Assert.Equal(units - 2, game.playerBoard.unitGrid.GetAllUnits().Count);
                Assert.Equal(1, game.gameStats.numMatches);
                // Charging units move to the front row.
                Assert.Equal(0, charging.GetPosition().y);

                // Once its countdown is over it attacks: the enemy loses units or hp.
                Assert.True(PassTurns(main, charging.unitState.stats.attackDelay + 1));
                Assert.True(game.enemyBoard.GetHp() < enemyHp || game.gameStats.playerStats.numUnitsKilled > 0);

                // The enemy's attacks made room on the player's board: the reinforce button fills it.
                Assert.True(PassTurns(main, 10, () => game.GetNumberOfReinforcements(Side.Player) > 0));
                int reinforcements = game.GetNumberOfReinforcements(Side.Player);
                int spawned = 0;
                game.gameEvents.onUnitSpawned += unit => spawned++;
                world.Globals.menuSystems.GameHud.DoReinforce();
                Assert.True(EngineHost.RunUntil(() => game.IsStable(), 600));
                Assert.Equal(1, game.gameStats.numReinforcements);
                Assert.Equal(reinforcements, spawned);
                Assert.Empty(exceptions);
            }
        }

        [Fact]
        public void TheHerosSpellFromTheHudSpendsManaOnTheEnemy()
        {
            using (var world = Start(5))
            {
                GameLogic game = MainOf().GetGame();
                int enemyUnits = game.enemyBoard.unitGrid.GetAllUnits().Count;
                // A fills the hero's mana (a developer key).
                PressKey(KeyCode.A);
                int mana = game.GetMana(Side.Player);
                Assert.True(game.CanPlayerCastSpell(0));

                var hud = world.Globals.menuSystems.GameHud;
                hud.GetType().GetMethod("OnHeroAbilityClicked", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(hud, new object[] { 0 });
                Assert.True(EngineHost.RunUntil(() => game.IsStable(), 600));

                Assert.Equal(mana - game.gameRoundValues.heroStats.skills[0].manaCost, game.GetMana(Side.Player));
                Assert.Equal(1, game.gameStats.numSpells);
                Assert.True(game.enemyBoard.unitGrid.GetAllUnits().Count < enemyUnits);
                Assert.Empty(exceptions);
            }
        }

        [Fact]
        public void TheSameSeedAndMovesGiveTheSameEndAndAChangedMoveFailsValidation()
        {
            using (Start(11))
            {
                Main main = MainOf();
                Board board = main.GetGame().playerBoard;
                Dictionary<int, int> columnOf = board.unitGrid.GetAllUnits().ToDictionary(u => u.id, u => u.GetPosition().x);
                var freeSlots = new List<Vector2i>();
                for (int x = 0; x < board.unitGrid.size.x; x++)
                {
                    Vector2i slot;
                    if (board.GetFirstEmptySlotInColumnThatCanFitUnit(x, null, false, out slot)) freeSlots.Add(slot);
                }
                GameEndData end = PlayToTheEnd(main);
                ReplayData record = Copy(Field<ReplayData>(main, "replayData"));

                var validator = new ReplayValidator2();
                Assert.True(validator.Validate(record));
                GameEndData replayed = Field<GameEndData>(validator, "result");
                Assert.Equal(end.IsVictory(), replayed.IsVictory());
                Assert.Equal(end.playerHpLeft, replayed.playerHpLeft);
                Assert.Equal(end.enemyHpLeft, replayed.enemyHpLeft);

                // The first unit picked up is dropped in another column.
                GameAction drop = record.record.First(a => a.type == GameActionType.Drop);
                int pickedColumn = columnOf[record.record.First(a => a.type == GameActionType.Select).value];
                drop.target = freeSlots.First(slot => slot.x != drop.target.x && slot.x != pickedColumn);
                Assert.False(new ReplayValidator2().Validate(record));
                Assert.Empty(exceptions);
            }
        }

        // On this seed the replay, played faster than the battle was, has a unit's last move settle before the delay after
        // the match before it is over; the recording settled after it.
        [Fact]
        public void InstantReplayRunsTheRecordedBattleAgainToTheSameEnd()
        {
            using (var world = Start(1038, firstLocationCompleted: true))
            {
                Main main = MainOf();
                GameEndData end = PlayToTheEnd(main);
                int moves = Field<ReplayData>(main, "replayData").record.Count;

                GameEndData again = null;
                main.GetGame().gameEvents.onGameResultDecided += data => again = data;
                PressKey(KeyCode.Alpha4);
                // Watched at four times the speed.
                PressKey(KeyCode.Period);
                PressKey(KeyCode.Period);
                Assert.True(EngineHost.RunUntil(() => again != null, 20000));
                Assert.Equal(moves, main.GetReplayManager().currentStep);
                Assert.False(main.GetReplayManager().DidSnapshotsFail());
                Assert.Equal(end.playerHpLeft, again.playerHpLeft);
                Assert.Equal(end.enemyHpLeft, again.enemyHpLeft);
                Assert.True(File.Exists(world.PersistentFile("Replays/latestlevel.json")));
                Assert.Empty(exceptions);
            }
        }

        [Fact]
        public void ABattleWithTwoReinforcementsInARowReplaysToItsRecordedSnapshots()
        {
            // The engine's own random is pinned, for the live battle and for the replay, so the run is the same each time.
            UnityEngine.Random.InitState(1);
            using (Start(12))
            {
                Main main = MainOf();
                PlayToTheEnd(main, byMouse: true);
                ReplayData record = Copy(Field<ReplayData>(main, "replayData"));

                UnityEngine.Random.InitState(2);
                Assert.True(new ReplayValidator2().Validate(record));
                Assert.True(record.record.Skip(1).Where((action, i) => action.type == GameActionType.Reinforce && record.record[i].type == GameActionType.Reinforce).Any());
                Assert.Empty(exceptions);
            }
        }

        [Fact]
        public void TheReplayValidatorScenePlaysARecordedReplayHeadless()
        {
            using (var world = Start(7, difficulty: Difficulty.Hard))
            {
                GameEndData end = PlayToTheEnd(MainOf());
                ReplayData record = Field<ReplayData>(MainOf(), "replayData");
                // The player puts on a helmet after the battle; the recording keeps the hero as it went in.
                world.Globals.userProgression.userProgressionData.AddItem("equip_helmet", 1);
                Assert.True(world.Globals.userProgression.heroProgression.ApplyEquipment(world.Globals.itemDatabase.GetItem("equip_helmet")));
                // The developer puts the recording where the validator reads it; the player has won the location since.
                SaveLoad.SaveJson("Replays/playback.json", record);
                world.Globals.userProgression.locationProgression.Cheat_SetLocationStartedAndCompleted(world.Globals.universe.GetLocation("location_01"), Difficulty.Easy);

                var results = new List<string>();
                world.Restart("ReplayValidator", frames: 1);
                Application.logMessageReceived += (condition, stack, type) =>
                {
                    if (condition.StartsWith("result: ")) results.Add(condition);
                };
                GameEndData validated = Field<GameEndData>(GameObject.Find("ReplayValidator").GetComponent<ReplayValidator>(), "result");
                Assert.Equal((end.IsVictory(), end.playerHpLeft, end.enemyHpLeft), (validated.IsVictory(), validated.playerHpLeft, validated.enemyHpLeft));

                // R validates the same file again with ReplayValidator2.
                PressKey(KeyCode.R);
                Assert.Equal(new[] { end.IsVictory() ? "result: WIN" : "result: LOSS" }, results);

                // A recording whose first pick-up is dropped back on its own cell pauses itself; the scene still ends.
                GameAction pickUp = record.record.First(a => a.type == GameActionType.Select);
                record.record.Insert(record.record.IndexOf(pickUp) + 1, new GameAction(Side.Player, GameActionType.Drop, pickUp.target));
                SaveLoad.SaveJson("Replays/playback.json", record);
                Assert.True(System.Threading.Tasks.Task.Run(() => world.Restart("ReplayValidator", frames: 1)).Wait(TimeSpan.FromMinutes(1)));

                // An empty recording has no start state: nothing is played, and no replay is left active.
                SaveLoad.SaveJson("Replays/playback.json", new ReplayData());
                world.Restart("ReplayValidator", frames: 1);
                Assert.Null(ApplicationModel.activeReplay);
                Assert.Empty(exceptions);
            }
        }

        // A new player's first level, where Delete is not unlocked yet, and the same level for a player who has won it, on
        // a seed where a unit the bot planned to pick up or delete is gone by the time that step is played.
        [Theory]
        [InlineData(3, false)]
        [InlineData(1002, true)]
        public void TheBotPlaysThePlayersSideToTheEnd(int seed, bool firstLocationCompleted)
        {
            using (var world = Start(seed, firstLocationCompleted: firstLocationCompleted))
            {
                Main main = MainOf();
                int refusedSelects = 0;
                TutorialEvents.onInvalidMove += (selectableType, attacking) => refusedSelects++;
                world.Globals.menuSystems.IngameMenu.Bot();
                GameEndData end = PlayToTheEnd(main, byBot: true);

                Assert.NotNull(end);
                // The bot plans with the matches the game makes, so the game takes each of its moves.
                Assert.Equal(0, refusedSelects);
                Assert.DoesNotContain(logged, w => w.StartsWith("Dropping a unit"));
                List<GameAction> moves = Field<ReplayData>(main, "replayData").record;
                Assert.Contains(moves, a => a.type == GameActionType.Drop);
                // Each drop follows the pick-up of its unit, a fresh plan's too.
                Assert.All(Enumerable.Range(1, moves.Count - 1).Where(i => moves[i].type == GameActionType.Drop),
                    i => Assert.Equal(GameActionType.Select, moves[i - 1].type));
                Assert.All(moves, a => Assert.Equal(Side.Player, a.side));
                Assert.Empty(exceptions);
            }
        }

        [Fact]
        public void InAnAiBattleTheBotPlaysTheEnemySide()
        {
            using (Start(4, "location_ai", firstLocationCompleted: true))
            {
                Main main = MainOf();
                // Played at four times the speed.
                PressKey(KeyCode.Period);
                PressKey(KeyCode.Period);
                GameEndData end = PlayToTheEnd(main, maxFrames: 8000);

                Assert.NotNull(end);
                List<GameAction> moves = Field<ReplayData>(main, "replayData").record;
                Assert.Contains(moves, a => a.side == Side.Enemy && a.type == GameActionType.Drop);
                Assert.Contains(moves, a => a.side == Side.Player);
                Assert.Empty(exceptions);
            }
        }

        [Fact]
        public void TheLevelEditorChangesTheBoardAndTheWavesInMemory()
        {
            using (Start(5))
            {
                Main main = MainOf();
                PressKey(KeyCode.F8);
                EngineHost.RunFrames(10);
                GameLogic game = main.GetGame();
                LevelEditorState editor = main.GetEditorState();
                Assert.True(editor.enabled);
                Assert.Equal(GameState.State.Editor, game.GetState());
                List<landetor.GameLogic.Board.Definition.Wave> waves = game.level.enemyGridDefinition.waves;
                Assert.Equal(waves[0].units_new[0].unitType, game.enemyBoard.GetUnit(0, 0).type);

                // A click on the enemy's first slot selects it; D deletes its unit from the board and the wave.
                editor.EditorSelect(main.GetGameViews().enemyBoardView.unitSlotViews[0][0].gameObject);
                PressKey(KeyCode.D);
                Assert.Null(game.enemyBoard.GetUnit(0, 0));
                Assert.Null(waves[0].units_new[0]);

                // C copies the next slot's unit, and V pastes it where the arrow key moved the selection.
                PressKey(KeyCode.RightArrow);
                PressKey(KeyCode.C);
                PressKey(KeyCode.LeftArrow);
                PressKey(KeyCode.V);
                Assert.Equal(waves[0].units_new[1].unitType, waves[0].units_new[0].unitType);
                Assert.Equal(waves[0].units_new[1].unitType, game.enemyBoard.GetUnit(0, 0).type);

                // X shows the next wave, Z the edited first one again.
                PressKey(KeyCode.X);
                Assert.Equal(1, game.GetTurn());
                Assert.Null(game.enemyBoard.GetUnit(0, 0));
                PressKey(KeyCode.Z);
                Assert.Equal(waves[0].units_new[1].unitType, game.enemyBoard.GetUnit(0, 0).type);
                Assert.Empty(exceptions);
            }
        }

        [Fact]
        public void TheUnitPlaygroundPlaysItsMatchToAttackSequence()
        {
            using (GameWorld world = Watched(new GameWorld()).Boot("UnitPlayground", frames: 120))
            {
                var playground = GameObject.Find("UnitPlayground").GetComponent<UnitPlayground>();
                GameLogic game = MainOf().GetGame();
                playground.SetConfig(new UnitPlaygroundConfig
                {
                    unitType = world.Globals.unitDatabase.GetUnitType("unit_red"),
                    sequence = UnitPlaygroundConfig.PlaygroundSequence.MatchToAttack,
                    enemySetup = UnitPlaygroundConfig.PlaygroundEnemySetup.None
                });
                EngineHost.RunFrames(60);
                Unit charging = game.playerBoard.unitGrid.GetAllUnits().Single();
                Assert.True(charging.IsChargingAttack());
                int delay = charging.unitState.stats.attackDelay;

                playground.Go();
                Assert.True(EngineHost.RunUntil(() => game.GetTurn() == 1 && game.IsStable(), 600));
                Assert.Equal(delay - 1, charging.unitState.stats.attackDelay);
                Assert.Empty(exceptions);
            }
        }

        // A new player's first level, where only column matches are unlocked, and the same level for a player who has won
        // it, where the bot also deletes.
        [Theory]
        [InlineData(false, 3)]
        [InlineData(true, 10)]
        public void TheGameTesterPlaysALevelWithTheBotAndReportsTheResults(bool firstLocationCompleted, int runs)
        {
            using (GameWorld world = Watched(new GameWorld()).Boot("GameTesterComponent", frames: 1))
            {
                var tester = GameObject.Find("GameTesterComponent").GetComponent<GameTesterComponent>();
                Globals globals = Globals.Get();
                Location location = globals.universe.standardLocations.firstLocation;
                if (firstLocationCompleted)
                {
                    globals.userProgression.locationProgression.Cheat_SetLocationStartedAndCompleted(location, Difficulty.Easy);
                }
                // For each run, whether its recording dropped a unit on a taken slot (its plan was made for another board).
                var droppedOnATakenSlot = new List<bool>();
                bool dropped = false;
                Application.logMessageReceived += (condition, stack, type) =>
                {
                    dropped |= condition.StartsWith("Dropping a unit");
                    if (condition.StartsWith("Botrun done")) droppedOnATakenSlot.Add(dropped);
                    if (condition.StartsWith("Botrun done") || condition.StartsWith("Validate done")) dropped = false;
                };
                List<UnitType> lineup = globals.userProgression.unitProgression.GetUnitLineup(location.GetExperimentLevel().playerUnitColors);
                foreach (UnitType unit in lineup)
                {
                    globals.userProgression.unitProgression.Cheat_SummonUnit(unit.data.id);
                }
                // As the developer sets it up in the inspector.
                tester.config = new GameTesterConfig
                {
                    numRuns = runs,
                    timeoutMs = 20000,
                    testLocation = location,
                    difficulty = Difficulty.Easy,
                    units = lineup.Select(u => globals.userProgression.unitProgression.GetUnitProgress(u.data.id)).ToList(),
                    heroProgress = globals.userProgression.heroProgression.GetHeroProgress(),
                    validateReplay = true
                };

                tester.Go();
                EngineHost.RunFrames(2);

                GameTesterResults results = tester.results;
                Assert.Equal(runs, results.results.Count);
                List<GameEndData> ended = results.results.Where(r => r.gameResult != null).Select(r => r.gameResult).ToList();
                // Every run finishes, but one where the bot is left with no move (every unit charging): it ends no turns.
                Assert.Equal(results.results.Count - logged.Count(e => e.StartsWith("WHAT, no possible moves?")), ended.Count);
                Assert.Equal(100, results.winPercent + results.losePercent);
                Assert.Equal(ended.Count(e => e.IsVictory()) * 100 / ended.Count, results.winPercent);
                Assert.All(results.results, r => Assert.NotEmpty(r.replay.record));
                // Every run's replay validates, but one whose recording dropped a unit on a taken slot: the replay makes that
                // same drop, and the game pauses a replay there.
                Assert.All(Enumerable.Range(0, runs), i => Assert.True(results.results[i].validationSuccess || droppedOnATakenSlot[i]));
                Assert.Empty(exceptions);
            }
        }

        // ---------------------------------------------------------------- helpers

        /// <summary>
        /// Boots a player who is past the intro onto the world map and starts the first location (or the one given) with
        /// that gameplay seed, as the world map does once START_LOCATION has given the seeds.
        /// </summary>
        private GameWorld Start(int seed, string locationId = null, bool firstLocationCompleted = false, Difficulty difficulty = Difficulty.Easy)
        {
            GameWorld world = Watched(new GameWorld()).Boot("World", frames: 30);
            Globals globals = world.Globals;
            Location location = globals.universe.standardLocations.firstLocation;
            if (firstLocationCompleted)
            {
                globals.userProgression.locationProgression.Cheat_SetLocationStartedAndCompleted(location, Difficulty.Easy);
            }
            if (locationId != null)
            {
                location = globals.universe.locations.First(l => l.id == locationId);
            }
            // Past the intro: the lineup's units are summoned, as the intro's first summons give them.
            foreach (UnitType unit in globals.userProgression.unitProgression.GetUnitLineup(location.GetExperimentLevel().playerUnitColors))
            {
                globals.userProgression.unitProgression.Cheat_SummonUnit(unit.data.id);
            }
            List<UnitType> units = globals.userProgression.unitProgression.GetUnitLineup(location.GetExperimentLevel().playerUnitColors);
            Main.LoadLevel(location, null, difficulty, units, "round-" + seed, seed, seed);
            EngineHost.RunUntil(() => GameObject.Find("Main") && MainOf().GetGame() != null && MainOf().GetGame().IsStable(), 600);
            return world;
        }

        /// <summary>
        /// Collects the exceptions, warnings and errors the game logs from now on.
        /// </summary>
        private GameWorld Watched(GameWorld world)
        {
            Application.logMessageReceived += (condition, stack, type) =>
            {
                if (type == LogType.Exception) exceptions.Add(condition + "\n" + stack);
                if (type == LogType.Warning || type == LogType.Error) logged.Add(condition);
            };
            return world;
        }

        private static Main MainOf()
        {
            return GameObject.Find("Main").GetComponent<Main>();
        }

        private static T Field<T>(object owner, string name)
        {
            return (T)owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
        }

        /// <summary>
        /// Plays the player's side until the result is decided and the level has ended: a move that matches if the
        /// board has one, else any move, else the end-turn button. Tutorial popups are closed as the player taps them.
        /// byMouse: the moves and the reinforce object's clicks go through EngineHost's mouse, the end turn through the HUD.
        /// </summary>
        private static GameEndData PlayToTheEnd(Main main, bool passOnly = false, bool byBot = false, int maxFrames = 20000, bool byMouse = false)
        {
            GameLogic game = main.GetGame();
            GameEndData end = null;
            game.gameEvents.onGameResultDecided += data => end = data;
            var commander = Field<GameCommander>(main, "gameCommander");
            int readyFrames = 0;
            for (int frame = 0; frame < maxFrames && !(end != null && (game.GetState() == GameState.State.GameEnded || game.GetState() == GameState.State.DefeatSequence)); frame++)
            {
                EngineHost.RunFrame();
                CloseTutorialPopups(main);
                // The player answers a few frames after the boards have settled.
                readyFrames = game.AcceptsUserInput(Side.Player) && game.IsStable() ? readyFrames + 1 : 0;
                if (byBot)
                {
                    // The bot, turned on once, plays the player's side.
                }
                else if (readyFrames >= 3 && byMouse && game.CanPressReinforce())
                {
                    // The reinforce object at the player's hero, clicked.
                    BoxCollider reinforce = main.GetGameViews().playerBoardView.GetBaselinePresenter().GetHero().reinforcementCollider;
                    Click(main, reinforce.transform.TransformPoint(reinforce.center));
                }
                else if (readyFrames >= 3 && (passOnly || !PlayerMove(game, commander, byMouse: byMouse)))
                {
                    if (byMouse)
                    {
                        // The HUD's end-turn button, and OK on the popup that asks to be sure.
                        Globals.Get().menuSystems.GameHud.ResetMoves();
                        Globals.Get().menuSystems.MessagePopup.OnOk();
                    }
                    else
                    {
                        commander.EndTurn(Side.Player);
                    }
                }
            }
            return end;
        }

        /// <summary>
        /// One move as the mouse makes it: press on the last unit of a column (select), drag over another column
        /// (the target slot) and release there (drop).
        /// </summary>
        private static bool PlayerMove(GameLogic game, GameCommander commander, bool onlyMatching = false, bool byMouse = false)
        {
            Board board = game.playerBoard;
            for (int pass = 0; pass < (onlyMatching ? 1 : 2); pass++)
            {
                for (int x = 0; x < board.unitGrid.size.x; x++)
                {
                    Unit unit = board.GetLastUnitInColumn(x);
                    if (!unit || !unit.IsSelectable())
                    {
                        continue;
                    }
                    for (int tx = 0; tx < board.unitGrid.size.x; tx++)
                    {
                        Vector2i slot;
                        if (tx == x || !board.GetFirstEmptySlotInColumnThatCanFitUnit(tx, unit, false, out slot)
                            || (pass == 0 && !game.GetMatcher().WillMatchAfterMove(board, unit.GetPosition(), slot)))
                        {
                            continue;
                        }
                        if (byMouse)
                        {
                            Click(MainOf(), SlotPosition(unit.GetPosition()), SlotPosition(slot));
                            return true;
                        }
                        commander.Select(unit.id, Side.Player);
                        game.UpdateSelectionTarget(true, slot);
                        commander.DropUnit(board.selection.targetUnitGridSlot.position, Side.Player);
                        return true;
                    }
                }
            }
            return false;
        }

        private static Vector3 SlotPosition(Vector2i slot)
        {
            return MainOf().GetGameViews().playerBoardView.GetUnitSlotView(slot).gameObject.transform.position;
        }

        /// <summary>
        /// The mouse through EngineHost, where the game camera shows the world point: pressed there, dragged to the
        /// other point if one is given, and released.
        /// </summary>
        private static void Click(Main main, Vector3 at, Vector3? dragTo = null)
        {
            EngineHost.SetMousePosition(main.gameCamera.WorldToScreenPoint(at));
            EngineHost.PressMouseButton(0);
            EngineHost.RunFrame();
            if (dragTo != null)
            {
                EngineHost.SetMousePosition(main.gameCamera.WorldToScreenPoint(dragTo.Value));
                EngineHost.RunFrame();
            }
            EngineHost.ReleaseMouseButton(0);
            EngineHost.RunFrame();
        }

        private static void CloseTutorialPopups(Main main)
        {
            object tutorialManager = Field<object>(main, "tutorialManager");
            Component container = tutorialManager == null ? null : Field<Component>(tutorialManager, "tutorialContainer");
            // The menus' popups too: the world map's daily quest popup is still open in the level.
            var popups = Globals.Get().menuSystems.canvasTransform.GetComponentsInChildren<landetor.Assets.Source.Ui.TutorialPopupPopup>();
            foreach (var popup in container ? popups.Concat(container.GetComponentsInChildren<landetor.Assets.Source.Ui.TutorialPopupPopup>()) : popups)
            {
                if (popup.closeButton && popup.closeButton.gameObject.activeInHierarchy)
                {
                    popup.closeButton.onClick.Invoke();
                }
            }
        }

        /// <summary>
        /// The recording as it is saved and read back (Replays/*.json).
        /// </summary>
        private static ReplayData Copy(ReplayData record)
        {
            return Newtonsoft.Json.JsonConvert.DeserializeObject<ReplayData>(Newtonsoft.Json.JsonConvert.SerializeObject(record));
        }

        /// <summary>
        /// The end-turn button, pressed for the given number of player turns or, with until, until that holds when
        /// the player can act.
        /// </summary>
        private static bool PassTurns(Main main, int turns, Func<bool> until = null)
        {
            GameLogic game = main.GetGame();
            var commander = Field<GameCommander>(main, "gameCommander");
            int lastTurn = game.GetTurn() + turns;
            return EngineHost.RunUntil(() =>
            {
                bool canAct = game.AcceptsUserInput(Side.Player) && game.IsStable();
                if (canAct && until != null && until()) return true;
                if (canAct) commander.EndTurn(Side.Player);
                return until == null && (game.GetTurn() >= lastTurn || !game.IsGameRunning());
            }, 6000);
        }

        private static void PressKey(KeyCode key)
        {
            EngineHost.PressKey(key);
            EngineHost.RunFrame();
            EngineHost.ReleaseKey(key);
            EngineHost.RunFrame();
        }

        private static List<JObject> Queued(GameWorld world, string type)
        {
            string file = world.PersistentFile("_game_event_queue.json");
            if (!File.Exists(file)) return new List<JObject>();
            return JObject.Parse(File.ReadAllText(file))["gameEvents"]
                .Where(e => (string)e["gameEventType"] == type).Select(e => (JObject)e["eventData"]).ToList();
        }
    }
}
