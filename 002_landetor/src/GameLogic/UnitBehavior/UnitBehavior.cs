/*
 * Base for all unit behaviors: holds the owning unit and its definition, and provides empty hooks
 * for turn steps, fixed updates, events, attacks, form changes and death that subclasses override
 * as needed. Damage handling is opt-in: HandlesDamage returns false and Damage falls back to the
 * unit's default damage. EnableDisable flips enabled in response to the definition's two event
 * names.
 */
using landetor.GameLogic.Attacks;
using landetor.Game.Behavior;
using landetor.GameLogic.Board.Unit;
using landetor.GameLogic.Core;
using landetor.Game.Skills.Logic;
using landetor.Game.Skills.Logic.SkillBehaviors;
using UnityEngine;

namespace landetor.GameLogic.UnitBehavior
{
    using Unit = global::landetor.GameLogic.Board.Unit;
    public abstract class UnitBehavior
    {
        protected readonly Unit.Unit parentUnit;
        protected readonly UnitBehaviorDefinition baseDefinition;
        public bool enabled;

        protected UnitBehavior(UnitBehaviorDefinition definition, Unit.Unit parentUnit)
        {
            this.parentUnit = parentUnit;
            baseDefinition = definition;
            // Each instance starts from the definition's flag and then changes independently of
            // the shared asset.
            enabled = baseDefinition.enabled;
        }

        public virtual void Destroy()
        {
        }

        public virtual void FixedUpdate()
        {
        }

        public virtual void PreStepStartTurn()
        {
        }

        public virtual void StepStartTurn()
        {
        }

        public virtual void PreStepEndTurn()
        {
        }

        public virtual void StepEndTurn()
        {
        }

        public virtual void PostStepEndTurn()
        {
        }

        public virtual void OnKilled()
        {
        }

        public virtual void OnUnitMoved()
        {
        }

        public virtual void OnSpawnedAndStill()
        {
        }

        public virtual void OnEvent(string eventName)
        {
        }
        public virtual void OnAttackDone(Skill skill)
        {
        }
        public virtual void OnAttack(Skill skill)
        {
        }
        public virtual void PreAttack(SkillProperties properties, bool mainAttack)
        {
        }
        public virtual void OnSetForm(UnitForm form, UnitState oldState, UnitState newState)
        {

        }
        public virtual bool HandlesDamage()
        {
            return false;
        }
        /// <summary>
        /// Subclasses that claim damage replace this; the default leaves it to the unit's
        /// DefaultDamage.
        /// </summary>
        public virtual AttackResult Damage(DamageProperties damageProperties, int source = 0)
        {
            return parentUnit.DefaultDamage(damageProperties);
        }

        public void EnableDisable(string eventName)
        {
            // Disabling happens only while enabled and enabling only while disabled, so if both
            // event names are the same, each such event toggles the flag.
            if (enabled
                && baseDefinition.disableEvent == eventName)
            {
                enabled = false;
            }
            else if (!enabled
                     && baseDefinition.enableEvent == eventName)
            {
                enabled = true;
            }
        }

        /// <summary>
        /// Default of 0; WeakSpotBehavior overrides it with a multiplier-scaled figure.
        /// </summary>
        public virtual int GetDamageToBaseline(int damage, int critDamage)
        {
            return 0;
        }
    }
}
