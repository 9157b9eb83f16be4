using System;
using landetor.Game;

namespace landetor.Content
{
    /// <summary>
    /// Summoning stone (shard) data of an item: numNeeded stones summon the unit it unlocks.
    /// </summary>
    [Serializable]
    public class SummoningStoneData
    {
        public UnitType unlocks;
        public int numNeeded;
    }
}
