/*
 * On hit, asks the board's skill helper to create the configured tile effect for every target
 * cell. It passes the board's unit grid at that cell, the board's side and this instance's
 * properties.
 */
using System.Collections.Generic;
using landetor.Game.Skills.TileEffects;
using landetor.GameLogic.Board.Unit;
using landetor.GameLogic.Core;

namespace landetor.Game.Skills.Logic.SkillBehaviors
{
    public class ApplyTileEffectSkillBehavior : SkillBehavior
    {
        public ApplyTileEffectSkillBehavior(ApplyTileEffectSkillBehaviorDefinition definition, SkillInstance skill) : base(definition)
        {
            this.skill = skill;
        }

        private ApplyTileEffectSkillBehaviorDefinition definition { get { return (ApplyTileEffectSkillBehaviorDefinition)baseDefinition; } }

        public override void OnHit(List<Vector2i> targets, GameLogic.Board.Board board, HitResult hitResult)
        {
            foreach (Vector2i target in targets)
            {
                // Unlike the buff behavior there is no unit check here, so empty cells get the
                // effect too. Target coordinates must lie within unitGrid.
                board.skillHelper.CreateTileEffect(definition.tileEffect, board.unitGrid[target.x, target.y], board.side, skill.properties);
            }
        }
    }

    public class ApplyTileEffectSkillBehaviorDefinition : SkillBehaviorDefinition
    {
        public TileEffectDefinition tileEffect;
    }
}
