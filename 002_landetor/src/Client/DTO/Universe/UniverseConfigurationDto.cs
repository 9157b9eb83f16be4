/*
 * Plain data holders describe a game universe: locations and their encounters, locks, loot nodes
 * and chests, quests, products, schedulers, unit types, experiments and the player's start state,
 * all gathered under UniverseConfigurationDto. The classes expose public fields and have no
 * behavior beyond a few constructors and three IsDefault checks. Objects refer to each other
 * either by nesting or by string id fields that nothing here resolves. Many list and dictionary
 * fields start empty, but several start null, and the IsDefault checks depend on that difference
 * between null and set. QuestObjectiveConfigurationDto and SchedulerDataConfigurationDto are base
 * classes holding a type string, and their subclasses add their own fields.
 */
using System.Collections.Generic;

namespace landetor.Client.DTO.Universe {
    public class SpawnerDefinitionDto {
        /// <summary>
        /// Starts as an empty list, so code can add weights or loop over them without a null check.
        /// The numeric fields below default to zero and are not checked against each other here.
        /// </summary>
        public List<UnitSpawnWeightDto> unitSpawnWeights = new List<UnitSpawnWeightDto>();
        public float spawnChance;
        public int spawnTurnInsurance;
        public int minTurnsBetweenSpawns;
        public bool randomUnits;
        public int startDelay;
        public int delayAfterDeathOfSpawnedUnit;
        public int maxSpawnedUnits;
    }

    public class UnitSpawnWeightDto {
        public string unitId;
        public string unitForm;
        public float weight;
        public WaveItemInstanceDataDto waveItemInstanceData;
    }

    /// <summary>
    /// Values are stored as lists of key/value pairs rather than dictionaries, so the same key may
    /// appear more than once and the order of entries is kept; any lookup by key has to decide
    /// which duplicate wins.
    /// </summary>
    public class WaveItemInstanceDataDto {
        public List<IntPairDto> ints = new List<IntPairDto>();
        public List<BoolPairDto> bools = new List<BoolPairDto>();
    } 
    
    public class IntPairDto {
        public string key;
        public int value;
    }

    public class BoolPairDto {
        public string key;
        public bool value;
    }
    
    public class UnitDifficultyDto {
        public string unitId;
        public int enemyLevelAdjustment;
    }

    public class MoveTurnDto {
        public int turn;
        public int moves;
        public bool showTurnSequence;
        public bool endWhenAllUnitsMatched;
    }
    
    public class GameEndConditionsDto {
        public int winAfterTurns;
        public int loseAfterTurns;
    }
    
    public class LevelRestrictionsDto {
        public bool forceRanged;
    }
    
    /// <summary>
    /// The base holds only a type string. GenericSchedulerConfigurationDto adds its timing fields
    /// on top, and the type string is not tied to the runtime class by anything in this file.
    /// </summary>
    public class SchedulerDataConfigurationDto {
        public string type;
    }

    public class GenericSchedulerConfigurationDto : SchedulerDataConfigurationDto {
        public string startTime;
        public string endTime;
        public DurationConfigurationDto openDuration;
        public DurationConfigurationDto closedDuration;
    }

