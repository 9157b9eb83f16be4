/*
 * Pairs a level id with the GameEndData of one play; LevelEndReason lists the three ways a level
 * can end: win, loss and quit.
 */
using landetor.Game.Events;

namespace landetor.Client.Data
{
    public class LevelPlayData
    {
        public enum LevelEndReason
        {
            Win,
            Loss,
            Quit
        }

        public readonly GameEndData gameEndData;
        public string levelId;

        public LevelPlayData(string levelId, GameEndData gameEndData)
        {
            this.gameEndData = gameEndData;
            this.levelId = levelId;
        }
    }
}
