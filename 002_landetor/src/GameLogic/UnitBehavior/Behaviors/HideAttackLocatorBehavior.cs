/*
 * Calls the listener on every FixedUpdate to keep the unit's status display switched off, so
 * anything that turns it back on is undone on the next tick. The turn steps and Destroy do
 * nothing.
 */
using landetor.Game.Attacks;
using landetor.Game.Behavior;
using landetor.Game.Skills.Logic.SkillBehaviors;
using landetor.GameLogic.Attacks;
using landetor.GameLogic.Board.Unit;
using landetor.GameLogic.UnitBehavior.Behaviors;

namespace landetor.GameLogic.UnitBehavior.Behaviors
{
    public class HideAttackLocatorBehavior : UnitBehavior
    {
        public HideAttackLocatorBehavior(HideAttackLocatorBehaviorDefinition definition, Unit unit) : base(definition, unit)
        {
        }

        public override void StepStartTurn()
        {
        }

        public override void StepEndTurn()
        {
        }

        public override void FixedUpdate()
        {
            parentUnit.listener.SetUnitStatusActive(false);
        }

        public override void Destroy()
        {
        }
    }
}
