/*
 * Holds per-level stat changes for hp, mana and spellPower. The table returns either one level's
 * change or the running total up to a level. Both clamp the level to the table.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace landetor.UserProgress
{
    [Serializable]
    public class PlayerLevelStats
    {
        public int hp;
        public int mana;
        public int spellPower;

        public PlayerLevelStats() {
        }

        public void Add(PlayerLevelStats stats) {
            hp += stats.hp;
            mana += stats.mana;
            spellPower += stats.spellPower;
        }
    }

    [Serializable]
    public class PlayerLevelStatsTable : ScriptableObject {
        public List<PlayerLevelStats> levelStats;

        public PlayerLevelStats GetStatsChangeAtLevel(int level)
        {
            // Clamps the level into range. A negative level reads entry 0, and a level past the
            // end reads the last entry. An empty table gives index -1, which throws.
            int adjustedLevel = Math.Min(Math.Max(0, level), levelStats.Count - 1);
            return levelStats[adjustedLevel];
        }

        /// <summary>
        /// Sums entries 0 through the clamped level into a new object. With three entries and level
        /// 5, all three are added. An empty table returns all zeros.
        /// </summary>
        public PlayerLevelStats GetStats(int level) {
            PlayerLevelStats result = new PlayerLevelStats();
            int adjustedLevel = Math.Min(Math.Max(0, level), levelStats.Count - 1);
            for(int i = 0; i <= adjustedLevel; i++) {
                result.Add(levelStats[i]);
            }
            return result;
        }
    }
}
