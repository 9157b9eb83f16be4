/*
 * Cycles a unit between its normal form and an ethereal wall. After enough unstunned turns,
 * StepEndTurn stores the current strength, switches to wall form and marks the unit ethereal. At
 * the next unstunned StepStartTurn, the unit returns to the form, level and stats captured at
 * construction, optionally with the stored strength, and its attack delay is set to attackTurns.
 * While in wall form, Damage returns an empty result instead of the base handling.
 */
using landetor.Game.Behavior;
using landetor.Game.Skills.Logic.SkillBehaviors;
using landetor.GameLogic.Attacks;
using landetor.GameLogic.Board;
using landetor.GameLogic.Board.Unit;
using landetor.GameLogic.Core;
using landetor.UserProgress;

namespace landetor.GameLogic.UnitBehavior.Behaviors
{
    public class GhostBatBehavior : UnitBehavior
    {
        public int derp;

        private readonly UnitStats myStats;
        private readonly int myLevel;
        private int currentAttackTurn;
        private bool inWallForm;
        private UnitForm initialForm;
        private int lastStrength;
        private bool stunned;
        private readonly GhostBatBehaviorDefinition definition;

        public GhostBatBehavior(GhostBatBehaviorDefinition definition, Unit unit) : base(definition, unit)
        {
            this.definition = definition;
            currentAttackTurn = 0;
            // Kept and handed back to SetForm on each return from wall form; its strength is
            // overwritten there when recoverStrength is off.
            myStats = unit.GetUnitStats();
            myLevel = unit.unitState.level;
            initialForm = unit.unitState.form;
        }

        public override void StepStartTurn()
        {
            stunned = parentUnit.IsStunned();
            if (!stunned)
            {
                //ethereal
                if (parentUnit.unitState.form == UnitForm.Wall)
                {
                    // Example: strength 4 on entering the wall with recoverStrength off means the
                    // unit returns with strength 4. With it on, strength comes from myStats as
                    // stored.
                    if (!definition.recoverStrength)
                    {
                        myStats.strength = lastStrength;
                    }

                    parentUnit.SetForm(initialForm, myLevel, myStats, false, UnitElement.NONE);
                    parentUnit.unitState.ethereal = false;
                    parentUnit.unitState.stats.attackDelay = definition.attackTurns;
                    inWallForm = false;
                }
                else
                {
                    // Attack turns count only outside wall form; the turn the bat leaves the wall
                    // does not count.
                    currentAttackTurn++;
                }
            }
        }

        public override void FixedUpdate()
        {
        }

        public override bool HandlesDamage()
        {
            return true;
        }

        public override AttackResult Damage(DamageProperties skillProperties, int source = 0)
        {
            if (inWallForm)
            {
                // Hits on the wall return an empty result and skip the base damage handling.
                return new AttackResult();
            }

            return base.Damage(skillProperties, source);
        }

        private bool FindFreeAdjacentSlot(ref Vector2i point)
        {
            return false;
        }

        public override void StepEndTurn()
        {
            // Example with attackTurns 2: starts count 1, then 2, and at the end of the second
            // turn the bat becomes a wall and the counter resets to 0.
            if (!stunned && currentAttackTurn >= definition.attackTurns)
            {
                lastStrength = parentUnit.GetStrength();
                parentUnit.SetForm(UnitForm.Wall, myLevel, null, false, UnitElement.NONE);
                inWallForm = true;
                parentUnit.unitState.ethereal = true;
                currentAttackTurn = 0;
            }
        }

        public override void Destroy()
        {
        }
    }
}
