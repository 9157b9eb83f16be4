/*
 * Takes over damage handling for its unit. Every hit sends onDamageSendEvent and reports the
 * incoming damage without changing the unit's strength here. A matching triggerEvent kills the
 * unit only when kill is set.
 */
using System;
using Newtonsoft.Json;
using landetor.Assets.Source.Common;
using landetor.Game.Behavior;
using landetor.Game.Skills.Logic.SkillBehaviors;
using landetor.GameLogic.Attacks;
using landetor.GameLogic.Board.Unit;
using landetor.GameLogic.Core;
using landetor.GameLogic.UnitBehavior.Behaviors;

namespace landetor.GameLogic.UnitBehavior.Behaviors
{
    [Serializable]
    public class DamageBehavior : UnitBehavior
    {
        private readonly DamageBehaviorDefinition definition;

        public DamageBehavior(DamageBehaviorDefinition definition, Unit unit) : base(definition, unit)
        {
            this.definition = definition;
        }

        private void ApplyDamage()
        {
            if (definition.kill)
            {
                parentUnit.Kill();
            }
        }

        public override AttackResult Damage(DamageProperties damageProperties, int source = 0)
        {
            // Compared with string.Empty, so a null name is not filtered out here.
            if (definition.onDamageSendEvent != string.Empty)
            {
                parentUnit.SendEvent(definition.onDamageSendEvent);
            }

            // The result carries only the damage amount; its other fields keep their defaults.
            return new AttackResult {damage = damageProperties.damage};
        }

        public override bool HandlesDamage()
        {
            return true;
        }

        public override void OnEvent(string eventName)
        {
            if (eventName == definition.triggerEvent)
            {
                ApplyDamage();
            }
        }
    }
}
