/*
 * On hit, asks the board's skill helper to create the configured buff on each unit found at a
 * target cell. It passes this instance's properties so the buff can scale from the caster's stats.
 * Cells without a unit are skipped.
 */
using System.Collections.Generic;
using landetor.Game.Skills.Buffs;
using landetor.GameLogic.Core;

namespace landetor.Game.Skills.Logic.SkillBehaviors
{
    public class ApplyBuffSkillBehavior : SkillBehavior
    {
        public ApplyBuffSkillBehavior(ApplyBuffSkillBehaviorDefinition definition, SkillInstance skill) : base(definition)
        {
            this.skill = skill;
        }

        private ApplyBuffSkillBehaviorDefinition definition { get { return (ApplyBuffSkillBehaviorDefinition)baseDefinition; } }

        public override void OnHit(List<Vector2i> targets, GameLogic.Board.Board board, HitResult hitResult)
        {
            foreach (Vector2i target in targets)
            {
                GameLogic.Board.Unit.Unit unit = board.GetUnit(target);

                if (unit)
                {
                    board.skillHelper.CreateBuff(definition.buff, unit, skill.properties);
                }
            }
        }
    }

    public class ApplyBuffSkillBehaviorDefinition : SkillBehaviorDefinition
    {
        /// <summary>
        /// Passed unchanged to CreateBuff for every unit that is hit.
        /// </summary>
        public BuffDefinition buff;
    }
}
