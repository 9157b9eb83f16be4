/*
 * Each test runs the game much as a player would and checks what that leaves behind. It opens a
 * fresh GameWorld (new temp data folder, engine and script statics reset) and boots straight into
 * the World scene. The player's state is then set through progression and cheat calls, and menus
 * are driven by calling their button handlers while EngineHost runs frames. The asserts read that
 * state back, along with the game events written to the persistent queue file. A listener collects
 * every Error and Exception the game logs, and each test ends by requiring that list to be empty.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using landetor;
using landetor.Assets.Source.Ui;
using landetor.Content;
using landetor.Game;
using landetor.GameLogic;
using landetor.GameLogic.Board.Unit;
using landetor.GameLogic.Data;
using landetor.Menu;
using landetor.UserProgress;
using Newtonsoft.Json.Linq;
using TeltaRex.Core;
using UnityEngine;
using Xunit;

namespace Landetor.Tests.Game
{
    /// <summary>
    /// The player's state as each menu job changes it, from the world map a boot opens, and the game event
    /// each queues for the server (no server answers, so the events stay in the queue file) or, offline, the answer
    /// the mock sender gives at once.
    /// </summary>
    public class ProgressionTests
    {
        /// <summary>
        /// Filled by the listener that Start adds; xUnit creates a new instance of the class for
        /// each test, so every test begins with an empty list.
        /// </summary>
        private readonly List<string> log = new List<string>();
        /// <summary>
        /// Set only by Start; every helper below reads it, so a test must call Start before using
        /// them.
        /// </summary>
        private GameWorld world;

        /// <summary>
        /// Returns the booted world so that a test can write using (Start()) and have the world
        /// disposed, which removes the data folder and clears the environment variables.
        /// </summary>
        private GameWorld Start(string server = null)
        {
            world = server == null ? new GameWorld() : new GameWorld(server);
            // Subscribed before Boot so that errors raised while the World scene loads are caught
            // too; warnings and plain logs are ignored.
            Application.logMessageReceived += (message, stackTrace, type) =>
            {
                if (type == LogType.Exception || type == LogType.Error) log.Add(type + ": " + message + Environment.NewLine + stackTrace);
            };
            // World is booted in place of the default Loader scene, and 60 frames are run so the
            // world map exists before a test looks it up.
            return world.Boot("World", 60);
        }

        private void NoExceptionLogged()
        {
            // The joined messages and stack traces become the failure text, so one failed assert
            // shows every logged error.
            Assert.True(log.Count == 0, string.Join(Environment.NewLine, log));
        }

        private UserProgression Player
        {
            get { return world.Globals.userProgression; }
        }

        private MenuSystems Menus
        {
            get { return world.Globals.menuSystems; }
        }

        private Location Location(string id)
        {
            return world.Globals.universe.GetLocation(id);
        }

        private UnitType Unit(string id)
        {
            return world.Globals.unitDatabase.GetUnitType(id);
        }

        /// <summary>
        /// Energy refills over time, so it is read at the current client time; the tests compare
        /// readings taken before and after a step.
        /// </summary>
        private int Energy()
        {
            return Player.energyProgression.GetCurrentEnergy(TimeManager.CurrentClientTimeUtc());
        }

        private int Amount(string itemId)
        {
            return Player.itemProgression.GetAmountOf(itemId);
        }

        /// <summary>
        /// The game events waiting in the queue file for the server (the player has no user id without a server).
        /// </summary>
        private List<JObject> Queued(string type)
        {
            // The queue file in Application.persistentDataPath lives inside this test's temp data
            // folder, so events from other tests never appear.
            string file = world.PersistentFile("_game_event_queue.json");
            // No file means nothing has been queued yet, and an empty list lets Assert.Empty pass.
            if (!File.Exists(file)) return new List<JObject>();
            // Returns each matching event's eventData in file order; tests use Single when exactly
            // one event is expected and Last when earlier events of the same type may exist.
            return JObject.Parse(File.ReadAllText(file))["gameEvents"]
                .Where(e => (string)e["gameEventType"] == type).Select(e => (JObject)e["eventData"]).ToList();
        }

        /// <summary>
        /// Owned units in the lineup, as the debug menu's summon cheat and a lineup change give them.
        /// </summary>
        private void Own(params string[] unitIds)
        {
            foreach (string unitId in unitIds)
            {
                // The unit is owned before the lineup change on the next line, because
                // UpdateLineup refuses a unit that isn't owned (see
                // UnitChangesThatCannotBePaidAreRefused).
                Player.unitProgression.Cheat_SummonUnit(unitId);
                // The unit goes into the lineup slot of its own element, so owning two units of
                // one element leaves only the last in that slot.
                Player.unitProgression.UpdateLineup(Unit(unitId).data.element, unitId);
            }
        }

        /// <summary>
        /// The pre-game menu a tap on the location's marker opens; the player looks at it for two seconds (or the
        /// frames given).
        /// </summary>
        private PreGameMenu OpenPreGame(string locationId, Difficulty? difficulty = null, int frames = 120)
        {
            // Looked up by GameObject name, so this only works while the World scene is loaded.
            var worldMap = GameObject.Find("WorldMap").GetComponent<WorldMap>();
            // Without a difficulty the world map picks one itself; for a location already won this
            // is the heroic one, as the raid test shows.
            if (difficulty == null) worldMap.StartLevel(Location(locationId));
            else worldMap.StartLevel(Location(locationId), difficulty.Value);
            // 120 frames is the two seconds named in the summary; fewer frames leave the menu
            // still sliding in.
            EngineHost.RunFrames(frames);
            Assert.True(Menus.PreGameMenu.IsOpen());
            return Menus.PreGameMenu;
        }

        /// <summary>
        /// Play, then the level scene until the battle waits for the player's first move.
        /// </summary>
        private landetor.GameLogic.GameLogic Play(PreGameMenu preGameMenu)
        {
            preGameMenu.OnPlay();
            // Waits up to 300 frames for the level scene's Main object; the assert fails the test
            // if it never appears.
            Assert.True(EngineHost.RunUntil(() => GameObject.Find("Main") != null, 300));
            var main = GameObject.Find("Main").GetComponent<Main>();
            // Then waits up to 600 more frames until the battle stops in WaitForInput, so dev keys
            // and board changes that follow hit a running game.
            Assert.True(EngineHost.RunUntil(() => main.GetGame() != null && main.GetGame().GetState() == GameState.State.WaitForInput, 600));
            return main.GetGame();
        }

        /// <summary>
        /// A dev key of the battle (InputController acts when it is let go), with Shift held if asked.
        /// </summary>
        private static void DevKey(KeyCode key, bool shift = false)
        {
            // Shift goes down before the key and comes up only after the key's release frame, so
            // it is still held when InputController acts.
            if (shift) EngineHost.PressKey(KeyCode.LeftShift);
            EngineHost.PressKey(key);
            EngineHost.RunFrame();
            EngineHost.ReleaseKey(key);
            EngineHost.RunFrame();
            if (shift) EngineHost.ReleaseKey(KeyCode.LeftShift);
            // 30 extra frames let whatever the key started (win, defeat, showing locations) reach
            // its menus.
            EngineHost.RunFrames(30);
        }

        /// <summary>
        /// After a win: taps through the chest opening (summoning a unit whose stones it completes, then closing its
        /// profile), closes the level-up screen, and continues from the summary back to the world map. True if the
        /// level-up screen was shown.
        /// </summary>
        private bool ContinueAfterVictory()
        {
            // Set on any frame where the level-up menu is open; the loop may pass through that
            // state more than once.
            bool leveledUp = false;
            // Screens can appear in different orders, so each frame checks all of them and answers
            // whichever is showing, until the summary menu becomes active or 3000 frames pass.
            Assert.True(EngineHost.RunUntil(() =>
            {
                if (Menus.LootOpeningMenu.gameObject.activeSelf) Menus.LootOpeningMenu.UserTap();
                // A visible summon button means the chest finished a unit's stones; otherwise a
                // profile that is open and showing is closed, so it never blocks the next screen.
                if (Menus.UnitProfileMenu.summonButton.gameObject.activeInHierarchy) Menus.UnitProfileMenu.OnSummonButton();
                else if (Menus.UnitProfileMenu.IsOpen() && Menus.UnitProfileMenu.uiGroup.activeInHierarchy) Menus.UnitProfileMenu.OnBackButton();
                if (Menus.LevelUpMenu.IsOpen())
                {
                    // the level-up dialog over it is closed with its close button
                    var dialog = Menus.canvasTransform.GetComponentsInChildren<TutorialPopupPopup>().FirstOrDefault();
                    if (dialog != null && dialog.closeButton.gameObject.activeInHierarchy) dialog.closeButton.onClick.Invoke();
                    leveledUp = true;
                    Menus.LevelUpMenu.OnDismiss();
                }
                // Stopping here leaves the summary open for the Continue call below.
                return Menus.PostGameMenu.gameObject.activeSelf;
            }, 3000));
            Menus.PostGameMenu.Continue();
            // Continue loads the World scene again; the 30 frames after it let the map and any
            // tutorial popup settle.
            Assert.True(EngineHost.RunUntil(() => EngineHost.ActiveSceneName == "World", 300));
            EngineHost.RunFrames(30);
            return leveledUp;
        }

        // ---- 7: energy ----

        [Fact]
        public void PlayingALocationSpendsItsEnergyWhichComesBackOverTime()
        {
            using (Start())
            {
                Own("unit_red");
                // Completing location_01 opens location_02, as the win test later checks through
                // canStart.
                Player.userProgressionData.SetLocationCompleted(Location("location_01"), Difficulty.Easy);

                // Play is tapped while the menu still slides in: it slides out again before the level loads.
                Play(OpenPreGame("location_02", frames: 18));
                // Read after the level has loaded, so the energy checks below are relative to the
                // moment the start was paid.
                DateTime now = TimeManager.CurrentClientTimeUtc();

                Assert.Equal(Location("location_02").GetExperimentLevel().levelBackground.levelScene, EngineHost.ActiveSceneName);
                // Full energy is 30 and a start costs 3: 30 − 3 = 27, one point back within five
                // minutes, and full again within an hour.
                Assert.Equal(27, Player.energyProgression.GetCurrentEnergy(now));
                Assert.Equal(28, Player.energyProgression.GetCurrentEnergy(now.AddMinutes(5)));
                Assert.Equal(30, Player.energyProgression.GetCurrentEnergy(now.AddHours(1)));
                JObject start = Queued("START_LOCATION").Single();
                Assert.Equal("location_02", (string)start["locationId"]);
                Assert.Equal("EASY", (string)start["difficulty"]);
                // The seed is sent even with no server answering; the test only checks that it is
                // present.
                Assert.NotNull((int?)start["offlineGameplaySeed"]);
                Assert.True(Player.locationProgression.IsLocationStartedBefore(Location("location_02")));
                NoExceptionLogged();
            }
        }

        [Fact]
        public void TooLittleEnergyRefusesThePlay()
        {
            using (Start())
            {
                Own("unit_red");
                Player.userProgressionData.SetLocationCompleted(Location("location_01"), Difficulty.Easy);
                // Two points is below the 3 a start of location_02 costs in the other tests.
                Player.userProgressionData.energyStatus.SetEnergy(TimeManager.CurrentClientTimeUtc(), 2);
                PreGameMenu preGameMenu = OpenPreGame("location_02");

                preGameMenu.OnPlay();
                EngineHost.RunFrames(60);

                Assert.Equal("World", EngineHost.ActiveSceneName);
                Assert.True(preGameMenu.IsOpen());
                Assert.Equal(2, Energy());
                // A refused play queues nothing and records no start.
                Assert.Empty(Queued("START_LOCATION"));
                Assert.False(Player.locationProgression.IsLocationStartedBefore(Location("location_02")));
                NoExceptionLogged();
            }
        }

        [Fact]
        public void EnergyIsGivenBackWhenTheServerRefusesTheStart()
        {
            // The server is told to refuse START_LOCATION events; using blocks end in reverse
            // order, so the world is disposed before the server.
            using (var server = new TestServer("--RefuseGameEvents", "START_LOCATION"))
            using (Start(server.Url))
            {
                var services = world.Globals.gameServices;
                // Waits until the client is connected and has sent its boot events, so the only
                // event sent later is this start.
                Assert.True(EngineHost.RunUntil(() => services.IsConnected() && services.GetGameEventQueueSize() == 0, 600, 2));
                Own("unit_red");
                Player.userProgressionData.SetLocationCompleted(Location("location_01"), Difficulty.Easy);
                Player.userProgressionData.SetLocationCompleted(Location("location_02"), Difficulty.Easy);
                Player.heroProgression.Cheat_ChangeExperience(100);
                int energy = Energy();
                PreGameMenu preGameMenu = OpenPreGame("location_02", Difficulty.Medium);

                // A heroic (raidable) difficulty is started online: the energy goes at once, the level waits for the server.
                preGameMenu.OnPlay();
                // Checked before any frame runs: the cost is taken at the moment of the tap, not
                // after the server answers.
                Assert.Equal(energy - 3, Energy());
                // The queue empties once the server has answered, and here the answer is a
                // refusal.
                Assert.True(EngineHost.RunUntil(() => services.GetGameEventQueueSize() == 0, 600, 2));
                EngineHost.RunFrames(30);

                // After the refusal the 3 points are back, and the player is still on the world
                // map with the menu open.
                Assert.Equal(energy, Energy());
                Assert.Equal("World", EngineHost.ActiveSceneName);
                Assert.True(preGameMenu.IsOpen());
                // The refused start is not kept as a start.
                Assert.False(Player.locationProgression.IsLocationStartedBefore(Location("location_02")));
                NoExceptionLogged();
            }
        }

        [Fact]
        public void TheAiBattleIsPlayedFromItsMarkerOnceDevLocationsAreShown()
        {
            using (Start())
            {
                Own("unit_red", "unit_yellow", "unit_green");
                Player.userProgressionData.SetLocationCompleted(Location("location_01"), Difficulty.Easy);
                // The D dev key makes hidden dev locations visible, including the AI battle marker
                // found next.
                DevKey(KeyCode.D);

                var marker = GameObject.Find("marker_ai").GetComponent<LocationMarkerHolder>();
                Assert.True(marker.locationMarker.gameObject.activeSelf);
                GameObject.Find("WorldMap").GetComponent<WorldMap>().StartLevel(marker.location);
                EngineHost.RunFrames(120);

                // Reached through the marker's own location rather than by id, proving the marker
                // leads to the AI battle level.
                Assert.True(Play(Menus.PreGameMenu).gameRoundValues.level.data.aiBattle);
                NoExceptionLogged();
            }
        }

        // ---- 8: after a game ----

        [Fact]
        public void WinningALocationGivesItsRewardsAndOpensTheNextOne()
        {
            using (Start())
            {
                Own("unit_red", "unit_yellow");
                // location_01 needs no completed location before it, so no extra setup is needed.
                Play(OpenPreGame("location_01"));

                // Shift+W wins with the hero 20 xp short of the next level, so this win levels up.
                DevKey(KeyCode.W, shift: true);
                // True means the level-up menu was shown during the loop.
                Assert.True(ContinueAfterVictory());
                // The level-up dialog, closed with its close button, gives way to the world tutorial that follows (once the
                // prompt to upgrade a unit is dismissed, when the chest gave enough stones for one).
                if (Menus.NavigationPrompt.gameObject.activeSelf)
                {
                    Menus.NavigationPrompt.OnDismiss();
                    EngineHost.RunFrames(30);
                }
                // Exactly one tutorial popup may remain, and its text must be the collection
                // prompt.
                Assert.Equal(new[] { "Open your collection." }, Menus.canvasTransform.GetComponentsInChildren<TutorialPopupPopup>().Select(popup => popup.message.text));

                Assert.True(Player.locationProgression.HasCompletedOnce(Location("location_01"), Difficulty.Easy));
                Assert.Equal(2, Player.heroProgression.GetPlayerLevel());
                Assert.Equal(80 + 20 + 30, Player.heroProgression.GetPlayerXp());
                Assert.Equal(5, Amount("item_hc"));
                Assert.Equal(2, Amount("item_raid_ticket"));
                Assert.True(Amount("item_gold") >= 20);
                // Null means the loot was handed out at once; none is waiting in the reward inbox.
                Assert.Null(Player.rewardInboxProgression.PopNextDelayedLoot());
                Assert.True(Player.locationStateResolver.GetLocationState(Location("location_02")).canStart);
                JObject complete = Queued("COMPLETE_LOCATION").Single();
                // Both events carry the same gameRoundId, tying the completion to the start of the
                // same round.
                Assert.Equal((string)Queued("START_LOCATION").Single()["gameRoundId"], (string)complete["gameRoundId"]);
                Assert.Equal("WIN", (string)complete["levelPlayData"]["levelEndReason"]);
                Assert.NotNull((int?)complete["lootData"]["offlineRewardSeed"]);
                NoExceptionLogged();
            }
        }

        // ---- 9: play on after a defeat ----

        [Fact]
        public void PlayingOnAfterADefeatSpendsDiamondsAndRevivesTheGame()
        {
            using (Start())
            {
                Own("unit_red", "unit_green");
                Player.userProgressionData.SetLocationCompleted(Location("location_01"), Difficulty.Easy);
                Player.itemProgression.Cheat_AddItem("item_hc", 8);
                landetor.GameLogic.GameLogic game = Play(OpenPreGame("location_02"));
                // The E dev key loses the battle, which opens the end-game swipe offering to play
                // on.
                DevKey(KeyCode.E);
                Assert.True(Menus.EndGameSwipe.IsOpen());

                Menus.EndGameSwipe.PlayOn();
                EngineHost.RunFrames(30);

                Assert.False(Menus.EndGameSwipe.IsOpen());
                Assert.True(game.IsGameRunning());
                Assert.True(game.playerBoard.GetHp() > 0);
                // 8 diamonds before and 3 after: playing on cost 5.
                Assert.Equal(3, Amount("item_hc"));
                Assert.Equal("product_play_on", (string)Queued("PURCHASE_PRODUCT").Single()["productId"]);
                // The revived game hasn't ended, so no failure has been queued.
                Assert.Empty(Queued("FAIL_LOCATION"));

                // An enemy killed after the revive still counts.
                int killed = game.gameStats.playerStats.numUnitsKilled;
                // Kills the first enemy on the board directly, to check that the kill counter
                // still counts after the revive.
                game.enemyBoard.unitGrid.GetAllUnits()[0].Kill();
                Assert.Equal(killed + 1, game.gameStats.playerStats.numUnitsKilled);
                NoExceptionLogged();
            }
        }

        [Fact]
        public void WithTooFewDiamondsThePlayOnIsRefusedAndTheDefeatStands()
        {
            using (Start())
            {
                Own("unit_red", "unit_green");
                Player.userProgressionData.SetLocationCompleted(Location("location_01"), Difficulty.Easy);
                // Four diamonds, one fewer than the 5 a play-on took in the test above.
                Player.itemProgression.Cheat_AddItem("item_hc", 4);
                landetor.GameLogic.GameLogic game = Play(OpenPreGame("location_02"));
                DevKey(KeyCode.E);

                Menus.EndGameSwipe.PlayOn();
                EngineHost.RunFrames(10);

                Assert.True(Menus.MessagePopup.gameObject.activeSelf);
                Assert.True(Menus.EndGameSwipe.IsOpen());
                // The refusal leaves the game in its defeat sequence; the swipe stays open so the
                // player can still choose to end.
                Assert.Equal(GameState.State.DefeatSequence, game.GetState());
                Assert.Equal(4, Amount("item_hc"));
                Assert.Empty(Queued("PURCHASE_PRODUCT"));

                // Ending the game is what turns the defeat into a FAIL_LOCATION event and the
                // level-failed menu.
                Menus.EndGameSwipe.EndGame();
                EngineHost.RunFrames(30);

                Assert.True(Menus.LevelFailedMenu.IsOpen());
                Assert.False(Player.locationProgression.IsLocationCompletedOnce(Location("location_02")));
                Assert.Equal("LOSE", (string)Queued("FAIL_LOCATION").Single()["levelPlayData"]["levelEndReason"]);
                NoExceptionLogged();
            }
        }

        // ---- 10: raids ----

        [Fact]
        public void ARaidOfACompletedLocationGivesItsLootAtOnceOffline()
        {
            using (Start())
            {
                world.Globals.settings.SetDontSync(true);
                // Noon on the server: inside the raid scheduler's open hours.
                TimeManager.SetServerTime(DateTime.UtcNow.Date.AddHours(12), DateTime.UtcNow);
                // Three units, both locations completed, 100 xp, two raid tickets and 3 diamonds
                // make up what a raid and a restart use below.
                Own("unit_red", "unit_yellow", "unit_green");
                Player.userProgressionData.SetLocationCompleted(Location("location_01"), Difficulty.Easy);
                Player.userProgressionData.SetLocationCompleted(Location("location_02"), Difficulty.Easy);
                Player.userProgressionData.SetLocationCompleted(Location("location_02"), Difficulty.Medium);
                Player.heroProgression.Cheat_ChangeExperience(100);
                Player.itemProgression.Cheat_AddItem("item_raid_ticket", 2);
                Player.itemProgression.Cheat_AddItem("item_hc", 3);
                int energy = Energy();
                int xp = Player.heroProgression.GetPlayerXp();
                // The won location starts again: its menu picks the heroic difficulty, and Play and Raid answer.
                PreGameMenu preGameMenu = OpenPreGame("location_02");
                Assert.True(preGameMenu.playButton.button.interactable);
                Assert.True(preGameMenu.raidButton.button.interactable);

                // The mock answers at once; the count is read before a frame runs, since outside the raid scheduler's open
                // hours the menu's next frame resets it.
                preGameMenu.OnRaidButton();
                // The same raidState object is read again after frames run, so later asserts see
                // the changes the menu makes to it.
                var raidState = Player.locationProgression.GetLocationProgress(Location("location_02")).raidState;
                Assert.Equal(1, raidState.numRaids);
                // The loot is shown at once; the menu comes back after it.
                Assert.True(EngineHost.RunUntil(() => Menus.LootOpeningMenu.gameObject.activeSelf, 60));
                Assert.True(EngineHost.RunUntil(() =>
                {
                    if (Menus.LootOpeningMenu.gameObject.activeSelf) Menus.LootOpeningMenu.UserTap();
                    return preGameMenu.IsOpen();
                }, 3000));

                Assert.True(raidState.raidedOnce);
                Assert.Equal(1, Amount("item_raid_ticket"));
                // The raid costs 3 energy, like a start, gives 30 xp, and takes one of the two
                // tickets.
                Assert.Equal(energy - 3, Energy());
                Assert.Equal(xp + 30, Player.heroProgression.GetPlayerXp());
                Assert.True(Amount("item_gold") >= 30);

                // Restarting clears the raid count and takes the 3 diamonds added above.
                preGameMenu.OnRestartRaidButton();

                Assert.Equal(0, raidState.numRaids);
                Assert.Equal(1, raidState.numRestarts);
                Assert.Equal(0, Amount("item_hc"));
                // Offline, the mock sender answered the raid, so nothing was left in the queue
                // file.
                Assert.Empty(Queued("RAID_LOCATION"));
                NoExceptionLogged();
            }
        }

        [Fact]
        public void ARaidWaitsForTheServerWithItsCostPaid()
        {
            using (Start())
            {
                Own("unit_red");
                // Unlike the raid test above, only location_02 Medium is completed and the mock
                // sender isn't used, so the raid goes to the queue and waits for a server.
                Player.userProgressionData.SetLocationCompleted(Location("location_02"), Difficulty.Medium);
                Player.heroProgression.Cheat_ChangeExperience(100);
                Player.itemProgression.Cheat_AddItem("item_raid_ticket", 1);
                int energy = Energy();
                PreGameMenu preGameMenu = OpenPreGame("location_02", Difficulty.Medium);

                preGameMenu.OnRaidButton();
                EngineHost.RunFrames(30);

                // The queued raid names the location and difficulty; the ticket and energy are
                // already spent before any answer.
                JObject raid = Queued("RAID_LOCATION").Single();
                Assert.Equal("location_02", (string)raid["locationId"]);
                Assert.Equal("MEDIUM", (string)raid["difficulty"]);
                Assert.Equal(0, Amount("item_raid_ticket"));
                Assert.Equal(energy - 3, Energy());
                // No raid state is stored until the server answers.
                Assert.Null(Player.locationProgression.GetLocationProgress(Location("location_02")).raidState);
                NoExceptionLogged();
            }
        }

        [Fact]
        public void RaidsAndRestartsThatCannotBePaidAreRefused()
        {
            using (Start())
            {
                Own("unit_red");
                Player.userProgressionData.SetLocationCompleted(Location("location_02"), Difficulty.Medium);
                Player.heroProgression.Cheat_ChangeExperience(100);
                int energy = Energy();
                PreGameMenu preGameMenu = OpenPreGame("location_02", Difficulty.Medium);

                // With no tickets both buttons are refused, so energy is untouched and nothing is
                // queued.
                preGameMenu.OnRaidButton();
                preGameMenu.OnRestartRaidButton();
                EngineHost.RunFrames(10);

                Assert.Equal(energy, Energy());
                Assert.Empty(Queued("RAID_LOCATION"));
                Assert.Empty(Queued("PURCHASE_PRODUCT"));
                // Called directly to read the reason: with full energy and no ticket, the result
                // is NotEnoughRaidTickets.
                Assert.Equal(RaidProgression.RaidLocationResult.NotEnoughRaidTickets,
                    Player.raidProgression.RaidLocation(Location("location_02"), Difficulty.Medium, false, (xp, failure) => { }));
                Player.itemProgression.Cheat_AddItem("item_raid_ticket", 1);
                // With a ticket but only 2 energy, below the raid's cost of 3, the reason becomes
                // NotEnoughEnergy.
                Player.userProgressionData.energyStatus.SetEnergy(TimeManager.CurrentClientTimeUtc(), 2);
                Assert.Equal(RaidProgression.RaidLocationResult.NotEnoughEnergy,
                    Player.raidProgression.RaidLocation(Location("location_02"), Difficulty.Medium, false, (xp, failure) => { }));
                // A refused raid leaves the ticket in place.
                Assert.Equal(1, Amount("item_raid_ticket"));
                // With no raid recorded and no diamonds, the restart returns false.
                Assert.False(Player.raidProgression.RestartRaid(Location("location_02"), error => { }));
                NoExceptionLogged();
            }
        }

        // ---- 11-15: units ----

        [Fact]
        public void SummoningAUnitSpendsItsStones()
        {
            using (Start())
            {
                Player.itemProgression.Cheat_AddItem("stone_green", 12);
                UnitProfileMenu profile = Menus.UnitProfileMenu;
                profile.Show(Unit("unit_green"));
                EngineHost.RunFrames(10);

                profile.OnSummonButton();
                EngineHost.RunFrames(60);

                Assert.True(Player.unitProgression.HasUnlockedUnit(Unit("unit_green")));
                // 12 − 2 = 10 stones spent, the summon price that
                // UnitChangesThatCannotBePaidAreRefused relies on.
                Assert.Equal(2, Amount("stone_green"));
                Assert.Equal("stone_green", (string)Queued("UNLOCK_UNIT_SUMMON_STONE").Single()["itemId"]);
                // Only the first-time-experience units go into the lineup when summoned.
                Assert.Null(Player.unitProgression.GetUnitInLineup(UnitElement.GREEN));
                NoExceptionLogged();
            }
        }

        [Fact]
        public void FillingARuneSlotSpendsShardsAndGold()
        {
            using (Start())
            {
                Own("unit_red");
                Player.itemProgression.Cheat_AddItem("stone_red", 3);
                Player.itemProgression.Cheat_AddItem("item_gold", 10);
                UnitProfileMenu profile = Menus.UnitProfileMenu;
                profile.Show(Unit("unit_red"));
                EngineHost.RunFrames(10);

                // The profile's first rune slot, on screen; its card offers "apply" for the slot's price.
                RuneHolder slot = profile.GetComponentsInChildren<RuneHolder>(true)[0];
                Assert.True(slot.gameObject.activeInHierarchy);
                slot.button.onClick.Invoke();
                Menus.ItemCardPopup.applyButton.button.onClick.Invoke();
                EngineHost.RunFrames(10);

                // Slot 0 is filled at a price of 3 red stones and 10 gold, which uses up exactly
                // what was added.
                Assert.Equal(new List<int> { 0 }, Player.unitProgression.GetUnitProgress("unit_red").filledRuneSlots);
                Assert.Equal(0, Amount("stone_red"));
                Assert.Equal(0, Amount("item_gold"));
                JObject rune = Queued("SET_RUNE").Single();
                Assert.Equal("unit_red", (string)rune["unitId"]);
                Assert.Equal(0, (int)rune["runeSlotPosition"]);
                NoExceptionLogged();
            }
        }

        [Fact]
        public void TrainingRanksAUnitUpAndGoldSkipsTheWait()
        {
            using (Start())
            {
                Own("unit_red");
                Player.itemProgression.Cheat_AddItem("stone_red", 6);
                // 20 gold pays for the two rune slots at 10 each, 200 for skipping the training,
                // and the last 100 is spent by the time the rank is checked.
                Player.itemProgression.Cheat_AddItem("item_gold", 20 + 200 + 100);
                // Filling both slots uses the 6 stones; a unit with its slots filled can be
                // trained.
                Player.unitProgression.FillRuneSlotOnUnit(Unit("unit_red"), 0);
                Player.unitProgression.FillRuneSlotOnUnit(Unit("unit_red"), 1);
                UnitProfileMenu profile = Menus.UnitProfileMenu;
                profile.Show(Unit("unit_red"));
                EngineHost.RunFrames(10);
                var unit = Player.unitProgression.GetUnitProgress("unit_red");

                profile.OnTrainButton();
                Assert.NotNull(unit.trainStart);
                // One minute of training left costs 200 gold to skip.
                profile.OnPurchaseTrainingButton();
                // 300 − 200 = 100 gold left after paying to skip.
                Assert.Equal(100, Amount("item_gold"));
                profile.OnCompleteTrainingButton();
                // 200 frames let the completed training be applied and its event queued.
                EngineHost.RunFrames(200);

                Assert.Equal(1, unit.rank);
                Assert.Null(unit.trainStart);
                // Ranking up empties the filled rune slots, so the next rank starts with none.
                Assert.Empty(unit.filledRuneSlots);
                Assert.Equal(0, Amount("item_gold"));
                Assert.Single(Queued("START_TRAIN_UNIT"));
                Assert.Equal("unit_red", (string)Queued("COMPLETE_TRAIN_UNIT").Single()["unitId"]);
                NoExceptionLogged();
            }
        }

        [Fact]
        public void ApplyingAStatueUsesItUp()
        {
            using (Start())
            {
                Own("unit_red");
                Player.itemProgression.Cheat_AddItem("statue_might", 1);
                UnitProfileMenu profile = Menus.UnitProfileMenu;
                profile.Show(Unit("unit_red"));
                EngineHost.RunFrames(10);

                // The empty left slot, on screen, opens the statue picker, which lists the statue owned.
                StatueHolder left = profile.GetComponentsInChildren<StatueHolder>(true)[0];
                Assert.True(left.gameObject.activeInHierarchy);
                left.button.onClick.Invoke();
                var picker = profile.GetComponentInChildren<SelectItemView>(true);
                // The picker's first icon is the only statue owned, so a tap on it applies
                // statue_might.
                picker.itemGrid.GetChild(0).GetComponent<ItemIcon>().button.onClick.Invoke();
                EngineHost.RunFrames(10);

                // Statues are stored in an array indexed by the StatueSlot value.
                Assert.Equal("statue_might", Player.unitProgression.GetUnitProgress("unit_red").statues[(int)StatueSlot.Left]);
                Assert.Equal(0, Amount("statue_might"));
                JObject statue = Queued("SET_STATUE").Single();
                Assert.Equal("statue_might", (string)statue["itemId"]);
                Assert.Equal("Left", (string)statue["statueSlot"]);
                NoExceptionLogged();
            }
        }

        [Fact]
        public void ChoosingAUnitForAnEmptySlotSetsTheLineup()
        {
            using (Start())
            {
                Own("unit_red");
                Player.unitProgression.Cheat_SummonUnit("unit_green");
                Player.userProgressionData.SetLocationCompleted(Location("location_01"), Difficulty.Easy);
                PreGameMenu preGameMenu = OpenPreGame("location_02");

                Transform slots = preGameMenu.unitCards.unitCardsGrid.transform;
                // Single finds the one lineup slot of GREEN element and throws if there is none or
                // more than one.
                Enumerable.Range(0, slots.childCount).Select(i => slots.GetChild(i).GetComponent<UnitSlot>())
                    .Single(slot => slot.GetUnitElement() == UnitElement.GREEN).OnClicked();
                // The first card in the selection grid must be the green unit summoned above.
                var choice = preGameMenu.unitSelectMenu.unitView.unitCardsGrid.transform.GetChild(0).GetComponent<UnitCard>();
                Assert.Equal("unit_green", choice.unitType.data.id);
                choice.OnClicked();

                Assert.Equal(Unit("unit_green"), Player.unitProgression.GetUnitInLineup(UnitElement.GREEN));
                Assert.False(preGameMenu.unitSelectMenu.IsOpen());
                // Last takes the newest lineup event, because Own may have queued one for the red
                // unit first.
                JObject lineup = Queued("UPDATE_LINEUP").Last();
                Assert.Equal("GREEN", (string)lineup["unitElement"]);
                Assert.Equal("unit_green", (string)lineup["unitId"]);
                NoExceptionLogged();
            }
        }

        [Fact]
        public void UnitChangesThatCannotBePaidAreRefused()
        {
            using (Start())
            {
                Own("unit_red");
                Player.itemProgression.Cheat_AddItem("stone_green", 9);
                Player.itemProgression.Cheat_AddItem("stone_red", 6);
                UnitProfileMenu profile = Menus.UnitProfileMenu;
                UnitType red = Unit("unit_red");

                // Nine stones don't summon a unit that needs ten.
                profile.Show(Unit("unit_green"));
                // Nine stones are one short of the ten needed, so nothing is spent.
                profile.OnSummonButton();
                Assert.False(Player.unitProgression.HasUnlockedUnit(Unit("unit_green")));
                Assert.Equal(9, Amount("stone_green"));

                // No gold for the slot; then a slot filled once can't be filled again.
                Assert.False(Player.unitProgression.FillRuneSlotOnUnit(red, 0));
                Player.itemProgression.Cheat_AddItem("item_gold", 20);
                Assert.True(Player.unitProgression.FillRuneSlotOnUnit(red, 0));
                // A filled slot refuses a second fill, so after these three calls only one slot's
                // price has been paid.
                Assert.False(Player.unitProgression.FillRuneSlotOnUnit(red, 0));
                Assert.Equal(3, Amount("stone_red"));
                Assert.Equal(10, Amount("item_gold"));

                // Skipping the training time is refused without the gold, and the training goes on.
                Assert.True(Player.unitProgression.FillRuneSlotOnUnit(red, 1));
                profile.Show(red);
                EngineHost.RunFrames(10);
                profile.OnTrainButton();
                profile.OnPurchaseTrainingButton();
                Assert.NotNull(Player.unitProgression.GetUnitProgress("unit_red").trainStart);
                // The start time is still within the last minute, so the refused skip didn't move
                // the training along.
                Assert.True(Player.unitProgression.GetUnitProgress("unit_red").trainStart > TimeManager.CurrentClientTimeUtc().AddMinutes(-1));

                // A statue not owned, and a unit not owned in the lineup.
                Assert.False(Player.unitProgression.ApplyStatue("unit_red", StatueSlot.Left, "statue_might"));
                Assert.False(Player.unitProgression.UpdateLineup(UnitElement.GREEN, "unit_green"));

                Assert.Empty(Queued("UNLOCK_UNIT_SUMMON_STONE").Where(e => (string)e["unitId"] == "unit_green"));
                // Two SET_RUNE events: one for each successful fill; refused fills queue nothing.
                Assert.Equal(2, Queued("SET_RUNE").Count);
                Assert.Empty(Queued("SET_STATUE"));
                Assert.Empty(Queued("UPDATE_LINEUP").Where(e => (string)e["unitElement"] == "GREEN"));
                NoExceptionLogged();
            }
        }
    }
}
