/*
 * Claims damage handling for its unit and routes every hit through
 * AttackResult.BoardDamageAndDefaultTriggers with the parent unit. It reports baseline damage as
 * the plain damage figure. Its turn, update and destroy hooks do nothing.
 */
using System;
using landetor.Game.Behavior;
using landetor.Game.Events;
using landetor.Game.Skills.Logic.SkillBehaviors;
using landetor.GameLogic.Attacks;
using landetor.GameLogic.Board.Unit;
using landetor.GameLogic.Core;

namespace landetor.GameLogic.UnitBehavior.Behaviors
{
    [Serializable]
    public class BaselineDamageBehavior : UnitBehavior
    {
        public BaselineDamageBehavior(BaselineDamageBehaviorDefinition definition, Unit unit) : base(definition, unit)
        {
        }
        
        public override bool HandlesDamage()
        {
            return true;
        }
        
        /// <summary>
        /// The source id is ignored; the result comes entirely from the shared board-damage helper.
        /// </summary>
        public override AttackResult Damage(DamageProperties damageProperties, int source = 0)
        {
            var result = AttackResult.BoardDamageAndDefaultTriggers(damageProperties, parentUnit);
            
            return result;
        }
        
        /// <summary>
        /// critDamage is ignored, so the baseline takes the plain figure: damage 10 with crit 25
        /// returns 10.
        /// </summary>
        public override int GetDamageToBaseline(int damage, int critDamage) {
            return damage;
        }
        
        public override void StepStartTurn()
        {

        }

        public override void FixedUpdate()
        {
            
        }

        public override void StepEndTurn()
        {
            
        }

        public override void Destroy()
        {
           
        }
    }
}
