/*
 * Boots the whole game through GameWorld, changes the saved progress with cheat calls on Globals,
 * and checks which scene comes up next and what ApplicationModel holds. Each test boots once to
 * get a Globals to change, then calls Restart so that the boot scene reads the changed progress.
 * EngineHost.ActiveSceneName and ApplicationModel are read only after the frames passed to Boot or
 * Restart have run. The using block disposes the world at the end of every test.
 */
using landetor;
using landetor.Content;
using landetor.Game;
using landetor.UserProgress;
using UnityEngine;
using Xunit;

namespace Landetor.Tests.Game
{
    /// <summary>
    /// The boot scene's Loader picks the first scene from the saved progress.
    /// </summary>
    public class BootTests
    {
        [Fact]
        public void ANewPlayerBootsIntoTheIntro()
        {
            using (var world = new GameWorld().Boot(frames: 120))
            {
                Assert.NotNull(world.Globals);
                // Only the prefix is checked, because a new player is drawn into an intro group
                // and the scene's last digit is that group's index plus one, which this test does
                // not fix.
                Assert.StartsWith("Intro_0", EngineHost.ActiveSceneName);
            }
        }

        [Fact]
        public void APlayerWithTheFirstTwoUnitsStartsTheFirstLevel()
        {
            using (var world = new GameWorld().Boot())
            {
                // The progress changes after the first boot, so only the Restart below sees it.
                SummonTheFirstTwoUnits(world.Globals);
                world.Restart(frames: 60);
                Location first = world.Globals.universe.standardLocations.firstLocation;
                // The expected scene is taken from the first location's experiment level, so the
                // test follows whatever level background that location has.
                Assert.Equal(first.GetExperimentLevel().levelBackground.levelScene, EngineHost.ActiveSceneName);
                Assert.Same(first, ApplicationModel.location);
                Assert.Equal(2, ApplicationModel.playerUnits.Count);
            }
        }

        [Fact]
        public void APlayerWithTheFirstTwoUnitsInIntroGroup2ReplaysIntro3()
        {
            using (var world = new GameWorld().Boot())
            {
                SummonTheFirstTwoUnits(world.Globals);
                // Forcing intro group 2 picks the third intro scene, since the scene number is the
                // group index plus one.
                world.Globals.settings.SetExperimentOverride(ExperimentId.Intro, 2);
                world.Restart(frames: 60);
                Assert.Equal("Intro_03", EngineHost.ActiveSceneName);
            }
        }

        [Fact]
        public void APlayerWhoWonTheFirstLocationStartsInTheWorld()
        {
            using (var world = new GameWorld().Boot())
            {
                SummonTheFirstTwoUnits(world.Globals);
                world.Globals.userProgression.locationProgression.Cheat_SetLocationStartedAndCompleted(world.Globals.universe.standardLocations.firstLocation, Difficulty.Easy);
                world.RunSeconds(1);
                world.Restart(frames: 60);
                Assert.Equal("World", EngineHost.ActiveSceneName);
                // The world map object must also exist in the loaded scene, not just the scene
                // name match.
                Assert.NotNull(GameObject.Find("WorldMap"));
            }
        }

        /// <summary>
        /// Summons the units at index 0 and 1 of playerStartState and puts each one in the lineup
        /// slot of its own element, which gives two units in the lineup.
        /// </summary>
        private static void SummonTheFirstTwoUnits(Globals globals)
        {
            UserProgression progression = globals.userProgression;
            for (int i = 0; i < 2; i++)
            {
                UnitType unit = globals.universe.playerStartState.GetUnit(i);
                progression.unitProgression.Cheat_SummonUnit(unit.data.id);
                progression.unitProgression.UpdateLineup(unit.data.element, unit.data.id);
            }
        }
    }
}
