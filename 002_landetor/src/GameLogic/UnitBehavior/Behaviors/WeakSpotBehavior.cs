/*
 * Marks a unit as a weak spot that scales incoming damage: hits go to
 * AttackResult.BoardDamageAndDefaultTriggers with the configured multiplier, and the unit's status
 * indicator shows that multiplier.
 */
using landetor.GameLogic.Attacks;
using landetor.Game.Behavior;
using landetor.Game.Board;
using landetor.Game.Skills.Logic.SkillBehaviors;
using UnityEngine;

namespace landetor.GameLogic.UnitBehavior.Behaviors
{
    using Unit = global::landetor.GameLogic.Board.Unit;
    public class WeakSpotBehavior : UnitBehavior
    {
        private readonly WeakSpotBehaviorDefinition definition;

        public WeakSpotBehavior(WeakSpotBehaviorDefinition definition, Unit.Unit unit) : base(definition, unit)
        {
            this.definition = definition;

            // The mode is set once here; FixedUpdate only refreshes the value.
            parentUnit.listener.SetUnitStatusMode(UnitStatus.DisplayMode.Multiplier);
        }

        public override void StepStartTurn()
        {

        }

        public override void StepEndTurn()
        {

        }

        public override void Destroy()
        {

        }

        public override bool HandlesDamage()
        {
            return true;
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            // The multiplier is cast to int, so 1.5 displays as 1; it is pushed every fixed step.
            parentUnit.listener.SetUnitStatusValue((int)definition.damageMultiplier);
        }

        public override AttackResult Damage(DamageProperties damageProperties, int source)
        {
            // Crits are allowed only when critResistant is off.
            AttackResult attack = AttackResult.BoardDamageAndDefaultTriggers(damageProperties,
                                                                             parentUnit,
                                                                             definition.damageMultiplier,
                                                                             !definition.critResistant);
            return attack;
        }

        public override int GetDamageToBaseline(int damage, int critDamage)
        {
            // Example: damage 100, crit 30, multiplier 1.5 and crit resistance give (100 - 30) *
            // 1.5 = 105; without crit resistance the result is 150.
            return (int)((damage - (definition.critResistant ? critDamage : 0)) * definition.damageMultiplier);
        }
    }
}
