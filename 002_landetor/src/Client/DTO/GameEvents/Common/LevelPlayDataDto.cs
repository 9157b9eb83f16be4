/*
 * Per-level play statistics sent with completed and failed location requests. Every field is
 * public and set by the single constructor, which copies its 28 arguments into the fields of the
 * same names in declaration order.
 */
using TeltaRex.Core;

namespace landetor.Client.DTO.GameEvents.Common
{
    public class LevelPlayDataDto
    {
        public string levelId;
        public int turnsPlayed;
        public int heroHpLeft;
        public int enemyHpLeft;
        public int secondsPlayed;
        public int egpUsed;
        /// <summary>
        /// The null initializer has no lasting effect, because the only constructor always
        /// overwrites levelEndReason with its argument.
        /// </summary>
        public string levelEndReason = null;
        public int spellsUsed;
        public int wallsCreated;
        public int unitsMatched;
        public int unitsMerged;
        public int unitsDiscarded;
        public int reinforcementsUsed;
        public int bigUnitsMatched;
        public int bigUnitsMerged;
        public int enemiesKilled;
        public int heroUnitsKilled;
        public int movesPlayed;
        public int colorBombsCreated;
        public int tlMatched;
        /// <summary>
        /// Separate from heroHpLeft; each is passed on its own, so neither is derived from the
        /// other here.
        /// </summary>
        public int heroHp;
        public int heroLevel;
        public int numSpamInputs;
        public int numMoveWrongTutorials;
        public int numInvalidDropsInTutorial;
        public int numInvalidDropsOnFullColumn;
        public int numCancelledMoves;
        public int numInvalidReinforce;
        /// <summary>
        /// Being the only constructor, it must be called with all 28 values; there is no
        /// parameterless one. Twenty-six of them are ints, so passing two counters in the wrong
        /// order, for example unitsMatched and unitsMerged, compiles and silently swaps them.
        /// </summary>
        [Preserve]
        public LevelPlayDataDto(
            string levelId,
            int turnsPlayed,
            int heroHpLeft,
            int enemyHpLeft,
            int secondsPlayed,
            int egpUsed,
            string levelEndReason,
            int spellsUsed,
            int wallsCreated,
            int unitsMatched,
            int unitsMerged,
            int unitsDiscarded,
            int reinforcementsUsed,
            int bigUnitsMatched,
            int bigUnitsMerged,
            int enemiesKilled,
            int heroUnitsKilled,
            int movesPlayed,
            int colorBombsCreated,
            int tlMatched,
            int heroHp,
            int heroLevel,
            int numSpamInputs,
            int numMoveWrongTutorials,
            int numInvalidDropsInTutorial,
            int numInvalidDropsOnFullColumn,
            int numCancelledMoves,
            int numInvalidReinforce) {
            this.levelId = levelId;
            this.turnsPlayed = turnsPlayed;
            this.heroHpLeft = heroHpLeft;
            this.enemyHpLeft = enemyHpLeft;
            this.secondsPlayed = secondsPlayed;
            this.egpUsed = egpUsed;
            this.levelEndReason = levelEndReason;
            this.spellsUsed = spellsUsed;
            this.wallsCreated = wallsCreated;
            this.unitsMatched = unitsMatched;
            this.unitsMerged = unitsMerged;
            this.unitsDiscarded = unitsDiscarded;
            this.reinforcementsUsed = reinforcementsUsed;
            this.bigUnitsMatched = bigUnitsMatched;
            this.bigUnitsMerged = bigUnitsMerged;
            this.enemiesKilled = enemiesKilled;
            this.heroUnitsKilled = heroUnitsKilled;
            this.movesPlayed = movesPlayed;
            this.colorBombsCreated = colorBombsCreated;
            this.tlMatched = tlMatched;
            this.heroHp = heroHp;
            this.heroLevel = heroLevel;
            this.numSpamInputs = numSpamInputs;
            this.numMoveWrongTutorials = numMoveWrongTutorials;
            this.numInvalidDropsInTutorial = numInvalidDropsInTutorial;
            this.numInvalidDropsOnFullColumn = numInvalidDropsOnFullColumn;
            this.numCancelledMoves = numCancelledMoves;
            this.numInvalidReinforce = numInvalidReinforce;
        }
    }
}
