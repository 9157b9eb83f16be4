/*
 * Request payload reporting a failed location with the same four fields as
 * CompleteLocationEventData; only the type tag differs.
 */
using TeltaRex.Client.Web.DTO;
using landetor.Client.DTO.GameEvents.Common;

namespace landetor.Client.DTO.Events.GameEvents.Request
{
    public class FailLocationEventData : EventRequestData
    {
        public string locationId;
        public string gameRoundId;
        public LevelPlayDataDto levelPlayData;
        public LootDataDto lootData;

        /// <summary>
        /// Takes play data before loot, the reverse of CompleteLocationEventData; those two are
        /// distinct class types, so swapping them fails to compile, unlike swapping the two string
        /// ids.
        /// </summary>
        public FailLocationEventData(
            string locationId,
            LevelPlayDataDto levelPlayData,
            LootDataDto lootData,
            string gameRoundId)
        {
            this.locationId = locationId;
            this.levelPlayData = levelPlayData;
            this.lootData = lootData;
            this.gameRoundId = gameRoundId;
            this.type = "FailLocationEventData";
        }
    }
}
