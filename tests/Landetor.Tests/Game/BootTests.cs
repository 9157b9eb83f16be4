using landetor;
using UnityEngine;
using Xunit;

namespace Landetor.Tests.Game
{
    public class BootTests
    {
        [Fact]
        public void ANewPlayerBootsIntoTheIntro()
        {
            using (var world = new GameWorld().Boot(frames: 120))
            {
                Assert.NotNull(world.Globals);
                Assert.StartsWith("Intro_0", EngineHost.ActiveSceneName);
            }
        }

        [Fact]
        public void ASecondBootInOneProcessStartsFresh()
        {
            using (var world = new GameWorld().Boot(frames: 60))
            {
                world.Restart(frames: 60);
                Assert.NotNull(world.Globals);
            }
        }
    }
}
