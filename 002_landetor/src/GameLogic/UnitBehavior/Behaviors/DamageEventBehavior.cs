/*
 * Absorbs all damage to its unit and turns hits inside a horizontal band into an event. Damage
 * measures the impact point relative to the unit's position and sends sendEvent when the x offset
 * lies in [minOffsetX, maxOffsetX]. The returned result is built from the hit, but its damage is
 * forced to zero.
 */
using System;
using landetor.Assets.Source.Common;
using landetor.Game.Behavior;
using landetor.Game.Events;
using landetor.Game.Skills.Logic.SkillBehaviors;
using landetor.GameLogic.Attacks;
using landetor.GameLogic.Board.Unit;
using landetor.GameLogic.Core;

namespace landetor.GameLogic.UnitBehavior.Behaviors
{
    [Serializable]
    public class DamageEventBehavior : UnitBehavior
    {
        private readonly DamageEventBehaviorDefinition definition;

        public DamageEventBehavior(DamageEventBehaviorDefinition definition, Unit unit) : base(definition, unit)
        {
            this.definition = definition;
        }

        public override bool HandlesDamage()
        {
            return true;
        }

        public override AttackResult Damage(DamageProperties damageProperties, int source = 0)
        {
            Vector2i offset = damageProperties.pointOfImpact - parentUnit.GetPosition();
            // Inclusive bounds tested on x only. Example: unit at x 2, impact at x 3 and range
            // 0..1 gives offset 1, so the event is sent.
            if (offset.x >= definition.minOffsetX && offset.x <= definition.maxOffsetX)
            {
                SendEvent();
            }

            AttackResult attackResult = new AttackResult(damageProperties, parentUnit.unitState, parentUnit.board.GetGameRandom());
            // Zeroed after construction so the rest of the computed result is kept while no damage
            // is dealt.
            attackResult.damage = 0;
            return attackResult;
        }

        private void SendEvent()
        {
            parentUnit.SendEvent(definition.sendEvent);
        }
    }
}
