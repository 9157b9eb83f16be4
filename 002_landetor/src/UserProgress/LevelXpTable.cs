/*
 * Converts between XP and level using a serialized list of XP thresholds indexed by level.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using TeltaRex.Core.SaveLoading;
using landetor.Content;

namespace landetor.UserProgress
{
    [Serializable]
    public class LevelXpTableData
    {
        public List<int> levelXp;

        /// <summary>
        /// Returns the last index whose threshold xp reaches, or 1 if none does: with [0,100,250]
        /// and 150 XP the result is 1.
        /// </summary>
        public int GetLevel(int xp)
        {
            int ret = 1;
            for (int i = 0; i < levelXp.Count; i++)
            {
                int neededXp = levelXp[i];
                if (xp >= neededXp)
                {
                    ret = i;
                }
            }
            
            return ret;
        }

        public int GetXp(int level)
        {
            if (levelXp.Count > 0)
            {
                // Levels past the table use the last entry; an empty table gives 0.
                return levelXp[Math.Min(level, levelXp.Count - 1)];
            }
            
            return 0;
        }
    }
    
    public class LevelXpTable : SPScriptableObject
    {
        public LevelXpTableData data;
    }
}
