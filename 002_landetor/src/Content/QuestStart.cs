using System;
using landetor.Game;

namespace landetor.Content
{
    /// <summary>
    /// Where a quest starts; without a location it can start anywhere once unlocked.
    /// </summary>
    [Serializable]
    public class QuestStart
    {
        public Location location;
    }
}
