using System.Collections.Generic;
using landetor.Content;

namespace landetor.UserProgress
{
    /// <summary>
    /// What a unit brings into battle besides its type: its rank, the rune slots filled at that
    /// rank and its statue items. Built from a player's unit progress, or set on a bounty villain.
    /// </summary>
    [System.Serializable]
    public class UnitConfig
    {
        public int rank;
        public List<int> filledRuneSlots = new List<int>();
        public List<Item> statues = new List<Item>();
    }
}
