/*
 * Runs the game client end to end against a real game server built in this process, so each test
 * boots a GameWorld, drives menus or services, and checks what comes back over loopback.
 * TestServer owns the server's lifetime and sends admin requests, while ServerTests collects every
 * Unity log message into one list through Listen. Start subscribes Listen before Boot so startup
 * messages are kept, and each test resubscribes after every Restart. Run advances engine frames
 * until a condition holds, and most assertions wait on it. NoExceptionLogged ends each test by
 * checking that no exception reached the log.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using Facebook.Unity;
using landetor.Client.Data;
using landetor.GameLogic.Board.Unit;
using landetor.GameLogic.Replay;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.Hosting;
using Newtonsoft.Json.Linq;
using OmniataSDK;
using TeltaRex.Client.API;
using TeltaRex.Client.Session;
using TeltaRex.Core;
using TeltaRex.Core.SaveLoading;
using UnityEngine;
using Xunit;

namespace Landetor.Tests.Game
{
    /// <summary>
    /// The game-server stand-in, started in this process on a free loopback port.
    /// </summary>
    public sealed class TestServer : IDisposable
    {
        /// <summary>
        /// One HttpClient is shared by every TestServer and test, since Admin only sends one
        /// request at a time and waits for each answer.
        /// </summary>
        private static readonly HttpClient Client = new HttpClient();
        private readonly WebApplication app;
        public readonly string Url;

        /// <summary>
        /// Builds and starts the server, then reads its address; extra command-line settings such
        /// as "--MinAppVersion", "99.0" go after the defaults.
        /// </summary>
        public TestServer(params string[] settings)
        {
            // Port 0 lets the operating system pick a free port, so several servers can run side
            // by side, as the unknown-player test needs. Logging at Warning keeps routine request
            // logs out of test output.
            var args = new[] { "--urls", "http://127.0.0.1:0", "--Logging:LogLevel:Default", "Warning" };
            app = GameServer.Program.Build(args.Concat(settings).ToArray());
            app.Start();
            // Read only after Start, so it holds the address the server actually bound rather than
            // the port-0 request.
            Url = app.Urls.First();
        }

        /// <summary>
        /// A request as an administrator's tool makes it (the admin and log services want Basic authorization).
        /// </summary>
        public string Admin(string path, string body = null)
        {
            // With no body the request is a GET; with a body it is a POST with that JSON as
            // content.
            var request = new HttpRequestMessage(body == null ? System.Net.Http.HttpMethod.Get : System.Net.Http.HttpMethod.Post, Url + path);
            // Basic authorization sends the Base64 of the UTF-8 "user:password" pair in the
            // header.
            request.Headers.TryAddWithoutValidation("Authorization", "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes("admin:test")));
            if (body != null) request.Content = new StringContent(body, Encoding.UTF8, "application/json");
            HttpResponseMessage response = Client.Send(request);
            // Throws on any non-success status, so a refused admin call fails the test at this
            // point rather than later.
            response.EnsureSuccessStatusCode();
            // Blocks on the read, so callers get the response body as a plain string
            // synchronously.
            return response.Content.ReadAsStringAsync().Result;
        }

        /// <summary>
        /// Stops the host before disposing it and waits for both, so the port is freed before the
        /// next test starts a server.
        /// </summary>
        public void Dispose()
        {
            app.StopAsync().Wait();
            app.DisposeAsync().AsTask().Wait();
        }
    }

    public class ServerTests
    {
        /// <summary>
        /// Every captured log line, formatted as "&lt;LogType&gt;: &lt;message&gt;". Tests search
        /// it for markers such as "Logs uploaded to server".
        /// </summary>
        private readonly List<string> log = new List<string>();

        /// <summary>
        /// The handler is added before Boot so messages logged while the game boots are captured
        /// too.
        /// </summary>
        private GameWorld Start(TestServer server)
        {
            var world = new GameWorld(server.Url);
            Listen();
            return world.Boot();
        }

        private void Listen()
        {
            // Each call adds one more handler. Only exception messages get their stack trace on a
            // new line, which makes a failing NoExceptionLogged readable.
            Application.logMessageReceived += (message, stackTrace, type) => log.Add(type + ": " + message + (type == LogType.Exception ? Environment.NewLine + stackTrace : ""));
        }

        private void NoExceptionLogged()
        {
            // LogType.Exception formats as "Exception", so a line starts with that word only when
            // Listen recorded an exception. Error and warning lines do not count.
            string[] exceptions = log.Where(line => line.StartsWith("Exception")).ToArray();
            // On failure the message lists every exception line with its stack trace.
            Assert.True(exceptions.Length == 0, string.Join(Environment.NewLine, exceptions));
        }

        // Frames with a little real time each, so loopback replies arrive while the game runs.
        private static bool Run(Func<bool> condition, float seconds = 10f)
        {
            // Runs 60 frames per second asked for, so the default 10 seconds allows 600 frames and
            // 1f allows 60. Callers assert the result, or ignore it when they only want to let
            // time pass.
            return EngineHost.RunUntil(condition, (int)(seconds * 60), 2);
        }

        private static bool Connected(GameWorld world)
        {
            var services = world.Globals.gameServices;
            // Also waits for the game-event queue to drain, so events queued before this call have
            // been sent before the test goes on.
            return Run(() => services.IsConnected() && services.GetGameEventQueueSize() == 0);
        }

        [Fact]
        public void ANewPlayerRegistersAndTheNextStartConnectsAsThatPlayer()
        {
            using (var server = new TestServer())
            using (var world = Start(server))
            {
                // The first start has no saved user, so connecting registers a new player and
                // gives it a non-empty id.
                Assert.True(Connected(world));
                string userId = world.Globals.gameServices.GetLoginUser().userId;
                string sessionId = SessionHandler.SessionId;
                Assert.False(string.IsNullOrEmpty(userId));

                // Restart keeps the persisted files, so the second start logs in as the same user
                // id but gets a new session.
                world.Restart();
                Listen();

                Assert.True(Connected(world));
                Assert.Equal(userId, world.Globals.gameServices.GetLoginUser().userId);
                Assert.NotEqual(sessionId, SessionHandler.SessionId);
                NoExceptionLogged();
            }
        }

        [Theory]
        [InlineData("--MinAppVersion", "You are required to update", false)]
        [InlineData("--RecommendedAppVersion", "It is recommended that you update", true)]
        public void AnOutdatedClientIsToldToUpdate(string setting, string message, bool canGoOn)
        {
            // Version "99.0" is above the client's own version, so the check fails. For the
            // minimum setting the popup hides its OK button and blocks the player; for the
            // recommended one OK stays visible so the player can go on.
            using (var server = new TestServer(setting, "99.0"))
            using (var world = Start(server))
            {
                var popup = world.Globals.menuSystems.MessagePopup;
                Assert.True(Run(() => popup.gameObject.activeSelf));
                Assert.Contains(message, popup.description.text);
                Assert.Equal(canGoOn, popup.okButton.gameObject.activeSelf);
                NoExceptionLogged();
            }
        }

        [Fact]
        public void AWrongClientSecretIsRefused()
        {
            using (var server = new TestServer())
            using (var world = Start(server))
            {
                Assert.True(Connected(world));
                string userId = world.Globals.gameServices.GetLoginUser().userId;
                // The client secret lives in this persisted JSON. Rewriting it before Restart
                // makes the next login send a secret the server never issued.
                string userDataFile = world.PersistentFile("user_data_local.json");
                var userData = JObject.Parse(File.ReadAllText(userDataFile));
                userData["clientSecret"] = "not-the-secret";
                File.WriteAllText(userDataFile, userData.ToString());

                world.Restart();
                Listen();
                var errors = new List<string>();
                // Subscribed after Restart so it sees the new start's connect result. A successful
                // connect adds null, so errors[0] is the first outcome, whatever it was.
                world.Globals.gameServices.onConnectCompleted += error => errors.Add(error == null ? null : error.ErrorCode);

                Assert.True(Run(() => errors.Count > 0));
                Assert.Equal("wrong_client_secret", errors[0]);
                Assert.False(world.Globals.gameServices.IsConnected());
                // The refused login keeps the stored user id locally instead of registering a new
                // player.
                Assert.Equal(userId, world.Globals.gameServices.GetLoginUser().userId);
                NoExceptionLogged();
            }
        }

        [Fact]
        public void AnExpiredSessionReconnectsAndTheEventsStillGoOut()
        {
            using (var server = new TestServer())
            using (var world = Start(server))
            {
                Assert.True(Connected(world));
                // A session id the server never issued. The next request carrying it is rejected
                // with "invalid_session", which the client logs.
                SessionHandler.SessionId = "expired-session";

                // Starting a quest queues a game event, so the client has to send something with
                // the bad session.
                world.Globals.userProgression.questProgression.StartQuest(world.Globals.universe.quests[0]);

                // Passes only once the client has reconnected with a fresh session and the queued
                // quest event has gone out.
                Assert.True(Connected(world));
                Assert.NotEqual("expired-session", SessionHandler.SessionId);
                Assert.Contains(log, line => line.Contains("invalid_session"));
                NoExceptionLogged();
            }
        }

        [Fact]
        public void APlayerTheServerDoesNotKnowStartsOverAsANewPlayer()
        {
            using (var server = new TestServer())
            using (var world = Start(server))
            {
                Assert.True(Connected(world));
                string userId = world.Globals.gameServices.GetLoginUser().userId;

                // A server that lost its players (the stand-in keeps them in memory only).
                using (var newServer = new TestServer())
                {
                    // Only the restarted game reads this variable and goes to the second server,
                    // which has never seen the saved user. The first server stays up until the
                    // outer using ends.
                    Environment.SetEnvironmentVariable("LANDETOR_SERVER", newServer.Url);
                    world.Restart();
                    Listen();

                    var popup = world.Globals.menuSystems.MessagePopup;
                    Assert.True(Run(() => popup.gameObject.activeSelf));
                    // The client tells the player the saved user is unknown, then registers again
                    // as a new player with a different id.
                    Assert.Contains("That user does not exist", popup.description.text);
                    Assert.True(Connected(world));
                    Assert.NotEqual(userId, world.Globals.gameServices.GetLoginUser().userId);
                    NoExceptionLogged();
                }
            }
        }

        [Fact]
        public void SigningInByUserNameOrFacebookConnectsAsTheRightUser()
        {
            using (var server = new TestServer())
            using (var world = Start(server))
            {
                Assert.True(Connected(world));
                var services = world.Globals.gameServices;
                var menu = world.Globals.menuSystems.DebugSettingsMenu;
                string userId = services.GetLoginUser().userId;
                // The lambda captures the variable services, not its value, so after services is
                // reassigned following Restart it checks the new instance.
                Func<UserType, bool> connectedAs = type => Run(() => services.IsConnected() && services.GetLoginUser().userType == type);

                menu.userNameInput.text = "tester";
                // Registering a user name turns the current player into a PG user while keeping
                // its id.
                menu.OnRegisterUser();
                Assert.True(connectedAs(UserType.PG));
                Assert.Equal(userId, services.GetLoginUser().userId);

                // A Facebook user's first sign-in links it to the calling player.
                menu.OnFbLogin();
                Assert.True(connectedAs(UserType.Facebook));
                Assert.Equal(userId, services.GetLoginUser().userId);
                var saved = JObject.Parse(File.ReadAllText(world.PersistentFile("user_data_local.json")));
                // The Facebook token is written into the persisted user data, so a later start can
                // sign in with it.
                Assert.Equal(AccessToken.CurrentAccessToken.TokenString, (string)saved["fbAuthToken"]);
                Assert.Contains(Omniata.Instance.trackedEvents, e => e.eventType == "om_user");

                // As a new player, the user name signs in as the player who registered it.
                menu.OnNewUser();
                // Confirms the popup that OnNewUser raises. Only then does the client register a
                // fresh player with a new id.
                world.Globals.menuSystems.MessagePopup.OnOk();
                Assert.True(Run(() => services.IsConnected() && services.GetLoginUser().userId != userId));
                // Logging in by the registered name returns to the original player, not the new
                // one.
                menu.OnLogin();
                Assert.True(connectedAs(UserType.PG));
                Assert.Equal(userId, services.GetLoginUser().userId);

                // The next start signs in the same way, as the same player.
                world.Restart();
                Listen();
                services = world.Globals.gameServices;
                // The persisted data makes the restarted game sign in as a PG user again.
                Assert.True(connectedAs(UserType.PG));
                Assert.Equal(userId, services.GetLoginUser().userId);

                // The menu sends one fixed test password, so a wrong one goes in where the menu hands it on.
                var errors = new List<string>();
                services.onConnectCompleted += error => errors.Add(error == null ? null : error.ErrorCode);
                // Calls the connect method directly with a wrong password, because the menu always
                // supplies the fixed one. The result arrives through onConnectCompleted.
                services.PgConnect("tester", "not-the-password");
                Assert.True(Run(() => errors.Count > 0));
                Assert.Equal("wrong_password", errors[0]);
                // After the refused login the client stays disconnected.
                Assert.False(services.IsConnected());
                NoExceptionLogged();
            }
        }

        [Fact]
        public void ThePlayersAutomaticNameReachesTheServerAndTheirProfileIsShown()
        {
            using (var server = new TestServer())
            using (var world = Start(server))
            {
                Assert.True(Connected(world));
                var services = world.Globals.gameServices;
                // The name is generated on the client without player input; the server profile
                // must report the same name.
                string name = world.Globals.userProgression.userProgressionData.heroProgress.name;
                Assert.False(string.IsNullOrEmpty(name));

                ExtendedPlayerInfo info = null;
                // The callback sets info only when a profile arrives, so Run waits until the
                // server has answered.
                services.playerProfileService.GetPlayerProfile(services.GetLoginUser().userId, (playerInfo, error) => info = playerInfo);
                Assert.True(Run(() => info != null));
                Assert.Equal(name, info.name);

                var menu = world.Globals.menuSystems.PlayerProfileMenu;
                menu.Show(services.playerProfileService.GetMyPlayerProfile());
                // Right after Show the collection size is still "?", because the server's count
                // has not arrived. The menu then replaces it with "0 /" for a player who owns no
                // units.
                Assert.StartsWith("? /", menu.collectionSizeText.text);
                Assert.True(Run(() => !menu.collectionSizeText.text.StartsWith("?")));
                Assert.Equal(name, menu.displayNameText.text);
                Assert.StartsWith("0 /", menu.collectionSizeText.text);
                NoExceptionLogged();
            }
        }

        [Fact]
        public void GameEventsAreSentAndAFullSyncAppliesTheServersState()
        {
            using (var server = new TestServer())
            using (var world = Start(server))
            {
                Assert.True(Connected(world));
                string userId = world.Globals.gameServices.GetLoginUser().userId;
                // The server holds a state for this player: a template saved from it and loaded back, by an administrator.
                server.Admin("/admin/savePlayerTemplate", "{\"userId\":\"" + userId + "\",\"playerTemplateId\":\"fresh\",\"overwrite\":false}");
                server.Admin("/admin/loadPlayerTemplate/userId/" + userId + "/playerTemplateId/fresh");

                // The summon is sent as a game event, and Connected waits until the queue has sent
                // it.
                world.Globals.userProgression.unitProgression.Cheat_SummonUnit("unit_red");
                Assert.True(Connected(world));

                // Changed here only: the sync brings back the server's state, with the unit the events told it of.
                var data = world.Globals.userProgression.userProgressionData;
                // These edits are made only on the client. If the sync below did not replace local
                // data with the server's, xp would stay at 500 and the unit would stay gone.
                data.heroProgress.xp = 500;
                data.units.Clear();
                // Holding End for one frame makes the client request a full sync; the key is
                // released straight after.
                EngineHost.PressKey(KeyCode.End);
                EngineHost.RunFrame();
                EngineHost.ReleaseKey(KeyCode.End);

                // xp back at 0 and unit_red present show the server's state replaced local data,
                // including the unit that the summon event recorded on the server.
                Assert.True(Run(() => data.heroProgress.xp == 0 && data.units.ContainsKey("unit_red")));
                NoExceptionLogged();
            }
        }

        [Fact]
        public void AFailedEventRaisesTheSyncWarningAndUploadsTheLogs()
        {
            using (var server = new TestServer())
            using (var world = Start(server))
            {
                Assert.True(Connected(world));
                var warnings = new List<string>();
                world.Globals.gameServices.onSyncWarningReceived += warnings.Add;

                // A completion in a game round that the server never saw start.
                string locationId = world.Globals.universe.standardLocations.firstLocation.id;
                // The round id "never-started" was never opened on the server, so the server
                // rejects the completion.
                world.Globals.gameServices.gameEventService.CompleteLocation(locationId, null, null, 0, false, "never-started");

                // Waits for both results together: the warning event and the log upload that
                // follows a failed event.
                Assert.True(Run(() => warnings.Count > 0 && log.Any(line => line.Contains("Logs uploaded to server"))));
                Assert.Equal("UNKNOWN_GAME_ROUND", warnings[0]);
                NoExceptionLogged();
            }
        }

        [Fact]
        public void ANewerUniverseOnTheServerIsDownloaded()
        {
            using (var server = new TestServer())
            {
                // Published before the game starts, so the booting client sees a universe version
                // newer than its own.
                server.Admin("/admin/updateUniverse/universeVersion/newer?overwrite=False", "{\"units\":[]}");
                using (var world = Start(server))
                {
                    Assert.True(Run(() => world.Globals.gameServices.UniverseUpdated()));
                    // The download is stored under universions/local/ by version name, with the
                    // server's body unchanged.
                    Assert.Equal("{\"units\":[]}", File.ReadAllText(world.PersistentFile("universions/local/newer")));
                    NoExceptionLogged();
                }
            }
        }

        [Fact]
        public void TheUniverseIsUploadedUnderItsHash()
        {
            using (var server = new TestServer())
            using (var world = Start(server))
            {
                Assert.True(Connected(world));

                world.Globals.menuSystems.DebugSettingsMenu.OnUploadUniverse();

                Assert.True(Run(() => log.Any(line => line.Contains("Universe successfully updated"))));
                string hash = world.Globals.gameServices.GetUniverseVersion();
                // The server returns the uploaded universe under its version, and the MD5 of that
                // body equals the version, so the client uses a hash of the content as the
                // version.
                Assert.Equal(hash, Md5.CreateMD5(server.Admin("/debug/universe/version/" + hash)));
                NoExceptionLogged();
            }
        }

        [Fact]
        public void LogsAndCrashLogsAreUploaded()
        {
            using (var server = new TestServer())
            using (var world = Start(server))
            {
                Assert.True(Connected(world));

                world.Globals.menuSystems.DebugSettingsMenu.OnUploadLogsButton();
                Assert.True(Run(() => log.Any(line => line.Contains("Logs uploaded to server"))));

                // A crash log from a previous run. The restarted game finds it in crash_logs,
                // uploads it and deletes the file.
                string crashLog = Path.Combine(world.PersistentFile("crash_logs"), "crash_1.txt");
                Directory.CreateDirectory(world.PersistentFile("crash_logs"));
                File.WriteAllText(crashLog, "Exception: a crash of the last run");
                world.Restart();
                Listen();

                // The file is already gone when Restart returns, while the upload finishes a few
                // frames later.
                Assert.False(File.Exists(crashLog));
                Assert.True(Run(() => log.Any(line => line.Contains("Logs uploaded to server"))));
                NoExceptionLogged();
            }
        }

        [Fact]
        public void PublicReplaysAreUploadedListedPlayedAndDeleted()
        {
            using (var server = new TestServer())
            using (var world = Start(server))
            {
                Assert.True(Connected(world));
                // The recording that a battle of the first level leaves behind, with the first two units summoned.
                var progression = world.Globals.userProgression;
                progression.unitProgression.Cheat_SummonUnit("unit_red");
                progression.unitProgression.Cheat_SummonUnit("unit_blue");
                var units = new List<landetor.UserProgress.Data.UserProgressionData.UnitProgress>
                {
                    progression.unitProgression.GetUnitProgress("unit_red"), progression.unitProgression.GetUnitProgress("unit_blue")
                };
                // Builds the start state of a first-level battle with the two summoned units and
                // the hero and lock progress, then saves it as Replays/instant.json.
                var replay = new ReplayData();
                replay.LevelStart(7, "level_01", landetor.Game.Difficulty.Easy, units, progression.heroProgression.GetHeroProgress(),
                    progression.lockProgression.GetLockProgressionData());
                SaveLoad.SaveJson("Replays/instant.json", replay);
                var menu = world.Globals.menuSystems.PublicReplaysMenu;
                menu.Show();

                menu.inputField.text = "shared";
                // Uploads that saved recording under the name in the input field.
                menu.OnAddButton();
                Assert.True(Run(() => log.Any(line => line.Contains("REPLAY UPLOADED"))));
                menu.OnRefreshButton();
                // Refresh fills the grid with one button per public replay on the server; one
                // upload gives exactly one.
                Assert.True(Run(() => menu.grid.transform.childCount == 1));
                menu.grid.transform.GetChild(0).GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
                // The listed replay's stats begin with the name given at upload followed by a
                // hyphen.
                Assert.StartsWith("shared-", menu.selectedStats.text);

                // Left Control is held while Play is pressed and until the downloaded file exists.
                EngineHost.PressKey(KeyCode.LeftControl);
                menu.OnPlayButton();
                Assert.True(Run(() => File.Exists(world.PersistentFile("Replays/downloaded.json"))));
                EngineHost.ReleaseKey(KeyCode.LeftControl);
                // The replay that becomes active is the downloaded one, carrying the level id that
                // was recorded.
                Assert.Equal("level_01", landetor.ApplicationModel.activeReplay.startState.levelId);

                menu.Show();
                // Deletion acts on the selected replay, so a grid entry is clicked first.
                menu.grid.transform.GetChild(0).GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
                menu.OnDeleteButton();
                Assert.True(Run(() => log.Any(line => line.Contains("REPLAY DELETED"))));
                menu.OnRefreshButton();
                // Also checks the manager's own header list, so the client's local list is emptied
                // as well as the grid.
                Assert.True(Run(() => menu.grid.transform.childCount == 0 && world.Globals.publicReplayManager.GetReplayHeaders().Count == 0));
                NoExceptionLogged();
            }
        }

        [Fact]
        public void PlayerTemplatesAreSavedListedLoadedAndDeleted()
        {
            using (var server = new TestServer())
            using (var world = Start(server))
            {
                var progression = world.Globals.userProgression;
                progression.unitProgression.Cheat_SummonUnit("unit_red");
                // Puts unit_red into the RED lineup slot, so the template holds both a unit and a
                // lineup entry to check later.
                progression.unitProgression.UpdateLineup(UnitElement.RED, "unit_red");
                Assert.True(Connected(world));
                var menu = world.Globals.menuSystems.PlayerTemplatesMenu;
                menu.Show();
                // The condition never holds, so this just runs 60 frames to let the menu load
                // before the test types into it.
                Run(() => false, 1f);

                menu.idInputField.text = "start";
                menu.descriptionInputField.text = "a player with one unit";
                menu.OnAddButton();
                Assert.True(Run(() => log.Any(line => line.Contains("Player template saved"))));
                menu.OnRefresButton();
                Assert.True(Run(() => menu.grid.transform.childCount == 1 && menu.loadButton.interactable));

                // The load starts this player over here; the full sync after it brings back what was saved.
                menu.OnLoadButton();
                Assert.True(Run(() => log.Any(line => line.Contains("Player template start loaded"))));
                world.Globals.menuSystems.DebugSettingsMenu.OnSyncButton();
                var data = progression.userProgressionData;
                Assert.True(Run(() => data.units.ContainsKey("unit_red")));
                Assert.Equal("unit_red", data.lineup[UnitElement.RED]);

                menu.Show();
                Assert.True(Run(() => menu.grid.transform.childCount == 1));
                // Selecting an entry comes before delete, as delete acts on the selected template.
                menu.grid.transform.GetChild(0).GetComponent<landetor.Menu.PlayerTemplateElement>().button.onClick.Invoke();
                menu.OnDeleteButton();
                Assert.True(Run(() => log.Any(line => line.Contains("Player template deleted"))));
                menu.OnRefresButton();
                // Again only lets 60 frames pass, so the grid has time to refresh before its empty
                // count is checked.
                Run(() => false, 1f);
                Assert.Equal(0, menu.grid.transform.childCount);
                NoExceptionLogged();
            }
        }

        [Fact]
        public void AnalyticsEventsAreTrackedForThePlayerOnceConnected()
        {
            using (var server = new TestServer())
            using (var world = Start(server))
            {
                Assert.True(Connected(world));
                string userId = world.Globals.gameServices.GetLoginUser().userId;

                // "sp_loading" is tracked during loading, so waiting for it makes sure the startup
                // events have been recorded.
                Assert.True(Run(() => Omniata.Instance.trackedEvents.Any(e => e.eventType == "sp_loading")));
                // Every tracked event carries the connected player's id, so no event was tracked
                // before the id was known.
                Assert.All(Omniata.Instance.trackedEvents, e => Assert.Equal(userId, e.uid));
                Assert.Contains(Omniata.Instance.trackedEvents, e => e.eventType == "om_load");
                Assert.True(world.Globals.gameServices.ksdkService.IsConnected());
                NoExceptionLogged();
            }
        }
    }
}
