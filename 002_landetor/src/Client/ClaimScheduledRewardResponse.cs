/*
 * Carries the result of claiming a scheduled reward: the count of rewards claimed so far and the
 * claim time, both fixed at construction.
 */
using System;

namespace landetor.Client
{
    public class ClaimScheduledRewardResponse
    {
        public readonly int numClaimedRewards;
        public readonly DateTime lastClaimedOn;

        public ClaimScheduledRewardResponse(int numClaimedRewards, DateTime lastClaimedOn)
        {
            this.numClaimedRewards = numClaimedRewards;
            this.lastClaimedOn = lastClaimedOn;
        }
    }
}
