/*
 * Holds a game's content and settings in one asset: unlocks, standard locations and items, XP and
 * stat tables, reward schedules, baselines, quests, chests, items, units, locations, levels, raid
 * and start-state settings, and difficulty values. The Get methods each scan one of these lists in
 * order and return the first entry whose id matches, or null when none does. Because they stop at
 * the first match, an id that appears twice always resolves to the earlier entry in its list.
 * GetLocationForLevel and GetNextLocation also skip or down-rank entries flagged as dev.
 */
using System.Collections.Generic;

using UnityEngine;

namespace landetor.Game
{
    public class Universe : Content.SPScriptableObject {

        public Unlocks unlocks;
        public StandardLocations standardLocations;
        public StandardItems standardItems;

		public UserProgress.LevelXpTable playerLevelXpTable;
		public UserProgress.PlayerLevelStatsTable playerLevelStatsTable;
        public EnergySettings energySettings;
        public List<Content.RewardSchedule> rewardSchedules;
		public Products.Products products;
        public Baseline.BaselineDefinition defaultPlayerBaseline;
        public Baseline.BaselineDefinition defaultEnemyBaseline;
		public List<Content.Quest> quests;
        public List<Content.BountyVillain> bountyVillains;
        public List<Loot.Chest> chests;
        public List<Content.Item> items;
        public List<UnitType> units;
        public List<Loot.LootNode> lootNodes;
        public List<Content.Recipe> recipes;
        public List<Scheduler> schedulers;

		public List<UserProgress.LevelXpTable> levelXpTables;

        public List<Location> locations;
        public List<GameLogic.Level> levels;


        public List<UnitType> rankUpTutorialUnits;

        public List<UnitType> forcedAbilityTutorialUnits;
        public Content.UnitRankCost unitRankCost;
        public RaidConfiguration raidConfiguration;

        public PlayerStartState playerStartState;

        [Header("Experiments")]
        public Content.ExperimentConfiguration experiments;
        
        [Header("Game Difficulty")]
        public int eliteDifficultyBump;
        public int heroicDifficultyBump;
        [Header("Game Difficulty")]
        public int crusadeStamina = 1;

        [Header("Intro")]
        public GameLogic.Replay.ReplayDataAsset introReplayAsset;
        public IntroSetup introSetup;

        [System.Serializable]
        public class RaidConfiguration
        {
            public int numRaidsPerRestart;
            public Scheduler scheduler;
        }

        [System.Serializable]
        public class PlayerStartState
        {
            public List<Content.Item> equipment;
            public List<Loot.ItemAmount> inventory;
            /// <summary>
            /// Reads the inventory entry at position unitNumber and returns the unit unlocked by
            /// that item's summoning stone data. An index outside the inventory list makes the List
            /// indexer throw.
            /// </summary>
            public UnitType GetUnit(int unitNumber)
            {
                return inventory[unitNumber].item.GetSummoningStoneData().unlocks;
            }
        }

        public Content.Quest GetQuest(string id)
        {
            foreach (Content.Quest q in quests)
            {
                if (q.id == id)
                {
                    return q;
                }
            }

            return null;
        }

        public Loot.Chest GetChest(string id)
        {
            foreach (Loot.Chest c in chests)
            {
                if (c.id == id)
                {
                    return c;
                }
            }

            return null;
        }

        public Location GetLocation(string locationId)
        {
            foreach (Location l in locations)
            {
                if (l.id == locationId)
                {
                    return l;
                }
            }

            return null;
        }

        /// <summary>
        /// Levels are matched on their data.id rather than on a field of the level itself.
        /// </summary>
        public GameLogic.Level GetLevel(string levelId)
        {
            foreach (GameLogic.Level l in levels)
            {
                if (l.data.id == levelId)
                {
                    return l;
                }
            }

            return null;
        }

        /// <summary>
        /// Prefers a location that is not flagged dev. For matches A (dev), B, C in list order: A
        /// is taken first, B replaces it because A is dev, and C does not replace B. So the result
        /// is the first non-dev match. If every match is dev, each one replaces the one before, and
        /// the last dev match is returned.
        /// </summary>
        public Location GetLocationForLevel(string levelId)
        {
            Location unforcedMatch = null;

            foreach (Location l in locations)
            {
                // The Unity bool test on l.level skips locations whose level is unset before
                // data.id is read.
                if (l.level && l.level.data.id == levelId)
                {
                    if (unforcedMatch == null || unforcedMatch.dev)
                    {
                        unforcedMatch = l;
                    }
                }
            }

            return unforcedMatch;
        }

        public Location GetLocationForLocationMarker(string locationMarkerId)
        {
            for (int i = 0; i < locations.Count; i++)
            {
                Location l = locations[i];
                if (l.locationMarkerId == locationMarkerId)
                {
                    return l;
                }
            }

            return null;
        }

        /// <summary>
        /// Returns the first location in list order that has no active lock, is unlocked by
        /// forLocation's id and is not dev. A null forLocation returns null without scanning.
        /// </summary>
        public Location GetNextLocation(Location forLocation)
        {
            if (forLocation)
            {
                for (int i = 0; i < locations.Count; i++)
                {
                    Location l = locations[i];
                    if (!l.unlockCriteria.IsActiveLock() && l.IsUnlockedBy(forLocation.id) && !l.dev)
                    {
                        return l;
                    }
                }
            }

            return null;
        }

        public UnitType GetUnit(string unitId)
        {
            for (int i = 0; i < units.Count; i++)
            {
                UnitType u = units[i];
                if (u.data.id == unitId)
                {
                    return u;
                }
            }

            return null;
        }
    }
}
