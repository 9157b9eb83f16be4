/*
 * Kills its unit a fixed number of fixed steps after construction and triggers the "Hit" animation
 * on the unit's listener; the turn hooks and Destroy do nothing.
 */
using landetor.GameLogic.Attacks;
using UnityEngine;
using landetor.Game.Skills;
using landetor.Game.Skills.Logic;
using landetor.Game.Behavior;
using landetor.GameLogic.Board.Unit;
using landetor.Game.Skills.Logic.SkillBehaviors;

namespace landetor.GameLogic.UnitBehavior.Behaviors
{
    using Unit = global::landetor.GameLogic.Board.Unit;
    public class TreasureRoomGemBehavior : UnitBehavior
    {
        private static readonly int hit = Animator.StringToHash("Hit");
        /// <summary>
        /// Guards the kill so it happens only once.
        /// </summary>
        private bool isDead;
        private int deathDelay;

        public TreasureRoomGemBehavior(TreasureRoomGemBehaviorDefinition definition, Unit.Unit unit) : base(definition, unit)
        {
        }
        
        public override void StepStartTurn()
        {

        }

        public override void FixedUpdate()
        {
            // The counter keeps rising after death; isDead limits the kill to the 51st step.
            deathDelay += 1;
            if (!isDead
                && deathDelay > 50)
            {
                parentUnit.Kill();
                parentUnit.listener.Trigger(hit);
                isDead = true;
            }
        }

        public override void StepEndTurn()
        {

        }

        public override void Destroy()
        {

        }
    }
}
