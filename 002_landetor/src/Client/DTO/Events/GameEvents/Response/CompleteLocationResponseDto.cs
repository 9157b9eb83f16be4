/*
 * Response body for a completed location, holding only a reward seed.
 */
namespace landetor.Client.DTO.Events.GameEvents.Response
{
    public class CompleteLocationResponseDto
    {
        public int rewardSeed;
    }
}
