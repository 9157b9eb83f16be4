/*
 * Request payload sent when starting a location, describing the level, difficulty, round and
 * optional offline seeds, plus a snapshot of the hero and four colour-keyed lineup units.
 * StartLocationInfoDto groups hero level and hp with one UnitDataDto per colour, and each
 * UnitDataDto holds a unit id, a rank and a list of filled slot numbers. The constructors only
 * copy their arguments, so null units or lists pass through unchanged.
 */
using System.Collections.Generic;

using TeltaRex.Client.Web.DTO;

namespace landetor.Client.DTO.Events.GameEvents.Request
{
    public class StartLocationEventData : EventRequestData
    {
        public string locationId;
        public int lastPlayedVersion;
        public string levelId;
        public string difficulty;
        public string gameRoundId;
        /// <summary>
        /// Nullable, so a caller can omit either offline seed; StartLocationResponseDto carries
        /// non-nullable gameplaySeed and unitLootSeed under matching names.
        /// </summary>
        public int? offlineGameplaySeed;
        public int? offlineUnitLootSeed;
        public StartLocationInfoDto startLocationInfo;

        /// <summary>
        /// levelId, difficulty and gameRoundId are consecutive string parameters, so swapping any
        /// two of them compiles silently.
        /// </summary>
        public StartLocationEventData(
            string locationId,
            int lastPlayedVersion,
            string levelId,
            string difficulty,
            string gameRoundId,
            int? offlineGameplaySeed,
            int? offlineUnitLootSeed,
            StartLocationInfoDto startLocationInfo)
        {
            this.locationId = locationId;
            this.lastPlayedVersion = lastPlayedVersion;
            this.levelId = levelId;
            this.difficulty = difficulty;
            this.gameRoundId = gameRoundId;
            this.offlineGameplaySeed = offlineGameplaySeed;
            this.offlineUnitLootSeed = offlineUnitLootSeed;
            this.startLocationInfo = startLocationInfo;
            type = "StartLocationEventData";
        }

        public class StartLocationInfoDto
        {
            public int heroLevel;
            public int heroHp;
            public UnitDataDto unitRed;
            public UnitDataDto unitGreen;
            public UnitDataDto unitYellow;
            public UnitDataDto unitPurple;

            public StartLocationInfoDto(
                int heroLevel,
                int heroHp,
                UnitDataDto unitRed,
                UnitDataDto unitGreen,
                UnitDataDto unitYellow,
                UnitDataDto unitPurple)
            {
                this.heroLevel = heroLevel;
                this.heroHp = heroHp;
                this.unitRed = unitRed;
                this.unitGreen = unitGreen;
                this.unitYellow = unitYellow;
                this.unitPurple = unitPurple;
            }
        }

        public class UnitDataDto
        {
            public string unitId;
            public int unitRank;
            public List<int> slotsFilled;

            public UnitDataDto(string unitId, int unitRank, List<int> slotsFilled)
            {
                this.unitId = unitId;
                this.unitRank = unitRank;
                this.slotsFilled = slotsFilled;
            }
        }
    }
}
