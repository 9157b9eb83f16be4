using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Landetor.Tests.Sdk
{
    public class OmniataTrackingTests
    {
        [Fact]
        public void EventsAreBufferedInTheTrackingQueueUntilAUserIdExists()
        {
            using (var world = new SdkWorld())
            {
                var clientApi = world.CreateClientAPI();
                clientApi.TrackCustomEvent("sp_ftue", new Dictionary<string, string> { { "step", "1" } });

                Assert.Empty(world.Omniata.trackedEvents);
                var buffered = JArray.Parse(world.ReadPersistent("tracking_queue.json"));
                Assert.Equal(new[] { "om_load", "sp_ftue" }, buffered.Select(e => (string) e["eventName"]));

                world.SaveUser("user-1");
                world.Restart();
                world.CreateClientAPI();

                Assert.Equal(new[] { "om_load", "sp_ftue", "om_load" }, world.Omniata.trackedEvents.Select(e => e.eventType));
                Assert.All(world.Omniata.trackedEvents, e => Assert.Equal("user-1", e.uid));
                Assert.Equal("1", world.Omniata.trackedEvents[1].parameters["step"]);
                Assert.Empty(JArray.Parse(world.ReadPersistent("tracking_queue.json")));
            }
        }
    }
}
