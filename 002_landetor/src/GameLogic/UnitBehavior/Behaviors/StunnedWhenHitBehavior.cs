/*
 * Turns every hit into a one-turn stun. It claims damage handling, calls Stun(1) on the parent
 * unit and returns a fresh AttackResult built without the damage properties. Its other hooks do
 * nothing.
 */
using System;
using landetor.Game.Behavior;
using landetor.Game.Skills.Logic.SkillBehaviors;
using landetor.GameLogic.Attacks;
using landetor.GameLogic.Board;
using landetor.GameLogic.Board.Unit;
using landetor.Sound;

namespace landetor.GameLogic.UnitBehavior.Behaviors
{
    [Serializable]
    public class StunnedWhenHitBehavior : UnitBehavior
    {
        public StunnedWhenHitBehavior(StunnedWhenHitBehaviorDefinition definition, Unit unit) : base(definition, unit)
        {
            
        }

        public override void OnSpawnedAndStill()
        {
            
        }

        public override void StepStartTurn()
        {
            
        }

        public override void StepEndTurn()
        {
           
        }
        
        public override bool HandlesDamage()
        {
            return true;
        }
        
        public override AttackResult Damage(DamageProperties damageProperties, int source = 0)
        {
            // The damage properties and source are ignored; only the stun happens.
            parentUnit.Stun(1);
            return new AttackResult();
        }
        
        public override void Destroy()
        {
            
        }


        
    }
}