    /// <summary>
    /// Root object for the whole configuration. properties and unlockProgression start null, while
    /// every other member starts as an empty collection or a fresh object, so only those two need a
    /// null check on a freshly built instance.
    /// </summary>
    public class UniverseConfigurationDto {
        public PropertiesConfigurationDto properties;
        public UnlockProgressionConfigurationDto unlockProgression;
        public List<LocationConfigurationDto> locations = new List<LocationConfigurationDto>();
        public List<LevelDto> levels = new List<LevelDto>();
        public PlayerStartStateConfigurationDto playerStartState = new PlayerStartStateConfigurationDto();
        public List<ItemDataConfigurationDto> items = new List<ItemDataConfigurationDto>();
        public List<LootNodeConfigurationDto> lootNodes = new List<LootNodeConfigurationDto>();
        public List<SchedulerConfigurationDto> schedulers = new List<SchedulerConfigurationDto>();
        public List<UnitTypeConfigurationDto> unitTypes = new List<UnitTypeConfigurationDto>();
        public List<RecipeConfigurationDto> recipes = new List<RecipeConfigurationDto>();
        /// <summary>
        /// These dictionaries are keyed by string, and their values also carry their own id fields
        /// (chestId, questId, id). Nothing here forces a key to equal the id inside its value.
        /// </summary>
        public Dictionary<string, ProductConfigurationDto> products = new Dictionary<string, ProductConfigurationDto>();
        public Dictionary<string, ChestConfigurationDto> chests = new Dictionary<string, ChestConfigurationDto>();
        public Dictionary<string, QuestConfigurationDto> quests = new Dictionary<string, QuestConfigurationDto>();
        public Dictionary<string, LevelXpTableConfigurationDto> levelXpTables = new Dictionary<string, LevelXpTableConfigurationDto>();
        public LevelXpTableConfigurationDto playerLevelXpTable = new LevelXpTableConfigurationDto();
        public EnergyBumpTableConfigurationDto levelEnergyBumpTable = new EnergyBumpTableConfigurationDto();
        public EnergyBumpTableConfigurationDto levelMaxEnergyBumpTable = new EnergyBumpTableConfigurationDto();
        public Dictionary<string, RewardScheduleConfigurationDto> rewardSchedules = new Dictionary<string, RewardScheduleConfigurationDto>();
        public Dictionary<string, ExperimentConfigurationDto> experiments = new Dictionary<string, ExperimentConfigurationDto>();
    }

    public class ExperimentConfigurationDto {
        public string experimentId;
        public bool assignableFromClient;
        public List<ExperimentGroupConfigurationDto> groups = new List<ExperimentGroupConfigurationDto>();
    }

    public class ExperimentGroupConfigurationDto {
        public int weight;
        public string description;
        public ExperimentGroupTestDataDto experimentGroupTestData;
    }

    public class ExperimentGroupTestDataDto {
        /// <summary>
        /// Unlike lootItemMappings below, this list has no initializer and is null until it is
        /// assigned.
        /// </summary>
        public List<LocationTestConfigurationDto> locationTestConfigurations;
        public Dictionary<string, string> lootItemMappings = new Dictionary<string, string>();
    }

    public class LocationTestConfigurationDto {
        public string locationId;
        public List<EncounterConfigurationDto> encounters = new List<EncounterConfigurationDto>();
    }

    /// <summary>
    /// The two rank lists are independent, and nothing here makes their lengths match, so code that
    /// indexes both by the same rank must check each count on its own.
    /// </summary>
    public class UnitRankCostConfigurationDto {
        public List<int> shardsAtRank = new List<int>();
        public List<int> goldCostToSlotInAtRank = new List<int>();
    }

    public class ChestConfigurationDto {
        public string chestId;
        public string lootNodeId;
        public int upgradeChance;
        public string upgradeChestId;
    }

    public class QuestConfigurationDto {
        public string questId;
        public string questType;
        public bool devQuest;
        public string questStartLocationId;
        public string questClaimLocationId;
        /// <summary>
        /// The @ prefix lets the C# keyword lock be used as a field name; the field itself is named
        /// lock. It starts null, and LockConfigurationDto.IsDefault tells an assigned but empty
        /// lock apart from a real one.
        /// </summary>
        public LockConfigurationDto @lock;
        public List<QuestObjectiveConfigurationDto> objectives = new List<QuestObjectiveConfigurationDto>();
        public QuestRewardConfigurationDto questReward = new QuestRewardConfigurationDto();
    }

    public class QuestRewardConfigurationDto {
        public LootRewardConfigurationDto lootReward;
        public bool requiresOnline;
    }

    /// <summary>
    /// Base type for objectives. The subclasses below add counts and filters, and the two empty
    /// subclasses differ from this base only by their runtime type.
    /// </summary>
    public class QuestObjectiveConfigurationDto {
        public string type;
    }

