/*
 * Holds the reward seed for a completed location; the field stays writable.
 */
namespace landetor.Client.Response
{
    public class CompleteLocationResponse
    {
        public int rewardSeed;

        public CompleteLocationResponse(int rewardSeed)
        {
            this.rewardSeed = rewardSeed;
        }
    }
}
