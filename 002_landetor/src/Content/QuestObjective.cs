using System;
using System.Collections.Generic;
using landetor.Game;

namespace landetor.Content
{
    /// <summary>
    /// One goal of a quest. Which fields apply depends on the objective type.
    /// </summary>
    [Serializable]
    public class QuestObjective
    {
        // WARNING! Serialized by ordinal in the content data: the ordinals must not change.
        public enum QuestObjectiveType
        {
            Undefined = 0,
            PlayLocations = 1,
            KillEnemyUnitTypes = 2,
            ReachPlayerLevel = 3,
            CompleteAllDailyQuests = 4,
            SlotOrUpgradeUnit = 5,
            RaidLocation = 6
        }

        public QuestObjectiveType questObjectiveType;

        [UnityEngine.Header("PlayLocations")]
        public int completeNumLocations;
        /// <summary>
        /// When set, only won games count.
        /// </summary>
        public bool requiredLocationsComplete;
        /// <summary>
        /// Empty lists accept any location or difficulty.
        /// </summary>
        public List<Location> validLocations = new List<Location>();
        public List<Difficulty> validDifficulties = new List<Difficulty>();
        public string progressText;

        [UnityEngine.Header("KillEnemyUnitTypes")]
        public UnitType killEnemy;
        public int killCount;

        [UnityEngine.Header("ReachPlayerLevel")]
        public int reachPlayerLevel;

        [UnityEngine.Header("RaidLocation")]
        public int raidCount;
    }
}
