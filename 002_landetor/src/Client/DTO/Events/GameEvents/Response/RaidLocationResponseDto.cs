/*
 * Response body for a raid, holding a reward seed and a RaidStateDto.
 */
namespace landetor.Client.DTO.Events.GameEvents.Response
{
    public class RaidLocationResponseDto
    {
        public int rewardSeed;
        public RaidStateDto raidState;
    }
}