    public class SlotOrUpgradeUnitQuestObjectiveConfigurationDto : QuestObjectiveConfigurationDto {}

    public class CompleteAllDailyQuestsObjectiveConfigurationDto : QuestObjectiveConfigurationDto {}

    public class RaidLocationsQuestObjectiveConfigurationDto : QuestObjectiveConfigurationDto {
        public int raidCount;
    }

    public class PlayLocationsQuestObjectiveConfigurationDto : QuestObjectiveConfigurationDto {
        public int locationCount;
        public bool requiresLocationComplete;
        public List<string> difficulties = new List<string>();
        public List<string> locationIds = new List<string>();
    }

    public class KillEnemyUnitTypesQuestObjectiveConfigurationDto : QuestObjectiveConfigurationDto {
        public int killCount;
        public List<string> killUnits = new List<string>();
    }

    public class EnergyBumpTableConfigurationDto {
        public List<int> energyBump = new List<int>();
    }
    
    public class LevelXpTableConfigurationDto {
        public List<int> levelXp = new List<int>();
    }
    
    public class RecipeConfigurationDto {
        public string recipeId;
        public List<ItemAmountConfigurationDto> components = new List<ItemAmountConfigurationDto>();
        public List<ItemAmountConfigurationDto> results = new List<ItemAmountConfigurationDto>();
    }

    public class ProductConfigurationDto {
        public string id;
        public ProductCostConfigurationDto cost;
        public ProductContentConfigurationDto content;
    }

    public class ProductCostConfigurationDto {
        public int gold;
        public int hc;
    }

    public class ProductContentConfigurationDto {
        public LootRewardConfigurationDto lootReward;
        public int energy;
        public bool requiresOnline;
    }

    public class StandardItemsDto {
        public string goldItemId;
        public string hcItemId;
        public string raidTicketItemId;
    }

    public class StandardProductsDto {
        public string restartRaidProductId;
    }

    public class PropertiesConfigurationDto {
        /// <summary>
        /// Starts null, unlike the three members below it, which start as fresh objects.
        /// </summary>
        public UnitRankCostConfigurationDto globalUnitRankCost;
        public DifficultySettingConfigurationDto difficultySetting = new DifficultySettingConfigurationDto();
        public StandardItemsDto standardItems = new StandardItemsDto();
        public StandardProductsDto standardProducts = new StandardProductsDto();

        public class DifficultySettingConfigurationDto {
            public int eliteDifficultyBump;
            public int heroicDifficultyBump;
        }
    }
    
    public class UnlockProgressionConfigurationDto {
        public string unlock2x2AfterLocation;
        public string unlockDeleteAfterLocation;
        public string unlockWallsAfterLocation;
        public string unlockMovesAfterLocation;
        public string unlockReinforceAfterLocation;
        public string unlockColorBombAfterLocation;
        public string unlockTLAfterLocation;
        public string matchFiveUnitId;
    }
    
    public class SchedulerConfigurationDto {
        public string schedulerId;
        public int openForMinimumMinutes;
        /// <summary>
        /// Declared as the base type, so it can hold a GenericSchedulerConfigurationDto or any
        /// other subclass; reading the subclass fields needs a cast.
        /// </summary>
        public SchedulerDataConfigurationDto schedulerData;
    }
    
    public class DungeonConfigurationDto {
        public string dungeonId;
        public string unlockedByLocation;
        public string unlockedByItem;
        public List<LocationConfigurationDto> locations = new List<LocationConfigurationDto>();

        /// <summary>
        /// Replaces the initializer's empty list with the caller's reference, so passing null
        /// leaves locations null. Declaring this constructor also removes the implicit
        /// parameterless one.
        /// </summary>
        public DungeonConfigurationDto(string dungeonId, string unlockedByLocation, string unlockedByItem, List<LocationConfigurationDto> locations) {
            this.dungeonId = dungeonId;
            this.unlockedByLocation = unlockedByLocation;
            this.unlockedByItem = unlockedByItem;
            this.locations = locations;
        }
    }

