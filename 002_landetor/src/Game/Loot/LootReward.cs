using System;
using System.Collections.Generic;

namespace landetor.Game.Loot
{
    /// <summary>
    /// A reward as designed: numChests of one chest, guaranteed item amounts, an optional extra
    /// loot node (orLoot) and experience.
    /// </summary>
    [Serializable]
    public class LootReward
    {
        public Chest chest;
        public int numChests;
        public List<ItemAmount> guaranteed = new List<ItemAmount>();
        public LootNode orLoot;
        public int xp;
    }
}
