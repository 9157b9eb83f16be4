using System.Collections.Generic;
using landetor.Content;

namespace landetor.GameLogic
{
    /// <summary>
    /// Per enemy level (list index = level), what the enemy side gets.
    /// </summary>
    public class LevelDifficulties : SPScriptableObject
    {
        public List<LevelDifficulty> levelDifficulty = new List<LevelDifficulty>();
    }
}
