/*
 * Response body for starting a location: gameplay and unit loot seeds plus raid state.
 */
namespace landetor.Client.DTO.Events.GameEvents.Response
{
    public class StartLocationResponseDto
    {
        public int gameplaySeed;
        public int unitLootSeed;
        public RaidStateDto raidState;
    }
}
