/*
 * On hit, makes each unit at the target cells that is not a wall and not merging release an
 * attack. A unit that isn't already charging is first switched to Column form at its current level
 * and has its strength doubled, and then AttackIfCharging is called.
 */
using System.Collections.Generic;
using landetor.Game.Skills.Logic;
using landetor.GameLogic.Board.Unit;
using landetor.GameLogic.Core;

namespace landetor.Game.Skills.Logic.SkillBehaviors
{
    public class ActivateAttackSkillBehavior : SkillBehavior
    {
        public ActivateAttackSkillBehavior(ActivateAttackSkillBehaviorDefinition definition, SkillInstance skill) : base(definition)
        {
            this.skill = skill;
        }

        public override void OnHit(List<Vector2i> targets, GameLogic.Board.Board board, HitResult hitResult)
        {
            foreach (Vector2i target in targets)
            {
                Unit unit = board.GetUnit(target);

                if (unit && !unit.IsWall() && unit.state != Unit.State.Merging)
                {
                    if (!unit.IsChargingAttack()) //make the unit multiply its strength if its not charging
                    {
                        // Strength is read before SetForm and written back doubled afterwards. For
                        // example, 6 becomes 12 regardless of what SetForm sets.
                        int str = unit.GetStrength();
                        unit.SetForm(UnitForm.Column, unit.unitState.level, null, true, UnitElement.NONE);
                        unit.SetStrength(str * 2);
                    }
                    unit.AttackIfCharging(true, false);
                }
            }
        }
    }

    public class ActivateAttackSkillBehaviorDefinition : SkillBehaviorDefinition
    {

    }
}
