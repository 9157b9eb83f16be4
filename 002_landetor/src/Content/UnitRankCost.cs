using System;
using System.Collections.Generic;

namespace landetor.Content
{
    /// <summary>
    /// Per rank (list index = rank): the summoning stones needed to rank up and the gold needed to
    /// slot a unit in. Ranks past the lists use the last entry.
    /// </summary>
    [Serializable]
    public class UnitRankCost
    {
        public List<int> shardsAtRank = new List<int>();
        public List<int> goldCostToSlotInAtRank = new List<int>();
    }
}
