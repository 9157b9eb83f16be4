/*
 * Decides after a turn whether a level is won, lost or continues, and how many stars a win earns.
 * A turn limit of zero or less turns that limit off. Victory is checked before defeat, so when
 * both hold in the same turn, the result is a victory.
 */
using System;
using System.Collections.Generic;
using landetor.Game;
using UnityEngine;

namespace landetor.GameLogic.Tasks
{
    [Serializable]
    public class GameEndConditions
    {
        //how long a level lasts
        //win after x turns
        public int winAfterTurns = 0;
        //lose after x turns
        public int loseAfterTurns = 0;

        /// <summary>
        /// With winAfterTurns 10, this is false up to turn 9 and true from turn 10 on.
        /// </summary>
        public bool WinAfterTurn(int turn)
        {
            return winAfterTurns > 0 && turn >= winAfterTurns;
        }

        public bool LoseAfterTurn(int turn)
        {
            return loseAfterTurns > 0 && turn >= loseAfterTurns;
        }

        public bool HasMaxTurns()
        {
            return winAfterTurns > 0 || loseAfterTurns > 0;
        }

        /// <summary>
        /// When both limits are set, the win limit decides the count; the result turns negative
        /// once the turn passes the limit, and is 0 when neither limit is set.
        /// </summary>
        public int GetTurnsLeft(int turn)
        {
            if (winAfterTurns > 0)
                return winAfterTurns - turn;
            if (loseAfterTurns > 0)
                return loseAfterTurns - turn;
            return 0;
        }
    }

    public static class GameEndDecider
    {
        public enum ResultType
        {
            Victory,
            Defeat,
            Continue
        }

        public struct Result
        {
            public int stars;
            public ResultType type;
        }

        /// <summary>
        ///Determines if a level is over.
        /// </summary>
        public static Result EndGame(GameEndConditions conditions, int playerHp, int enemyHp, int turn, List<KillTask> killCount)
        {
            // Every path assigns type, which the struct must have before it is returned.
            Result result;
            result.stars = 0;
            bool tasks = false;
            // tasks is always false here, so it never adds a way to win.
            bool enemyDied = enemyHp <= 0 || conditions.WinAfterTurn(turn) || tasks;
            bool playerDied = playerHp <= 0 || conditions.LoseAfterTurn(turn);

            if (enemyDied)
            {
                if (playerHp > 0)
                {
                    result.stars = 3;
                }
                else if (conditions.loseAfterTurns > 0)
                {
                    // Reached only when the player is at 0 hit points or below. With
                    // loseAfterTurns 10, turns up to 7 give 3 stars, turn 8 gives 2 and turn 9 or
                    // later gives 1.
                    if (turn < (conditions.loseAfterTurns - 2))
                        result.stars = 3;
                    else if (turn < conditions.loseAfterTurns - 1)
                        result.stars = 2;
                    else
                        result.stars = 1;
                }
                else
                {
                    //Very hard to die when there is not turn limit... :)
                    result.stars = 3;
                }

                result.type = ResultType.Victory;
            }
            else if(playerDied)
            {
                result.type = ResultType.Defeat;
            }
            else
            {
                result.type = ResultType.Continue;
            }

            return result;
        }
    }

    [Serializable]
    public class KillTask
    {
        public int kills;
        public UnitType type;
    }
}
