/*
 * Tracks a unit's spell power as a pool that damage can drain and that can be shown on the unit's
 * status display. Events switch the display on or off and restore the pool to the value the unit
 * had when the behavior was built. While shown, FixedUpdate pushes the current value to the
 * listener each step; damage lowers it only when reduceWithDamage and display are both on, and the
 * zero event fires once per reset.
 */
using System;
using landetor.GameLogic.Attacks;
using landetor.GameLogic.Board.Unit;
using landetor.Game.Behavior;
using landetor.Game.Skills.Logic.SkillBehaviors;

namespace landetor.GameLogic.UnitBehavior.Behaviors
{
    using Unit = global::landetor.GameLogic.Board.Unit;
    [Serializable]
    public class SpellPowerBehavior : UnitBehavior
    {
        private readonly SpellPowerBehaviorDefinition definition;
        /// <summary>
        /// Captured once at construction; Reset restores the unit's spell power to this value.
        /// </summary>
        private readonly int initialSpellPower;
        private bool showSpellPower;
        private bool spellPowerZeroEventSent;

        public SpellPowerBehavior(SpellPowerBehaviorDefinition definition, Unit.Unit unit) : base(definition, unit)
        {
            this.definition = definition;
            showSpellPower = definition.showSpellPower;
            initialSpellPower = parentUnit.unitState.stats.spellPower;
        }

        public override void FixedUpdate()
        {
            if (showSpellPower)
            {
                int sp = parentUnit.unitState.stats.spellPower;
                parentUnit.listener.SetUnitStatusValue(sp);
            }
        }

        public override bool HandlesDamage()
        {
            return definition.reduceWithDamage;
        }

        public override AttackResult Damage(DamageProperties damageProperties, int source = 0)
        {
            AttackResult attack = new AttackResult(damageProperties, parentUnit.unitState, parentUnit.board.GetGameRandom());
            if (definition.reduceWithDamage && showSpellPower)
            {
                // Example: spell power 5 and damage 8 give -3, which sends the zero event once and
                // clamps both the pool and the display to 0.
                parentUnit.unitState.stats.spellPower -= attack.damage;
                if (parentUnit.unitState.stats.spellPower <= 0)
                {
                    if (!spellPowerZeroEventSent)
                    {
                        parentUnit.SendEvent(definition.onSpellPowerZeroEvent);
                        spellPowerZeroEventSent = true;
                    }
                    parentUnit.unitState.stats.spellPower = 0;
                    parentUnit.listener.SetUnitStatusValue(0);
                }
            }
            // The returned result carries 0 damage whatever was drained from the pool.
            attack.damage = 0;
            return attack;
        }

        private void Reset()
        {
            parentUnit.unitState.stats.spellPower = initialSpellPower;
            spellPowerZeroEventSent = false;
        }

        private void ShowSpellPower()
        {
            showSpellPower = true;
        }

        private void HideSpellPower()
        {
            showSpellPower = false;
            parentUnit.listener.SetUnitStatusValue(0);
            // Resetting here also rearms the zero event, so a later drain to zero sends it again.
            if (definition.resetOnHide)
            {
                Reset();
            }
            parentUnit.listener.ResetUnitStatusValue();
        }

        /// <summary>
        /// The checks are independent, so one event name matching several settings runs each
        /// action, reset before show before hide.
        /// </summary>
        public override void OnEvent(string eventName)
        {
            if (eventName == definition.resetEvent)
            {
                Reset();
            }
            if (eventName == definition.showSpellPowerEvent)
            {
                ShowSpellPower();
            }
            if (eventName == definition.hideSpellPowerEvent)
            {
                HideSpellPower();
            }
        }
    }
}
