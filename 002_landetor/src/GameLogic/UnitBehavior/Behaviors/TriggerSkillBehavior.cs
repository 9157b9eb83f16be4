/*
 * Creates a configured skill from its unit when damage arrives, when a named event arrives, or
 * when the unit takes one of the selected forms. All three routes go through CreateAttack, which
 * applies the matched and rank filters, then builds rank, strength, spell power, crit chance and
 * crit multiplier from fixed settings, the unit's stats or the incoming damage, and hands them to
 * the board's skill helper. Events and form changes pass -1 as the damage value.
 */
using System;
using landetor.GameLogic.Attacks;
using landetor.GameLogic.Board.Unit;
using landetor.Game.Behavior;
using landetor.Game.Skills.Logic.SkillBehaviors;
using landetor.UserProgress;
using landetor.Game.Skills.Logic;

namespace landetor.GameLogic.UnitBehavior.Behaviors
{
    using Unit = global::landetor.GameLogic.Board.Unit;
    [Serializable]
    public class TriggerSkillBehavior : UnitBehavior
    {
        private readonly TriggerSkillBehaviorDefinition definition;

        public TriggerSkillBehavior(TriggerSkillBehaviorDefinition definition, Unit.Unit unit) : base(definition, unit)
        {
            this.definition = definition;
        }

        public override bool HandlesDamage()
        {
            return true;
        }

        /// <summary>
        /// Claims all damage for this behavior; the incoming damage triggers the skill only when
        /// triggerOnDamage is set.
        /// </summary>
        public override AttackResult Damage(DamageProperties damageProperties, int source = 0)
        {
            if (definition.triggerOnDamage)
            {
                CreateAttack(damageProperties.damage);
            }
            return null;
        }

        private void CreateAttack(int damage)
        {
            // With onlyWhenMatched, the skill fires only while the unit is charging an attack.
            if (definition.onlyWhenMatched
                && !parentUnit.unitState.IsChargingAttack())
            {
                return;
            }
            // Example: ranks [2, 3] let a rank-3 unit through and stop a rank-1 unit.
            if (definition.triggerOnlyOnRanks.Count > 0)
            {
                bool send = false;
                foreach (int rank in definition.triggerOnlyOnRanks)
                {
                    if (parentUnit.unitState.rank == rank)
                    {
                        send = true;
                    }
                }
                if (!send)
                {
                    return;
                }
            }
            // Each value starts at 0, takes the fixed setting if it is non-negative, and is then
            // overridden by the unit's own value when the matching use flag is set.
            int rn = 0;
            if (definition.rank >= 0)
            {
                rn = definition.rank;
            }
            if (definition.useUnitRank)
            {
                // The unit's rank is mapped through UnitCalculator.GetSpellRank rather than used
                // directly.
                rn = UnitCalculator.GetSpellRank(parentUnit.unitState.rank, null);
            }

            int str = 0;
            if (definition.strength >= 0)
            {
                str = definition.strength;
            }
            if (definition.useUnitStrength)
            {
                if (definition.triggerOnUnitForm)
                {
                    // With triggerOnUnitForm, strength comes from a fresh UnitState built for the
                    // Column form at the unit's level, not from the unit's current state.
                    UnitState tempState = new UnitState(parentUnit.type, UnitForm.Column, parentUnit.unitState.level, parentUnit.unitConfig, null);
                    str = tempState.stats.strength;
                }
                else
                {
                    str = parentUnit.GetStrength();
                }
            }
            else if (definition.setDamageAsStrength)
            {
                // Only reached when useUnitStrength is off; from an event or form change this
                // gives -1.
                str = damage;
            }
            int sp = 0;
            if (definition.spellpower >= 0)
            {
                sp = definition.spellpower;
            }
            if (definition.useUnitSpellPower)
            {
                if (definition.triggerOnUnitForm)
                {
                    UnitState tempState = new UnitState(parentUnit.type, UnitForm.Column, parentUnit.unitState.level, parentUnit.unitConfig, null);
                    sp = tempState.stats.spellPower;
                }
                else
                {
                    sp = parentUnit.unitState.stats.spellPower;
                }
            }
            else if (definition.setDamageAsSpellpower)
            {
                // As for strength, this gives -1 on the event and form routes.
                sp = damage;
            }
            float crit = 0;
            if (definition.critChance >= 0)
            {
                crit = definition.critChance;
            }
            if (definition.useUnitCrit)
            {
                crit = parentUnit.unitState.stats.critChance;
            }
            float critD = 0;
            if (definition.critMultiplier >= 0)
            {
                critD = definition.critMultiplier;
            }
            if (definition.useUnitCritMultiplier)
            {
                critD = parentUnit.unitState.stats.critMultiplier;
            }
            // Both overrideStats and triggerOnUnitForm send the computed values; otherwise the
            // helper gets only the skill, the unit and the rank, so the computed strength, spell
            // power and crit values are not passed.
            if (definition.overrideStats)
            {
                SkillData data = new SkillData(definition.skill, rn);
                SkillProperties properties = new SkillProperties(parentUnit, str, sp, crit, critD);
                parentUnit.board.skillHelper.CreateSkill(data, properties);
            }
            else if (definition.triggerOnUnitForm)
            {
                SkillData data = new SkillData(definition.skill, rn);
                SkillProperties properties = new SkillProperties(parentUnit, str, sp, crit, critD);
                parentUnit.board.skillHelper.CreateSkill(data, properties);
            }
            else
            {
                parentUnit.board.skillHelper.CreateSkill(definition.skill, parentUnit, rn);
            }
        }

        /// <summary>
        /// Only the four listed forms can trigger, each behind its own flag; the old and new states
        /// are not read.
        /// </summary>
        public override void OnSetForm(UnitForm form, UnitState oldState, UnitState newState)
        {
            if (definition.triggerOnUnitForm)
            {
                switch (form)
                {
                    case UnitForm.Column:
                        if (definition.columnForm)
                        {
                            CreateAttack(-1);
                        }
                        break;
                    case UnitForm.Large2x2:
                        if (definition.Large2x2Form)
                        {
                            CreateAttack(-1);
                        }
                        break;
                    case UnitForm.TorL:
                        if (definition.TorLForm)
                        {
                            CreateAttack(-1);
                        }
                        break;
                    case UnitForm.Wall:
                        if (definition.wallForm)
                        {
                            CreateAttack(-1);
                        }
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Each matching event is one trigger attempt; the filters in CreateAttack can still drop
        /// it.
        /// </summary>
        public override void OnEvent(string eventName)
        {
            if (eventName == definition.triggerEvent)
            {
                CreateAttack(-1);
            }
        }
    }
}
