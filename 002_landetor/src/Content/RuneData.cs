using System;
using landetor.Game;

namespace landetor.Content
{
    /// <summary>
    /// Rune (gem) or statue stats of an item: per form, the stats it adds to a unit.
    /// </summary>
    [Serializable]
    public class RuneData
    {
        public BaseStats stats;
    }
}
