using System;
using System.Collections.Generic;
using landetor.Game.Loot;
using landetor.UserProgress;

namespace landetor.Assets.Source.Server
{
    /// <summary>
    /// One strength step of a bounty villain: the enemy level, the config of each unit of the
    /// villain's unit setup (same order), and the reward for beating it.
    /// </summary>
    [Serializable]
    public class VillainEntry
    {
        public int level;
        public List<UnitConfig> unitConfig = new List<UnitConfig>();
        public LootReward reward = new LootReward();
    }
}
