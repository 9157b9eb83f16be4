/*
 * Provides the IntBasedMersenneTwister used for random numbers in game logic.
 */
using TeltaRex.Core;

namespace landetor.GameLogic
{
    public interface IGameRandomProvider
    {
        IntBasedMersenneTwister GetGameRandom();
    }
}