    public class LocationConfigurationDto {
        public string locationId;
        public string locationMarkerId;
        public int locationOrder;
        public List<EncounterConfigurationDto> encounters;
        public LockConfigurationDto @lock;
        public DungeonPropertiesConfigurationDto dungeonProperties;
        public bool trainingLevel;
        /// <summary>
        /// Setting encounters here means every instance built through this constructor starts with
        /// an empty, non-null list.
        /// </summary>
        public LocationConfigurationDto() {
            encounters = new List<EncounterConfigurationDto>();
        }
    }

    public class RaidConfigurationDto {
        public int numRaidsPerRestart;
    }
    
    public class DungeonPropertiesConfigurationDto {
        public bool completeOnCompletingLocations;
        public bool resetLocationsOnComplete;
        public bool pug;
    }

    public class EncounterConfigurationDto {
        public string levelId;
        public int enemyLevel;
        public bool baseEnemyLevelFollowsPlayerLevel;
        public int energyCost;
        public EncounterRewardConfigurationDto encounterReward;
        public string afterCompleteState;
        public bool startRequiresOnline;
        public RaidConfigurationDto raidConfiguration;
        public string schedulerId;
    }

    public class LockConfigurationDto {
        public List<ItemAmountConfigurationDto> requiredItems;
        public List<ItemAmountConfigurationDto> spendItems;
        public List<string> requiredCompletedOnceLocationIds;
        public List<string> requiredCurrentlyCompletedLocationIds;
        /// <summary>
        /// Nullable, so "not set" can be stored separately from zero, although IsDefault treats
        /// null and 0 the same way.
        /// </summary>
        public int? requiredHeroLevel;
        public int? maxHeroLevel;
        public List<string> requiredUnitIds;
        public string schedulerId;

        /// <summary>
        /// Reports whether this lock sets no requirement. A null or zero hero level counts as
        /// unset, and an empty scheduler id counts the same as null.
        /// requiredCurrentlyCompletedLocationIds is checked against null like the other lists.
        /// </summary>
        public bool IsDefault() {
            // The lists are compared with null, not checked for emptiness. A lock whose
            // requiredItems is an empty list therefore returns false, while a freshly built lock,
            // whose fields all start null or zero, returns true.
            return requiredItems == null && spendItems == null && requiredCompletedOnceLocationIds == null && requiredCurrentlyCompletedLocationIds == null && (requiredHeroLevel == null || requiredHeroLevel == 0) &&
                   (maxHeroLevel == null || maxHeroLevel == 0) && requiredUnitIds == null && string.IsNullOrEmpty(schedulerId);
        }
    }

    public class PlayerStartStateConfigurationDto {
        public EnergyStartStateConfigurationDto energyStartState = new EnergyStartStateConfigurationDto();
        public EquipmentStartStateConfigurationDto equipmentStartState = new EquipmentStartStateConfigurationDto();
    }
    
    public class EquipmentSlotDto {
        public string equipmentSlot;
        public string itemId;

        /// <summary>
        /// The only constructor takes both values, so an instance cannot be built without them.
        /// </summary>
        public EquipmentSlotDto(string equipmentSlot, string itemId) {
            this.equipmentSlot = equipmentSlot;
            this.itemId = itemId;
        }
    }

    public class EquipmentStartStateConfigurationDto {
        public List<EquipmentSlotDto> equipmentSlots = new List<EquipmentSlotDto>();
    }

    public class EnergyStartStateConfigurationDto {
        public int maxEnergy;
        public int energyRechargeRateInMinutes;
    }
    
    public class DurationConfigurationDto {
        public int days;
        public int hours;
        public int minutes;
        public int seconds;

        /// <summary>
        /// Returns true only when every component is zero; the parts are not added up. For example,
        /// hours = 1 and minutes = -60 returns false even though the total is zero.
        /// </summary>
        public bool IsDefault() {
            return days == 0 && hours == 0 && minutes == 0 && seconds == 0;
        }
    }
    
