using System;

namespace landetor.GameLogic
{
    /// <summary>
    /// Rules a level puts on the player; the server is told them with the level.
    /// </summary>
    [Serializable]
    public class LevelRestrictions
    {
        public bool forceRanged;
    }
}
