/*
 * Holds the reward seed returned for a quest claim, fixed at construction.
 */
namespace landetor.Client.Response
{
    public class ClaimQuestResponse
    {
        public readonly int rewardSeed;

        public ClaimQuestResponse(int rewardSeed)
        {
            this.rewardSeed = rewardSeed;
        }
    }
}
