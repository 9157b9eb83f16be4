/*
 * Raid counters; EncounterPlayerStateDto.RaidDto has the same fields plus raidedOnce.
 */
namespace landetor.Client.DTO.Events.GameEvents.Response
{
    public class RaidStateDto
    {
        public int numRaids;
        public int numRestarts;
        public string firstRaidedOn;
    }
}
