using System;

namespace landetor.Game.Loot
{
    /// <summary>
    /// One entry of a loot node. When picked it gives between minRolls and maxRolls draws (one
    /// when both are 0); each draw gives its item node's item, between min and max of it, and
    /// rolls its sub loot node. A level range applies only when levelRangeMax is positive.
    /// </summary>
    [Serializable]
    public class LootRoll
    {
        [Serializable]
        public class ItemNode
        {
            public Content.Item item;
            public int min = 1;
            public int max = 1;
        }

        public int weight = 1;
        public int levelRangeMin;
        public int levelRangeMax;
        public int minRolls;
        public int maxRolls;
        public ItemNode itemNode = new ItemNode();
        public LootNode lootNode;
    }
}
