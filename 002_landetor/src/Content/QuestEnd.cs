using System;
using landetor.Game;

namespace landetor.Content
{
    /// <summary>
    /// Where a quest is claimed; without a location it is claimed anywhere.
    /// </summary>
    [Serializable]
    public class QuestEnd
    {
        public Location location;
    }
}
