/*
 * Player state tree: PlayerStateDto holds dungeons, a timestamp string and the hero, and
 * HeroPlayerStateDto branches into lineup, equipment, inventory, units, progress, energy, quests,
 * reward schedules and experiments. PlayerStateTranslator.FromJson builds the whole tree from a
 * JSON string through Newtonsoft.Json, matching JSON properties to the public field names. No
 * field is initialized, so any branch missing from the JSON stays null, 0 or false, and readers
 * must check before descending.
 */
using System.Collections.Generic;

using landetor.Client.DTO.Common;
using landetor.Client.DTO.GameEvents.Common;

using TeltaRex.Core;

namespace landetor.Client.DTO.PlayerState
{
    public class PlayerStateDto
    {
        public List<Dungeon> dungeons;
        /// <summary>
        /// Times here and below, such as lastClaimedOn and startedOn, are kept as strings; nothing
        /// in these types parses them.
        /// </summary>
        public string timestamp;
        public HeroPlayerStateDto hero;

        [Preserve]
        public PlayerStateDto()
        {
        }
    }

    public class HeroPlayerStateDto
    {
        public string name;
        public string avatar;
        public int experience;
        public LineupDto lineup;
        public EquipmentDto equipment;
        public InventoryPlayerStateDto inventory;
        public UnitsDto units;
        public ProgressPlayerStateDto progress;
        public EnergyPlayerStateDto energy;
        public QuestsPlayerStateDto quests;
        public RewardSchedulesPlayerStateDto rewardSchedules;
        public ExperimentsDto experiments;

        [Preserve]
        public HeroPlayerStateDto()
        {
        }
    }

    /// <summary>
    /// Wraps the list in an object, so the JSON nests it as experiments.experiments under the hero;
    /// quests and rewardSchedules follow the same wrapper pattern.
    /// </summary>
    public class ExperimentsDto
    {
        public List<ExperimentDto> experiments;
    }

    public class ExperimentDto
    {
        public string experimentId;
        /// <summary>
        /// Matches the experimentId and groupIndex fields sent by AssignToExperimentGroupEventData
        /// and AcknowledgeExperimentGroupEventData.
        /// </summary>
        public int groupIndex;
        public bool acknowledged;
    }

    public class RewardSchedulesPlayerStateDto
    {
        public List<RewardSchedulePlayerStateDto> rewardSchedules;
    }

    public class RewardSchedulePlayerStateDto
    {
        public string rewardScheduleId;
        public int numClaimedRewards;
        public string lastClaimedOn;
    }

    public class QuestsPlayerStateDto
    {
        public List<QuestPlayerStateDto> quests;

        [Preserve]
        public QuestsPlayerStateDto()
        {
        }
    }

    public class QuestPlayerStateDto
    {
        public string questId;
        public string questStatus;
        public string createdOn;
        public string claimedOn;
        public bool claimedOnce;
        public LocationLockStatusPlayerStateDto @lock;
        public List<QuestObjectivePlayerStateDto> objectives;

        [Preserve]
        public QuestPlayerStateDto()
        {
        }
    }

    public class QuestObjectivePlayerStateDto
    {
        public string type;
        public int playedLocations;
        public bool slotted;
        public bool upgraded;
        public int raidCount;

        [Preserve]
        public QuestObjectivePlayerStateDto()
        {
        }
    }

    public class ProgressPlayerStateDto
    {
        public List<LocationPlayerStateDto> locations;

        [Preserve]
        public ProgressPlayerStateDto()
        {
        }
    }

    public class EnergyPlayerStateDto
    {
        public int currentAmount;
        public int maxAmount;
        public string lastUpdatedThreshold;
        public int energyDelayInMinutes;

        [Preserve]
        public EnergyPlayerStateDto()
        {
        }
    }

    public class LocationPlayerStateDto
    {
        public string locationId;
        public List<EncounterPlayerStateDto> encounters;
        public LocationLockStatusPlayerStateDto @lock;

        [Preserve]
        public LocationPlayerStateDto()
        {
        }
    }

    public class LocationLockStatusPlayerStateDto
    {
        public string lockStatus;
        public string startedOn;

        [Preserve]
        public LocationLockStatusPlayerStateDto()
        {
        }
    }

    public class EncounterPlayerStateDto
    {
        public string encounterStatus;
        public bool completed;
        public bool completedOnce;
        public int lastPlayedLevelVersion;
        public RaidDto raid;

        [Preserve]
        public EncounterPlayerStateDto()
        {
        }

        /// <summary>
        /// Same counters as RaidStateDto plus raidedOnce.
        /// </summary>
        public class RaidDto
        {
            public int numRaids;
            public int numRestarts;
            public string firstRaidedOn;
            public bool raidedOnce;

            [Preserve]
            public RaidDto()
            {
            }
        }
    }

    public class InventoryPlayerStateDto
    {
        public List<PlayerItemPlayerStateDto> items;

        [Preserve]
        public InventoryPlayerStateDto()
        {
        }
    }

    public class PlayerItemPlayerStateDto
    {
        public string itemId;
        public int amount;

        [Preserve]
        public PlayerItemPlayerStateDto()
        {
        }
    }

    public class PlayerStateTranslator
    {
        public PlayerStateTranslator()
        {

        }

        /// <summary>
        /// Static, so no translator instance is needed; the empty instance constructor adds
        /// nothing.
        /// </summary>
        public static PlayerStateDto FromJson(string json)
        {
            return Newtonsoft.Json.JsonConvert.DeserializeObject<PlayerStateDto>(json);
        }
    }
}
