/*
 * Holds the outcome of one hit: dealt damage, crit part, blocked part and impact point. The
 * constructor derives these values from DamageProperties and the target's state, using the game's
 * seeded random for the block roll. Add sums several results, and BoardDamageAndDefaultTriggers
 * applies one to a unit's board.
 */
using landetor.Game.Skills.Logic.SkillBehaviors;
using TeltaRex.Core;
using landetor.GameLogic.Board.Unit;
using landetor.GameLogic.Core;

namespace landetor.GameLogic.Attacks
{
    public class AttackResult
    {
        public int damage;
        public int critDamage;
        public bool isCrit;
        public int blockedDamage;
        public Vector2i pointOfImpact;

        public AttackResult()
        {
        }

        /// <summary>
        /// damage starts as the full amount, with critDamage kept as a separate record of the crit
        /// part. For example, 30 damage against a unit whose block roll succeeds, with base
        /// strength 20 and current strength 12, blocks min(30, 12) = 12, leaving 18. That is then
        /// capped at current strength, giving 12, unless the unit type is immortal. With a null
        /// state no roll is made, so random may be null.
        /// </summary>
        public AttackResult(DamageProperties properties, UnitState attackedUnitState, IntBasedMersenneTwister random)
        {
            damage = properties.damage;
            pointOfImpact = properties.pointOfImpact;
            if (properties.critDamage > 0)
			{
                isCrit = true;
                critDamage = properties.critDamage;
            }
			if (attackedUnitState != null)
			{
                if (attackedUnitState.doesNotTakeDamage) {
                    damage = 0;
                    blockedDamage = properties.damage + critDamage;
                } else {
                    if (random.NextDouble() < attackedUnitState.stats.blockChance) {
                        blockedDamage = System.Math.Min(damage, System.Math.Min(attackedUnitState.baseStats.strength, attackedUnitState.stats.strength));
                        damage = damage - blockedDamage;
                    }
                    damage = System.Math.Min(damage, (attackedUnitState.type.data.immortal) ? damage : attackedUnitState.stats.strength);
                }
			}
        }

        /// <summary>
        /// A null result is ignored. isCrit is set if any result added was a crit.
        /// </summary>
        public void Add(AttackResult other)
        {
            if (other != null) { 
                this.damage += other.damage;
                this.critDamage += other.critDamage;
                this.blockedDamage += other.blockedDamage;
                this.isCrit |= other.isCrit;
            }
        }

        /// <summary>
        /// Crit is stripped before the multiplier, and the int cast truncates. For example, 25
        /// damage with a crit part of 10 and canCrit false becomes 15, and a multiplier of 1.5 then
        /// gives 22. Damage goes to the whole board with column -1, then the listener is told. The
        /// unit is killed once board HP is 0 or less, unless canDie is false.
        /// </summary>
        public static AttackResult BoardDamageAndDefaultTriggers(DamageProperties damageProperties, landetor.GameLogic.Board.Unit.Unit unit, float multiplier = 1.0f, bool canCrit = true, bool canDie = true, bool neutralizeDamage = false)
        {
            // neutralizeDamage leaves out the unit's own block and strength cap, as for a null state.
            AttackResult attackResult = new AttackResult(damageProperties, neutralizeDamage ? null : unit.unitState, unit.GetGameRandom());
            if (!canCrit)
            {
                if (attackResult.isCrit)
                {
                    attackResult.damage = System.Math.Max(0, attackResult.damage - attackResult.critDamage);
                    attackResult.critDamage = 0;
                }
                attackResult.isCrit = false;
            }
            attackResult.damage = (int)(attackResult.damage * multiplier);

            unit.board.DealDamage(attackResult.damage, attackResult.isCrit, -1);
            unit.listener.OnDamage(attackResult);

            if (canDie && unit.board.GetHp() <= 0)
            {
                unit.Kill();
            }
            return attackResult;
        }
    }
}
