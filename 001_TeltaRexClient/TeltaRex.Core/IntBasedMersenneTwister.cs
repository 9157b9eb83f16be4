using CenterSpace.Free;

namespace TeltaRex.Core
{
    /// <summary>
    /// The game's random generator: a Mersenne Twister seeded with the int seeds the server and
    /// SeedGenerator hand out, so a seed always gives the same battle.
    /// </summary>
    public class IntBasedMersenneTwister : MersenneTwister
    {
        public IntBasedMersenneTwister(int seed) : base(seed)
        {
        }
    }
}
