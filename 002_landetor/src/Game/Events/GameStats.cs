namespace landetor.Game.Events
{
    /// <summary>
    /// Counters for one battle, raised by the game logic, the matcher, the input and the tutorial,
    /// and sent with the level result. Reset clears them all when a level starts.
    /// </summary>
    public class GameStats
    {
        /// <summary>
        /// Counters kept for each side of the board.
        /// </summary>
        public class SideStats
        {
            /// <summary>
            /// Units of the other side that this side killed.
            /// </summary>
            public int numUnitsKilled;
        }

        public SideStats playerStats = new SideStats();
        public SideStats enemyStats = new SideStats();

        public int numMoves;
        public int numSpells;
        public int numDiscarded;
        public int numReinforcements;

        public int numMatches;
        public int numWalls;
        public int numColumnMatches;
        public int numMerges;
        public int num2x2Matches;
        public int num2x2Merges;
        public int numColorBombs;
        public int numTlMatches;

        public int numSpamInputs;
        public int numMoveWrongTutorials;
        public int numInvalidDropsInTutorial;
        public int numInvalidDropsOnFullColumn;
        public int numCancelledMoves;
        public int numInvalidReinforce;

        public void Reset()
        {
            playerStats = new SideStats();
            enemyStats = new SideStats();

            numMoves = 0;
            numSpells = 0;
            numDiscarded = 0;
            numReinforcements = 0;

            numMatches = 0;
            numWalls = 0;
            numColumnMatches = 0;
            numMerges = 0;
            num2x2Matches = 0;
            num2x2Merges = 0;
            numColorBombs = 0;
            numTlMatches = 0;

            numSpamInputs = 0;
            numMoveWrongTutorials = 0;
            numInvalidDropsInTutorial = 0;
            numInvalidDropsOnFullColumn = 0;
            numCancelledMoves = 0;
            numInvalidReinforce = 0;
        }
    }
}
