using System.Collections.Generic;

namespace landetor.Game.Loot
{
    /// <summary>
    /// Rolled reward: the opened chests, the loot given outside chests (other), and everything the
    /// player gets, which is the final loot of each chest plus other.
    /// </summary>
    public class LootRewardResult
    {
        public readonly List<ChestResult> chests = new List<ChestResult>();
        public LootResult other = new LootResult();
        public readonly LootResult everything = new LootResult();

        /// <summary>
        /// Merges another result into this one.
        /// </summary>
        internal void Add(LootRewardResult result)
        {
            chests.AddRange(result.chests);
            other.Add(result.other);
            everything.Add(result.everything);
        }
    }
}
