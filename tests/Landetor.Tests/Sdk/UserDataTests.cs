/*
 * Checks the user data the client persists: an install id that survives restarts, a saved user
 * that log out clears, a separate user for each environment, and removal of stale universe files
 * at startup. Each test seeds or reads files through SdkWorld around the creation of a client API.
 */
using System.IO;
using Newtonsoft.Json.Linq;
using TeltaRex.Client.API;
using Xunit;

namespace Landetor.Tests.Sdk
{
    public class UserDataTests
    {
        [Fact]
        public void InstallIdIsMadeOnceAndKept()
        {
            using (var world = new SdkWorld())
            {
                world.CreateClientAPI();
                // Read before the restart so the later comparison shows the id is kept, not
                // regenerated.
                string installId = world.ReadPersistent("installid");

                world.Restart();
                world.CreateClientAPI();

                Assert.False(string.IsNullOrEmpty(installId));
                Assert.Equal(installId, world.ReadPersistent("installid"));
            }
        }

        [Fact]
        public void LogOutClearsTheSavedUserAndTheQueue()
        {
            using (var world = new SdkWorld())
            {
                world.SaveUser("user-1");
                var clientApi = world.CreateClientAPI();
                clientApi.SendGameEvent(SdkWorld.NewGameEvent("START_QUEST"), false);
                Assert.Equal("user-1", clientApi.GetLoginUser().userId);

                clientApi.Debug_LogOut();

                Assert.Null(clientApi.GetLoginUser().userId);
                Assert.Equal(0, clientApi.GetGameEventQueueSize());
                // The "userId" key must still exist and hold JSON null; if it were missing, the
                // indexer would return null and reading .Type would throw.
                Assert.Equal(JTokenType.Null, JObject.Parse(world.ReadPersistent("user_data_test.json"))["userId"].Type);
            }
        }

        [Fact]
        public void EachEnvironmentKeepsItsOwnUser()
        {
            using (var world = new SdkWorld())
            {
                world.SaveUser("user-1");
                var clientApi = world.CreateClientAPI();

                // Moving to another environment resets the game state exactly once, and no user is
                // logged in there.
                clientApi.Debug_ChangeEnvironment("other", "other-key");

                Assert.Equal(1, world.GameState.resets);
                Assert.Null(clientApi.GetLoginUser().userId);

                // Returning to SdkWorld.Environment brings back user-1, so each environment's user
                // is stored apart from the others.
                clientApi.Debug_ChangeEnvironment(SdkWorld.Environment, "tracking-key");

                Assert.Equal("user-1", clientApi.GetLoginUser().userId);
            }
        }

        [Fact]
        public void StaleUniverseFilesAreRemovedAtStart()
        {
            using (var world = new SdkWorld())
            {
                // Plants a file under "universions/<environment>" in persistent storage before the
                // client API starts.
                string folder = Path.Combine(world.PersistentFile("universions"), SdkWorld.Environment);
                Directory.CreateDirectory(folder);
                File.WriteAllText(Path.Combine(folder, "old-version"), "{}");

                var clientApi = world.CreateClientAPI();

                Assert.False(File.Exists(Path.Combine(folder, "old-version")));
                // With the stale file gone, the client reports the built-in universe hash and no
                // pending universe update.
                Assert.Equal("built-in-universe", clientApi.GetUniverseHash());
                Assert.False(clientApi.UniverseIsUpdated());
            }
        }
    }
}
