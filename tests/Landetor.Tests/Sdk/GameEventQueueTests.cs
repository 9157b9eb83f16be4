/*
 * Tests for the client's game event queue, each using a fresh SdkWorld. Each test builds a
 * ClientAPI, sends events, advances simulated time, then checks the queue size, sync status,
 * server-down flag or the JSON the queue leaves in the persistent folder. Restart drops the
 * objects but keeps the files, so a second ClientAPI shows what it reloaded from disk.
 */
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using TeltaRex.Client.API;
using TeltaRex.Client.Session;
using UnityEngine;
using Xunit;

namespace Landetor.Tests.Sdk
{
    public class GameEventQueueTests
    {
        /// <summary>
        /// Parses the saved queue file and returns its "gameEvents" array. If the key is absent,
        /// the cast yields null.
        /// </summary>
        private static JArray QueuedEvents(SdkWorld world, string file)
        {
            return (JArray) JObject.Parse(world.ReadPersistent(file))["gameEvents"];
        }

        [Fact]
        public void EventSentBeforeConnectingIsSavedAndStillQueuedAfterRestart()
        {
            using (var world = new SdkWorld())
            {
                var clientApi = world.CreateClientAPI();
                long queueNumber = clientApi.SendGameEvent(SdkWorld.NewGameEvent("START_QUEST"), true);
                world.RunSeconds(0.5f);

                Assert.Equal(1, clientApi.GetGameEventQueueSize());
                // This test sets neither a saved user nor a session id, so half a second later the
                // event is still reported as unsent.
                Assert.False(clientApi.IsMyMessageSent(queueNumber));
                Assert.Equal("START_QUEST", (string) QueuedEvents(world, "_game_event_queue.json")[0]["gameEventType"]);

                world.Restart();
                var restarted = world.CreateClientAPI();

                Assert.Equal(1, restarted.GetGameEventQueueSize());
                // Numbering survives the restart: the next send gets the number right after the
                // one issued before it.
                Assert.Equal(queueNumber + 1, restarted.SendGameEvent(SdkWorld.NewGameEvent("CLAIM_QUEST"), false));
            }
        }

        [Fact]
        public void AFullQueueSavedBeforeARestartIsSentByTheFirstPassWhenASessionIsOpen()
        {
            using (var world = new SdkWorld())
            {
                world.SaveUser("user-1");
                var clientApi = world.CreateClientAPI();
                for (int i = 0; i < 50; i++)
                {
                    clientApi.SendGameEvent(SdkWorld.NewGameEvent("START_QUEST"), false);
                }

                world.Restart();
                // The static session id is set after Restart and before the client is built, so
                // the reloaded queue meets an open session on its first pass.
                SessionHandler.SessionId = "session-1";
                var restarted = world.CreateClientAPI();

                // The closed port refuses the batch: it was sent, and its 50 events wait for the retry.
                Assert.True(EngineHost.RunUntil(() => restarted.GetSyncStatus() == SyncStatus.Error, 600, 5));
                Assert.Equal(50, restarted.GetGameEventQueueSize());
            }
        }

        [Fact]
        public void FailedBatchKeepsItsEventsAndBacksOffUntilTheServerCountsAsDown()
        {
            using (var world = new SdkWorld())
            {
                world.SaveUser("user-1");
                var clientApi = world.CreateClientAPI();
                SessionHandler.SessionId = "session-1";
                clientApi.Debug_SetProcessGameEvents(false);

                clientApi.SendGameEvent(SdkWorld.NewGameEvent("START_QUEST"), true);
                world.RunSeconds(0.2f);

                Assert.Equal(SyncStatus.Error, clientApi.GetSyncStatus());
                Assert.Equal(1, clientApi.GetGameEventQueueSize());
                Assert.False(clientApi.IsServerDown());

                // Back-offs of 1, 2, 4, 8 and 16 s: the sixth failure in a row reaches the longest wait.
                world.RunSeconds(32f);
                // Only after 32 more seconds of failures does the client report the server as
                // down.
                Assert.True(clientApi.IsServerDown());

                // Resetting the retry timer clears the down flag, but the failed event stays
                // queued.
                clientApi.ResetGameEventRetryTimer();
                Assert.False(clientApi.IsServerDown());
                Assert.Equal(1, clientApi.GetGameEventQueueSize());
            }
        }

        [Fact]
        public void ClearingTheQueueEmptiesItsFile()
        {
            using (var world = new SdkWorld())
            {
                var clientApi = world.CreateClientAPI();
                clientApi.SendGameEvent(SdkWorld.NewGameEvent("START_QUEST"), false);

                clientApi.Debug_ClearGameEventQueue();

                Assert.Equal(0, clientApi.GetGameEventQueueSize());
                // The file is rewritten with an empty array rather than deleted, since
                // QueuedEvents still parses it.
                Assert.Empty(QueuedEvents(world, "_game_event_queue.json"));
                Assert.Equal(SyncStatus.Idle, clientApi.GetSyncStatus());
            }
        }
    }
}
