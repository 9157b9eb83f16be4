/*
 * Request payload raiding a location at a given level and difficulty, all three as strings;
 * RaidLocationResponseDto carries a reward seed and raid state.
 */
using TeltaRex.Client.Web.DTO;

namespace landetor.Client.DTO.Events.GameEvents.Request
{
    public class RaidLocationEventData : EventRequestData
    {
        public string locationId;
        public string levelId;
        public string difficulty;

        public RaidLocationEventData(string locationId, string levelId, string difficulty)
        {
            this.locationId = locationId;
            this.levelId = levelId;
            this.difficulty = difficulty;
            type = "RaidLocationEventData";
        }
    }
}