    public class UnitRankRunesConfigurationDto {
        public List<string> runes = new List<string>();
        public int rankUpGoldCost;
        public DurationConfigurationDto rankUpTime;
    }
    
    public class UnitRuneTableConfigurationDto {
        public List<UnitRankRunesConfigurationDto> ranks;
    }

    public class UnitTypeConfigurationDto {
        public string id;
        public UnitRuneTableConfigurationDto unitRuneTable;
        public UnitRewardConfigurationDto unitReward;
        public UnitRankCostConfigurationDto unitRankCost;
        public string unitShardItemId;
    }
    
    public class UnitRewardConfigurationDto {
        public string chestId;
        public List<string> lootNodeIds = new List<string>();
    }

    public class ItemDataConfigurationDto {
        public string itemId;
        public string category;
        public string name;
        public SummoningStoneDataConfigurationDto summoningStoneData;
        public StatueDataConfigurationDto statueData;
    }

    public class StatueDataConfigurationDto {
        public int requiresRank;
        public string slot;
    }

    public class SummoningStoneDataConfigurationDto {
        public int numNeeded;
        public int summonsAtRank;
        public string unitId;
    }

    public class ItemAmountConfigurationDto {
        public string itemId;
        public int amount;

        /// <summary>
        /// With no parameterless constructor, every item amount must be built with an id and an
        /// amount. Nothing here rejects a zero or negative amount.
        /// </summary>
        public ItemAmountConfigurationDto(string itemId, int amount) {
            this.itemId = itemId;
            this.amount = amount;
        }
    }

    /// <summary>
    /// Each roll has both a lootNodeId and an itemNode field, and the min/max pairs are plain ints.
    /// Nothing here checks that only one target is set or that each min is at most its max.
    /// </summary>
    public class LootRollConfigurationDto {
        public int levelRangeMin;
        public int levelRangeMax;
        public int weight;
        public int minRolls;
        public int maxRolls;
        
        public string lootNodeId;
        public ItemNodeConfigurationDto itemNode;
    }

    public class LootNodeConfigurationDto {
        public string lootNodeId;
        public int numRollsMin;
        public int numRollsMax;
        /// <summary>
        /// Has no initializer and stays null until it is assigned, so code that walks a node's
        /// rolls must handle null.
        /// </summary>
        public List<LootRollConfigurationDto> rolls;
    }

    public class EncounterRewardConfigurationDto {
        public LootRewardConfigurationDto lootReward;
        public LootRewardConfigurationDto firstTimeLootReward;
        public bool requiresOnline;
    }
    
    public class LootRewardConfigurationDto {
        public int numChests;
        public string chestId;
        public string orLootNodeId;
        public int xp;
        /// <summary>
        /// Starts null, unlike ScheduledRewardConfigurationDto.guaranteedItems. Keeping it null is
        /// what lets IsDefault report an untouched reward as default.
        /// </summary>
        public List<ItemAmountConfigurationDto> guaranteedItems;

        /// <summary>
        /// Empty strings count the same as null for the two ids. guaranteedItems must be null, not
        /// just empty. For example, chestId "" with orLootNodeId null, guaranteedItems null and
        /// numChests 0 returns true, but assigning an empty list to guaranteedItems makes it false.
        /// The xp field is not read here.
        /// </summary>
        public bool IsDefault() {
            return string.IsNullOrEmpty(chestId) && string.IsNullOrEmpty(orLootNodeId) && guaranteedItems == null && numChests == 0;
        }
    }

    public class ItemNodeConfigurationDto {
        public string itemId;
        public int min;
        public int max;
    }

    public class ScheduledRewardConfigurationDto {
        /// <summary>
        /// Starts empty, so each scheduled reward can be looped over with no null check.
        /// </summary>
        public List<ItemAmountConfigurationDto> guaranteedItems = new List<ItemAmountConfigurationDto>();
    }
    
    public class RewardScheduleConfigurationDto {
        public string rewardScheduleId;
        public string schedulerId;
        public List<ScheduledRewardConfigurationDto> rewards = new List<ScheduledRewardConfigurationDto>();
    }
}
