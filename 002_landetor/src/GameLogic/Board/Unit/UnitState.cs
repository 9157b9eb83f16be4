/*
 * Holds one unit's battle state, derived from its type, form and level: spawn stats, element,
 * flags, size and rank. The constructor takes stats from an override, a unit config or the level,
 * in that order of preference. Static helpers convert between gem-table level and rank, and the
 * form checks report whether the unit is matched or charging an attack.
 */
using landetor.Game;
using landetor.GameLogic.Board;
using landetor.GameLogic.Core;
using landetor.UserProgress;
using landetor.UserProgress.Data;
using UnityEngine;

namespace landetor.GameLogic.Board.Unit
{
    public class UnitState
    {
        ////////////////////////////// public members //////////////////////////////////
        public readonly UnitType type;
        public readonly UnitForm form;
        public int sortValue;
        public int level;       // cached
        public int rank;        // cached
        public Vector2i size;     // cached
        public readonly UnitStats stats;
        public readonly UnitStats baseStats;
        public UnitElement element;
        
        public bool doesNotTakeDamage;
        public bool ethereal;
        public int resetAttackDelay;

        public UnitState(UnitType type, UnitForm form, int level, UnitConfig unitConfig, UnitStats overrideUnitStats)
        {
            this.type = type;
            this.form = form;
            this.level = level;
            element = type.data.element;
            // A new UnitStats built from overrideUnitStats when one is given; otherwise stats from
            // unitConfig; otherwise stats computed from level.
            baseStats = overrideUnitStats != null ? new UnitStats(overrideUnitStats) : (unitConfig != null ? UnitCalculator.GetSpawnStats(type, form, unitConfig) : UnitCalculator.GetSpawnStats(type, form, level));
            resetAttackDelay = baseStats.attackDelay;
            // This is a separate object from baseStats, so runtime changes to stats leave the
            // spawn values in baseStats intact.
            stats = new UnitStats(baseStats);
            doesNotTakeDamage = type.data.doesNotTakeDamage;
            ethereal = type.data.ethereal;
            sortValue = type.data.sortValue;
            size = UnitCalculator.GetSize(type, form);

            // Don't lower our rank
            UserProgressionData.UnitProgress progress = Globals.Get().userProgression.unitProgression.GetUnitProgress(type.data.id);
            rank = 0;
            int newRank = GetRankFromLevel(type, level);
            // A positive level sets the rank directly. Otherwise the stored progress rank is used,
            // or type.startRank when there is no progress record, unless the rank derived from the
            // level is higher.
            if (level > 0)
            {
                rank = newRank;
            }
            else
            {
                rank = Mathf.Max(progress != null ? progress.rank : type.startRank, newRank);
            }
        }
        
        public static int GetRankFromLevel(UnitType type, int level)
        {
            int rank = 0;
            int remainingGems = 0;

            if (type.gemTable != null)
            {
                for (int r = 0; r < type.gemTable.ranks.Count; r++)
                {
                    // Each rank uses up its gem count from the level in turn. With rank gem counts
                    // 3, 4, 5 and level 8, ranks 0 and 1 fit (3 + 4 = 7), and the 1 left over is
                    // less than 5, so the rank is 2.
                    if (level - remainingGems >= type.gemTable.ranks[r].gems.Count)
                    {
                        remainingGems += type.gemTable.ranks[r].gems.Count;
                        rank++;
                    }
                    else
                    {
                        break;
                    }
                }
            }
            return rank;
        }
        
        public static int GetLevelFromRank(UnitType type, int rank)
        {
            int level = 0;
            if (type.gemTable != null)
            {
                for (int r = 0; r < type.gemTable.ranks.Count; r++)
                {
                    // Sums the gem counts of all ranks below rank. With counts 3, 4, 5, rank 2
                    // gives level 7, which is the first level GetRankFromLevel maps to rank 2.
                    if (r >= rank)
                    {
                        break;
                    }
                    level += type.gemTable.ranks[r].gems.Count;
                }
            }
            return level;
        }
        
        public bool IsChargingAttack()
        {
            return this.form != UnitForm.Base && this.form != UnitForm.Wall && !this.type.data.alwaysWall;
        }

        public bool IsMatched()
        {
            return this.form != UnitForm.Base && this.form != UnitForm.Invalid;
        }
    }
}
