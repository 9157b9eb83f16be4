using System;

namespace landetor.Content
{
    /// <summary>
    /// Statue data of an item: the unit slot it goes in and the unit rank it needs.
    /// </summary>
    [Serializable]
    public class StatueData
    {
        public StatueSlot slot;
        public int requiresRank;
    }
}
