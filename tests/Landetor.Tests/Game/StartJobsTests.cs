/*
 * Runs the game end to end in a test host. Each test boots a GameWorld into a first scene, calls
 * the same handlers a player's taps or keys would, steps frames through EngineHost until a
 * condition holds, and then checks progression, saved settings, scene names and logged messages.
 * Listen feeds every Unity log message into the shared log list, and NoExceptionLogged fails the
 * test on any exception in it. Boot and Restart hook Listen again on each start. Cheat helpers put
 * progression into mid-game states, such as the starter units summoned or locations won, and
 * TapUntil plays the player by tapping at intervals while it polls.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using I2.Loc;
using landetor;
using landetor.Assets.Source.Ui;
using landetor.Content;
using landetor.Game;
using landetor.GameLogic;
using landetor.GameLogic.Board.Unit;
using landetor.Menu;
using landetor.UserProgress;
using landetor.UserProgress.Data;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Landetor.Tests.Game
{
    /// <summary>
    /// The jobs that run from the start (notes/jobs.md): 4 intro, 5 world map, 36 settings, 37 language,
    /// 38 local notifications, 39 debug menu. Each boots as the Player does and calls what the player's tap calls.
    /// </summary>
    public class StartJobsTests
    {
        /// <summary>
        /// Holds one line per Unity log message, in the form "Type: message". Entries are kept
        /// across every boot and restart of a test and are only removed by an explicit Clear.
        /// </summary>
        private readonly List<string> log = new List<string>();

        private void Listen()
        {
            // The LogType name comes first, so entries read "Log: ...", "Error: ..." or
            // "Exception: ...". The tests match on those prefixes, and only exceptions get their
            // stack trace appended.
            Application.logMessageReceived += (message, stackTrace, type) => log.Add(type + ": " + message + (type == LogType.Exception ? Environment.NewLine + stackTrace : ""));
        }

        private void NoExceptionLogged()
        {
            // Only LogType.Exception entries match this prefix, so errors and warnings do not fail
            // a test here. The assertion message joins the matches, stack traces included, so a
            // failure shows them.
            string[] exceptions = log.Where(line => line.StartsWith("Exception")).ToArray();
            Assert.True(exceptions.Length == 0, string.Join(Environment.NewLine, exceptions));
        }

        private GameWorld Boot(string firstScene = "Loader", GameWorld world = null)
        {
            // Null builds a fresh world with no server. Tests that need a backend pass a world
            // built from a TestServer's Url.
            world = world ?? new GameWorld();
            // Listen is hooked before world.Boot, so messages logged while the first scene loads
            // are captured too.
            Listen();
            return world.Boot(firstScene);
        }

        private void Restart(GameWorld world, string firstScene = "Loader")
        {
            // Reboots the same world, with its persistent files, into firstScene, and then hooks
            // Listen again for the new run.
            world.Restart(firstScene);
            Listen();
        }

        /// <summary>
        /// A new player whose intro experiment is set to the story intro, started again into it.
        /// </summary>
        private GameWorld BootIntro1(GameWorld world = null)
        {
            world = Boot(world: world);
            // Setting the override after the first boot and then restarting lets the loader pick
            // the intro again with it; the Intro1 tests then expect Intro_01 instead of the
            // default Intro_02.
            world.Globals.settings.SetExperimentOverride(ExperimentId.Intro, 0);
            Restart(world);
            return world;
        }

        private static JObject SavedSettings(GameWorld world)
        {
            // Reads the settings file straight from the world's persistent folder, so the tests
            // check what was written to disk and not just in-memory state.
            return JObject.Parse(File.ReadAllText(world.PersistentFile("settings.json")));
        }

        /// <summary>
        /// The player taps what the screen offers, twice a second: a popup's close button, the summon button, the unit
        /// profile's back button, else the screen (which opens the chest).
        /// </summary>
        private static bool TapUntil(MenuSystems menus, Func<bool> done, float seconds)
        {
            // The frame count is local to each call, so taps come on frames 30, 60, 90 and so on.
            // With seconds * 60 as the frame budget, that is two taps per simulated second.
            int frame = 0;
            return EngineHost.RunUntil(() =>
            {
                // For example, seconds = 2 gives a budget of 120 frames and taps on frames 30, 60,
                // 90 and 120. Done is checked on every frame, right after any tap.
                if (++frame % 30 == 0)
                {
                    Tap(menus);
                }
                // The cast truncates, so 0.1 seconds gives 6 frames. The result is whatever
                // RunUntil reports, and the tests assert it is true.
                return done();
            }, (int)(seconds * 60));
        }

        private static void Tap(MenuSystems menus)
        {
            // One tap does at most one thing, in priority order: a tutorial popup's close button,
            // the unit profile's Summon, its Back, and then the loot menu's tap. If nothing
            // matches, the tap does nothing.
            UnitProfileMenu profile = menus.UnitProfileMenu;
            // A close button is found by scanning every Button under the canvas for one whose
            // parent holds a TutorialPopupPopup with that very button as its closeButton.
            Button close = menus.canvasTransform.GetComponentsInChildren<Button>()
                .FirstOrDefault(button => button.transform.parent.GetComponents<TutorialPopupPopup>().Any(popup => popup.closeButton == button));
            if (close != null)
            {
                close.onClick.Invoke();
            }
            else if (profile.gameObject.activeInHierarchy && profile.summonButton.gameObject.activeInHierarchy)
            {
                profile.OnSummonButton();
            }
            else if (profile.IsOpen())
            {
                profile.OnBackButton();
            }
            else if (menus.LootOpeningMenu.gameObject.activeInHierarchy)
            {
                menus.LootOpeningMenu.UserTap();
            }
        }

        /// <summary>
        /// After the first win: the third unit slotted and the bonus location shown.
        /// </summary>
        private static UserProgression WinTheFirstLocationWithAThirdUnit(Globals globals)
        {
            // Starts from SummonAndWin, so the two starter units are in the lineup and location_01
            // is won. Then unit_green is summoned into the green slot and the bonus-level tutorial
            // is marked as shown.
            UserProgression progression = globals.userProgression;
            SummonAndWin(globals, "location_01");
            progression.unitProgression.Cheat_SummonUnit("unit_green");
            progression.unitProgression.UpdateLineup(UnitElement.GREEN, "unit_green");
            progression.ftueProgression.SetFirstBonusLevelTutorialShown();
            return progression;
        }

        private static bool TheFirstLevelRunsWithTheFirstTwoUnits(Globals globals)
        {
            // SequenceEqual depends on order, so the check passes only when the player units are
            // exactly starter unit 0 followed by starter unit 1.
            var units = new[] { globals.universe.playerStartState.GetUnit(0), globals.universe.playerStartState.GetUnit(1) };
            // A null activeReplay tells the real first level apart from the intro's replayed
            // battle, which shares the scene.
            return ApplicationModel.activeReplay == null && ApplicationModel.location == globals.universe.standardLocations.firstLocation
                && ApplicationModel.playerUnits != null && ApplicationModel.playerUnits.SequenceEqual(units);
        }

        private static void SummonAndWin(Globals globals, params string[] locationIds)
        {
            UserProgression progression = globals.userProgression;
            // Summons starter units 0 and 1 and puts each one into the lineup slot of its own
            // element.
            for (int i = 0; i < 2; i++)
            {
                UnitType unit = globals.universe.playerStartState.GetUnit(i);
                progression.unitProgression.Cheat_SummonUnit(unit.data.id);
                progression.unitProgression.UpdateLineup(unit.data.element, unit.data.id);
            }
            foreach (string locationId in locationIds)
            {
                // Each location is marked started and completed on Easy, in the order given, with
                // 10 frames after each one. With no ids, only the units are given.
                progression.locationProgression.Cheat_SetLocationStartedAndCompleted(globals.universe.GetLocation(locationId), Difficulty.Easy);
                EngineHost.RunFrames(10);
            }
        }

        [Fact]
        public void Intro2ReplaysTheBattleThenTheChestGivesTheFirstTwoUnitsAndTheFirstLevelStarts()
        {
            using (var world = Boot())
            {
                // With no experiment override, a fresh player lands in Intro_02.
                Assert.Equal("Intro_02", EngineHost.ActiveSceneName);
                Globals globals = world.Globals;

                // Taps for up to 60 simulated seconds, which is 3600 frames and at most 120 taps,
                // through the replay, the chest and both summons.
                Assert.True(TapUntil(globals.menuSystems, () => TheFirstLevelRunsWithTheFirstTwoUnits(globals), 60));
                Assert.Equal(2, globals.userProgression.unitProgression.GetAllUnlockedUnits().Count);
                Assert.True(globals.userProgression.ftueProgression.SummonedSecondUnit());
                // Two more seconds give the first level's game time to exist on the scene's Main.
                world.RunSeconds(2);
                Assert.NotNull(GameObject.Find("IntroMain2").GetComponent<IntroMain2>().main.GetGame());
                // Every recorded move of the cut scene fits the board it replays on.
                Assert.DoesNotContain(log, line => line.StartsWith("Error: Dropping a unit"));
                NoExceptionLogged();
            }
        }

        [Fact]
        public void Intro1ShowsTheStoryThenTheFirstTwoSummonsAndStartsTheFirstLevel()
        {
            using (var world = BootIntro1())
            {
                Assert.Equal("Intro_01", EngineHost.ActiveSceneName);
                Globals globals = world.Globals;
                // Main is fetched while the intro scene is loaded, so the test can check later
                // that the same object runs the first level.
                Main main = GameObject.Find("IntroMain").GetComponent<IntroMain>().main;
                // No battle runs under the story's dialogs: the scene's own one starts after the summons.
                Assert.False(globals.menuSystems.GameHud.gameObject.activeSelf);

                Assert.True(TapUntil(globals.menuSystems, () => TheFirstLevelRunsWithTheFirstTwoUnits(globals), 60));
                world.RunSeconds(2);
                Assert.True(main.gameObject.activeInHierarchy);
                Assert.NotNull(main.GetGame());
                Assert.Equal(2, globals.userProgression.userProgressionData.lineup.Count);
                NoExceptionLogged();
            }
        }

        // A build that plays every level online asks the server for the intro's level too: the level waits for the
        // server's round, and a refused start goes to the world.
        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void InAnOnlineBuildTheIntroStartsTheFirstLevelWithTheServersRoundOrGoesToTheWorld(bool refused)
        {
            // In the refused case, the server is started with arguments that make it refuse
            // START_LOCATION game events.
            using (var server = refused ? new TestServer("--RefuseGameEvents", "START_LOCATION") : new TestServer())
            using (var world = BootIntro1(new GameWorld(server.Url)))
            {
                // The flag is set after boot but before any tap, so only the intro's level start
                // sees the online-only build.
                world.Globals.buildSettings.onlineOnly = true;
                Main main = GameObject.Find("IntroMain").GetComponent<IntroMain>().main;

                if (refused)
                {
                    // A refused start must end in the World scene within 120 seconds of tapping.
                    Assert.True(TapUntil(world.Globals.menuSystems, () => EngineHost.ActiveSceneName == "World", 120));
                }
                else
                {
                    Assert.True(TapUntil(world.Globals.menuSystems, () => main.GetGame() != null, 120));
                    // An accepted start must carry the round id the server handed out.
                    Assert.False(string.IsNullOrEmpty(main.GetGame().gameRoundValues.gameRoundId));
                }
                NoExceptionLogged();
            }
        }

        [Fact]
        public void Intro1PlayedAgainAfterTheFirstSummonGivesNoStonesTwice()
        {
            using (var world = BootIntro1())
            {
                // Taps only until the first summon is recorded, so the run stops between the two
                // summons.
                Assert.True(TapUntil(world.Globals.menuSystems, () => world.Globals.userProgression.ftueProgression.SummonedFirstUnit(), 60));

                // The app is closed before the second summon: the next start plays the intro again.
                Restart(world);
                Assert.Equal("Intro_01", EngineHost.ActiveSceneName);
                Globals globals = world.Globals;
                Assert.True(TapUntil(globals.menuSystems, () => TheFirstLevelRunsWithTheFirstTwoUnits(globals), 60));
                // For each starter unit, no summoning stone of its experiment item may be left
                // over. Had the replayed intro handed out stones for the already summoned unit
                // again, one would remain here.
                for (int i = 0; i < 2; i++)
                {
                    Item stone = globals.itemDatabase.GetSummoningStone(globals.universe.playerStartState.GetUnit(i)).GetExperimentItem();
                    Assert.Equal(0, globals.userProgression.itemProgression.GetAmountOf(stone));
                }
                NoExceptionLogged();
            }
        }

        [Fact]
        public void TheFirstWinGivesTheThirdUnitWhichTheChestOpeningSummons()
        {
            using (var world = Boot())
            {
                Globals globals = world.Globals;
                MenuSystems menus = globals.menuSystems;
                Assert.True(TapUntil(menus, () => TheFirstLevelRunsWithTheFirstTwoUnits(globals), 60));
                Main main = GameObject.Find("IntroMain2").GetComponent<IntroMain2>().main;
                // Waits up to 600 frames for the level to accept input, so the W key press is not
                // lost.
                Assert.True(EngineHost.RunUntil(() => main.GetGame() != null && main.GetGame().GetState() == GameState.State.WaitForInput, 600));

                // W wins; the chest's stones of the unit location_02 needs fill its profile's bar, Summon, then back.
                EngineHost.PressKey(KeyCode.W);
                // Exactly one frame passes between press and release, so the key is seen as down
                // in one update.
                EngineHost.RunFrame();
                EngineHost.ReleaseKey(KeyCode.W);
                // Taps through the chest, the unit profile's Summon and Back until the post-game
                // menu shows.
                Assert.True(TapUntil(menus, () => menus.PostGameMenu.gameObject.activeSelf, 60));

                Assert.True(globals.userProgression.unitProgression.HasUnlockedUnit(globals.unitDatabase.GetUnitType("unit_green")));
                // Checks that the store tutorial is not in progress after this win.
                Assert.False(globals.userProgression.ftueProgression.InStoreTutorial());
                NoExceptionLogged();
            }
        }

        [Fact]
        public void TheWorldMapStartsTheLocationWithTheDifficultyAndLineupPicked()
        {
            using (var world = Boot())
            {
                // With both locations won and unit_green unlocked, the restart lands in World
                // rather than an intro.
                SummonAndWin(world.Globals, "location_01", "location_02");
                world.Globals.userProgression.unitProgression.Cheat_SummonUnit("unit_green");
                Restart(world);
                Assert.Equal("World", EngineHost.ActiveSceneName);
                MenuSystems menus = world.Globals.menuSystems;
                Location location = world.Globals.universe.GetLocation("location_02");

                // The location's marker, then the difficulty (a won location offers the hard one, which is played
                // online; the normal one is picked), then the green slot and the green unit, then Play.
                GameObject.Find("WorldMap").GetComponent<WorldMap>().StartLevel(location);
                world.RunSeconds(2);
                PreGameMenu preGame = menus.PreGameMenu;
                Assert.True(preGame.gameObject.activeSelf);
                // A won location comes up with the difficulty toggle on. The test turns it off and
                // then calls the handler itself, as the player's tap would.
                Assert.True(preGame.difficultyToggle.isOn);
                preGame.difficultyToggle.isOn = false;
                preGame.OnToggleDifficulty();
                // Single throws unless exactly one green slot, and below exactly one unit_green
                // card, is shown. This keeps the picks unambiguous.
                preGame.unitCards.unitCardsGrid.GetComponentsInChildren<UnitSlot>().Single(slot => slot.GetUnitElement() == UnitElement.GREEN).button.onClick.Invoke();
                preGame.unitSelectMenu.unitView.unitCardsGrid.GetComponentsInChildren<UnitCard>().Single(card => card.unitType.data.id == "unit_green").OnClicked();
                preGame.OnPlay();

                // Waits up to 300 frames for the scene named by the location's experiment level
                // background.
                Assert.True(EngineHost.RunUntil(() => EngineHost.ActiveSceneName == location.GetExperimentLevel().levelBackground.levelScene, 300));
                Assert.Same(location, ApplicationModel.location);
                // Easy is the normal difficulty that was picked; the lineup's green slot must also
                // now be saved as unit_green.
                Assert.Equal(Difficulty.Easy, ApplicationModel.difficulty);
                Assert.Contains(ApplicationModel.playerUnits, unit => unit.data.id == "unit_green");
                Assert.Equal("unit_green", world.Globals.userProgression.userProgressionData.lineup[UnitElement.GREEN]);
                NoExceptionLogged();
            }
        }

        [Fact]
        public void TheMapsTutorialsAreClosedAndLeadOnToTheNextLocation()
        {
            using (var world = Boot())
            {
                // After the first win with a third unit, the basics repeated.
                UserProgression progression = WinTheFirstLocationWithAThirdUnit(world.Globals);
                // Marking the basics as already repeated keeps that prompt out, so the daily quest
                // tutorial comes first when World starts directly.
                progression.ftueProgression.SetFtueProgressFlag(FtueProgressionData.Flags.RepeatBasicSkillsPlayed);
                Restart(world, "World");
                MenuSystems menus = world.Globals.menuSystems;
                // Matches the exact text of any Text under the canvas, so changed wording fails
                // these waits.
                Func<string, bool> showing = text => menus.canvasTransform.GetComponentsInChildren<Text>().Any(t => t.text == text);

                // The daily quest prompt is closed; the quest button shows the quests' info, closed too, and closes them.
                Assert.True(EngineHost.RunUntil(() => showing("Start a daily quest."), 120));
                // A two-second budget gives at most four taps to close the modal.
                Assert.True(TapUntil(menus, () => !menus.modalManager.IsModalVisible(), 2));
                // The first call opens the quests and their info, the taps close the info, and the
                // second call closes the quests.
                menus.TopBar.OnQuestsButton();
                Assert.True(EngineHost.RunUntil(() => showing("New daily quests come every day."), 120));
                Assert.True(TapUntil(menus, () => !showing("New daily quests come every day."), 2));
                menus.TopBar.OnQuestsButton();

                // Only after the quests are closed does the prompt toward the next location
                // appear.
                Assert.True(EngineHost.RunUntil(() => showing("Tap the next location to play it."), 120));
                world.RunSeconds(1);
                NoExceptionLogged();
            }
        }

        [Fact]
        public void ClosingTheRepeatBasicsPromptWithoutEnergyStartsNoLevel()
        {
            using (var world = Boot())
            {
                UserProgression progression = WinTheFirstLocationWithAThirdUnit(world.Globals);
                // The daily quest tutorial is marked started so the repeat-basics prompt comes up
                // instead. Energy is set to zero at the current client time and saved before the
                // restart, so the reloaded progression has none.
                progression.ftueProgression.SetDailyQuestTutorialStarted();
                progression.userProgressionData.energyStatus.SetEnergy(TeltaRex.Core.TimeManager.CurrentClientTimeUtc(), 0);
                progression.userProgressionData.Save();
                Restart(world, "World");
                MenuSystems menus = world.Globals.menuSystems;

                Func<bool> showingRepeat = () => menus.canvasTransform.GetComponentsInChildren<Text>().Any(t => t.text == "Let's go over the basics again.");
                Assert.True(EngineHost.RunUntil(showingRepeat, 120));
                // Closing the prompt is the tap that would otherwise lead into a level.
                Assert.True(TapUntil(menus, () => !showingRepeat(), 2));
                world.RunSeconds(1);
                // With no energy, the game must still be on the World map after a second.
                Assert.Equal("World", EngineHost.ActiveSceneName);
                NoExceptionLogged();
            }
        }

        [Fact]
        public void TheUnitPlaygroundSetsUpItsDefaultUnitAgainstEachEnemySetup()
        {
            // Boots straight into the playground scene instead of the loader.
            using (var world = Boot("UnitPlayground"))
            {
                var playground = GameObject.Find("UnitPlayground").GetComponent<UnitPlayground>();
                // The enemy board is read from the scene's Main game, which the playground configs
                // refill.
                landetor.GameLogic.Board.Board enemies = GameObject.Find("Main").GetComponent<Main>().GetGame().enemyBoard;

                // The inspector's first config: the default unit against a wall of small enemies and six more.
                playground.SetConfig(new UnitPlaygroundConfig { unitType = playground.defaultUnit, sequence = UnitPlaygroundConfig.PlaygroundSequence.IdleToAttack });
                EngineHost.RunFrames(10);
                // Expects one enemy per grid column plus six. For example, a grid 5 wide should
                // give 11 units.
                Assert.Equal(enemies.unitGrid.size.x + 6, enemies.unitGrid.GetAllUnits().Count);
                playground.SetConfig(new UnitPlaygroundConfig { unitType = playground.defaultUnit, enemySetup = UnitPlaygroundConfig.PlaygroundEnemySetup.Indestructible });
                EngineHost.RunFrames(10);
                // The Indestructible setup must give only enemies that take no damage.
                Assert.All(enemies.unitGrid.GetAllUnits(), unit => Assert.True(unit.type.data.doesNotTakeDamage));
                NoExceptionLogged();
            }
        }

        [Fact]
        public void SoundMusicAndAmbienceAreSavedAndTheWebAndFacebookPagesOpen()
        {
            using (var world = Boot())
            {
                MenuSystems menus = world.Globals.menuSystems;
                SettingsMenu settings = menus.SettingsMenu;
                // Each toggle is set first and then its handler is called, the order a tap
                // produces.
                settings.Open();
                settings.soundToggle.isOn = false;
                settings.OnToggleSound();
                settings.musicToggle.isOn = false;
                settings.OnToggleMusic();
                DebugSettingsMenu debug = menus.DebugSettingsMenu;
                // Ambience is switched from the debug menu, not the settings menu.
                debug.Show(null);
                debug.ambienceToggle.isOn = false;
                debug.OnToggleAmbience();
                // The URLs are checked through the "Application.OpenURL: " messages the host logs,
                // not by opening anything.
                settings.OnWeb();
                settings.OnFacebook();

                JObject saved = SavedSettings(world);
                Assert.False((bool)saved["soundEnabled"]);
                Assert.False((bool)saved["musicEnabled"]);
                Assert.False((bool)saved["ambienceEnabled"]);
                Assert.Contains("Log: Application.OpenURL: " + world.Globals.activeBuildSettings.webUrl, log);
                Assert.Contains("Log: Application.OpenURL: " + world.Globals.activeBuildSettings.facebookUrl, log);

                // After the restart, the sound manager must load the saved disabled state back.
                Restart(world);
                Assert.False(world.Globals.soundManager.GetSoundEnabled());
                Assert.False(world.Globals.soundManager.GetMusicEnabled());
                NoExceptionLogged();
            }
        }

        [Fact]
        public void TheDebugMenusLanguageButtonSwitchesTheTexts()
        {
            using (var world = Boot())
            {
                DebugSettingsMenu debug = world.Globals.menuSystems.DebugSettingsMenu;
                debug.Show(null);
                // Finds the language button by its label. Single fails if none or more than one
                // has it.
                Button swedish = debug.languagesGrid.GetComponentsInChildren<Button>()
                    .Single(button => button.transform.Find("Text").GetComponent<Text>().text == "Swedish (sv)");
                // The starting language is English, so the switch below is observable.
                Assert.Equal("English", LocalizationManager.CurrentLanguage);
                swedish.onClick.Invoke();

                Assert.Equal("Swedish", LocalizationManager.CurrentLanguage);
                // One known key checks that the texts are really served from the Swedish table.
                Assert.Equal("Plundrare har kommit till skogen!", LocalizationUtil.GetString("intro_dialog_1"));
                // The button of the current language is no longer interactive.
                Assert.False(swedish.interactable);
                NoExceptionLogged();
            }
        }

        [Fact]
        public void LowEnergyAsksForNotificationsAndSchedulesTheEnergyFullReminderUntilRefilled()
        {
            using (var world = Boot())
            {
                // One won location and a restart put the player on the World map with normal
                // energy rules.
                SummonAndWin(world.Globals, "location_01");
                Restart(world);
                Globals globals = world.Globals;
                EnergyProgression energy = globals.userProgression.energyProgression;

                // Spending all but one point leaves the player low on energy and schedules the
                // energy_full reminder.
                energy.SpendEnergy(energy.GetMaxEnergy() - 1, DateTime.UtcNow);
                Assert.Contains(log, line => line.StartsWith("Log: ScheduleNotification: energy_full"));
                globals.localNotificationManager.TryRegisterForNotifications();
                // Pressing OK on the permission popup must save notificationStatus as Yes.
                globals.menuSystems.MessagePopup.OnOk();
                Assert.Equal((int)Settings.NotificationStatus.Yes, (int)SavedSettings(world)["notificationStatus"]);

                // The world map's energy cheat (E) fills it up again and the reminder is cancelled.
                log.Clear();
                EngineHost.PressKey(KeyCode.E);
                // The key is held for 0.1 seconds, which is 6 frames.
                world.RunSeconds(0.1f);
                EngineHost.ReleaseKey(KeyCode.E);
                // The refill must exceed a quarter of the maximum; for example, with 20 maximum
                // energy, more than 5.
                Assert.True(energy.GetCurrentEnergy(DateTime.UtcNow) > energy.GetMaxEnergy() / 4);
                Assert.Contains("Log: Cancelling scheduled notification: energy_full", log);
                NoExceptionLogged();
            }
        }

        [Fact]
        public void TheCheatsAddCurrencyItemsHeroLevelsAndUnitRanks()
        {
            using (var world = Boot("World"))
            {
                Globals globals = world.Globals;
                UserProgression progression = globals.userProgression;
                StandardItems items = globals.universe.standardItems;
                // No location ids are passed, so only the two starter units are given.
                SummonAndWin(globals);
                DebugSettingsMenu debug = globals.menuSystems.DebugSettingsMenu;
                debug.Show(null);
                debug.cheatsToggle.isOn = true;
                debug.OnToggleCheats();
                // Turning cheats on is persisted as cheatMode in the settings file.
                Assert.True((bool)SavedSettings(world)["cheatMode"]);

                // Gold is read before both cheats, so the check covers the combined effect of the
                // button and the K key.
                int gold = progression.itemProgression.GetAmountOf(items.goldItem);
                debug.CheatAddCurrencies();
                EngineHost.PressKey(KeyCode.K);
                world.RunSeconds(0.1f);
                EngineHost.ReleaseKey(KeyCode.K);
                Assert.Equal(gold + 10000, progression.itemProgression.GetAmountOf(items.goldItem));
                Assert.Equal(10, progression.itemProgression.GetAmountOf(items.keyItem));

                // The hero's level-up cheat stops 20 xp short of the next level, so the second tap levels up.
                int level = progression.heroProgression.GetPlayerLevel();
                globals.menuSystems.HeroProfileMenu.Show();
                globals.menuSystems.HeroProfileMenu.OnLevelUpButton();
                globals.menuSystems.HeroProfileMenu.OnLevelUpButton();
                Assert.Equal(level + 1, progression.heroProgression.GetPlayerLevel());

                UnitType unit = globals.universe.playerStartState.GetUnit(0);
                // The rank is read before the profile's rank-up cheat, which must raise it by
                // exactly one.
                int rank = progression.unitProgression.GetUnitProgress(unit.data.id).rank;
                globals.menuSystems.UnitProfileMenu.Show(unit);
                globals.menuSystems.UnitProfileMenu.OnCheatRankUpButton();
                Assert.Equal(rank + 1, progression.unitProgression.GetUnitProgress(unit.data.id).rank);
                NoExceptionLogged();
            }
        }

        [Fact]
        public void ResetProgressAsksThenGoesBackToTheStartState()
        {
            using (var world = Boot())
            {
                Globals globals = world.Globals;
                SummonAndWin(globals, "location_01");
                globals.menuSystems.DebugSettingsMenu.Show(null);
                globals.menuSystems.DebugSettingsMenu.OnResetButton();
                // The reset first only asks: until OK is pressed, the two units are still
                // unlocked.
                Assert.Equal(2, globals.userProgression.unitProgression.GetAllUnlockedUnits().Count);
                globals.menuSystems.MessagePopup.OnOk();

                Assert.Empty(globals.userProgression.unitProgression.GetAllUnlockedUnits());
                Restart(world, "Loader");
                world.RunSeconds(1);
                // After the reset, the loader must start one of the intro scenes, whichever the
                // intro experiment picks.
                Assert.StartsWith("Intro_0", EngineHost.ActiveSceneName);
                NoExceptionLogged();
            }
        }

        /// <summary>
        /// Offline, an event waits in the queue for the server; with "don't sync" the mock sender answers it at once.
        /// </summary>
        [Theory]
        [InlineData(false, 1)]
        [InlineData(true, 0)]
        public void DontSyncAnswersTheGameEventsLocally(bool dontSync, int queued)
        {
            using (var world = Boot())
            {
                Globals globals = world.Globals;
                DebugSettingsMenu debug = globals.menuSystems.DebugSettingsMenu;
                debug.Show(null);
                debug.dontSyncToggle.isOn = dontSync;
                debug.OnToggleDontSync();
                // One second lets the toggle take effect before the baseline queue size is taken.
                world.RunSeconds(1);
                int before = globals.gameServices.GetGameEventQueueSize();

                // Starting the first quest is the action that sends a game event.
                globals.userProgression.questProgression.StartQuest(globals.universe.quests[0]);
                world.RunSeconds(1);
                Assert.Equal(dontSync, globals.settings.DontSync());
                Assert.Equal(before + queued, globals.gameServices.GetGameEventQueueSize());
                NoExceptionLogged();
            }
        }

        [Fact]
        public void NewUserRegistersAnotherPlayerAndStartsOver()
        {
            using (var server = new TestServer())
            using (var world = Boot(world: new GameWorld(server.Url)))
            {
                Globals globals = world.Globals;
                // Counts as connected only when the services report a connection and the event
                // queue is empty.
                Func<bool> connected = () => globals.gameServices.IsConnected() && globals.gameServices.GetGameEventQueueSize() == 0;
                Assert.True(EngineHost.RunUntil(connected, 600, 2));
                // The first login's user id is kept so the new registration can be told apart.
                string userId = globals.gameServices.GetLoginUser().userId;
                SummonAndWin(globals);

                globals.menuSystems.DebugSettingsMenu.Show(null);
                globals.menuSystems.DebugSettingsMenu.OnNewUser();
                globals.menuSystems.MessagePopup.OnOk();

                // Confirming must wipe the local progression at once.
                Assert.Empty(globals.userProgression.unitProgression.GetAllUnlockedUnits());
                // Then a reconnect must finish with a user id that differs from the first one.
                Assert.True(EngineHost.RunUntil(() => connected() && globals.gameServices.GetLoginUser().userId != userId, 600, 2));
                NoExceptionLogged();
            }
        }
    }
}
