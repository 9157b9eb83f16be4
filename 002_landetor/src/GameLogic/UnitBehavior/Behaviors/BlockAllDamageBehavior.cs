/*
 * Absorbs every hit. It claims damage handling and returns an attack result whose damage has been
 * moved into blockedDamage and then zeroed. Its turn, update and destroy hooks do nothing.
 */
using landetor.Game.Behavior;
using landetor.Game.Skills.Logic.SkillBehaviors;
using landetor.GameLogic.Attacks;
using landetor.GameLogic.Board.Unit;

namespace landetor.GameLogic.UnitBehavior.Behaviors
{
    public class BlockAllDamageBehavior : UnitBehavior
    {
        public BlockAllDamageBehavior(BlockAllDamageBehaviorDefinition definition, Unit unit) : base(definition, unit)
        {}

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
        
        public override bool HandlesDamage()
        {
            return true;
        }
        
        public override AttackResult Damage(DamageProperties damageProperties, int source)
        {
            var result = new AttackResult(damageProperties, parentUnit.unitState, parentUnit.GetGameRandom());
            // The rolled damage is moved rather than discarded, so a hit of 7 becomes
            // blockedDamage 7 and damage 0; the source is ignored.
            result.blockedDamage = result.damage;
            result.damage = 0;
            return result;
        }
        

    }
    
  
}
