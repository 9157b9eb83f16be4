/*
 * Pairs a raid's reward seed with the raid state after it; both fields stay writable after
 * construction.
 */
using landetor.Assets.Source.Client.Response;

namespace landetor.Client.Response
{
    public class RaidLocationResponse
    {
        public int rewardSeed;
        public RaidState raidState;

        public RaidLocationResponse(int rewardSeed, RaidState raidState)
        {
            this.rewardSeed = rewardSeed;
            this.raidState = raidState;
        }
    }
}
