/*
 * Carries the outcome of a finished game to event handlers as a mutable bag of fields: end reason,
 * loot and kills, XP, timing, remaining HP, and round and stat snapshots.
 */
using System.Collections.Generic;
using landetor.Client.Data;
using landetor.Game.Loot;
using landetor.GameLogic;
using landetor.GameLogic.Data;

namespace landetor.Game.Events
{
    public class GameEndData
    {
        //Loot section
        public LevelPlayData.LevelEndReason endReason;
        public LootResult enemiesKilledLoot;
        public List<EnemyKilledData> enemiesKilled;
        public int ownUnitsKilled;
        public int xpGained;
        public int xpBeforeGame;
        public Location dungeonLocation;
        public bool completedBefore;

        public int numberOfPurchases;

        public int playerHpLeft;
        public int enemyHpLeft;
        public int numberOfRoundsPlayed;
        public int secondsToPlay;
        public int secondsToPlayMax15Minutes;

        public bool showEgp;
        public bool freeEgp;

        public GameRoundValues gameRoundValues;
        public GameStats gameStats;

        /// <summary>
        /// Only a Win end reason counts; every other reason returns false.
        /// </summary>
        public bool IsVictory()
        {
            return endReason == LevelPlayData.LevelEndReason.Win;
        }
    }
}
