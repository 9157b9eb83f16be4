using System;
using System.Collections.Generic;
using landetor.Game;

namespace landetor.Content
{
    /// <summary>
    /// What a group changes: locations played with another level, and loot items replaced by
    /// other items.
    /// </summary>
    [Serializable]
    public class ExperimentGroupTestData
    {
        [Serializable]
        public class LocationLevelMapping
        {
            public Location location;
            public GameLogic.Level level;
        }

        [Serializable]
        public class LootItemMapping
        {
            public Item fromItem;
            public Item toItem;
        }

        public List<LocationLevelMapping> locationLevelMappings = new List<LocationLevelMapping>();
        public List<LootItemMapping> lootItemMappings = new List<LootItemMapping>();
    }
}
