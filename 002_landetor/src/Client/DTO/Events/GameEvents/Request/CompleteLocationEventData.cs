/*
 * Request payload reporting a completed location: the location and round ids, the level's play
 * statistics and the loot gathered.
 */
using TeltaRex.Client.Web.DTO;
using landetor.Client.DTO.GameEvents.Common;

namespace landetor.Client.DTO.Events.GameEvents.Request
{
    public class CompleteLocationEventData : EventRequestData
    {
        public string locationId;
        public string gameRoundId;
        public LevelPlayDataDto levelPlayData;
        public LootDataDto lootData;

        /// <summary>
        /// Parameter order (location, loot, play data, round) differs from FailLocationEventData's
        /// (location, play data, loot, round), so callers moving between them must reorder
        /// arguments.
        /// </summary>
        public CompleteLocationEventData(
            string locationId,
            LootDataDto lootData,
            LevelPlayDataDto levelPlayData,
            string gameRoundId)
        {
            this.lootData = lootData;
            this.levelPlayData = levelPlayData;
            this.gameRoundId = gameRoundId;
            this.locationId = locationId;
            this.type = "CompleteLocationEventData";
        }
    }
}
