using System;

namespace landetor.GameLogic
{
    [Serializable]
    public class LevelDifficulty
    {
        /// <summary>
        /// Health of the enemy baseline.
        /// </summary>
        public int enemyHealth;
    }
}
