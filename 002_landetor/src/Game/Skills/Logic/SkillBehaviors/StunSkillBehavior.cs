/*
 * Calls Stun(1, forceStun) on each unit found on the target cells and skips empty cells. A
 * baseline hit does nothing.
 */
using System.Collections.Generic;
using landetor.Assets.Source.Common;
using landetor.GameLogic.Board;
using landetor.GameLogic.Board.Unit;
using landetor.GameLogic.Core;

namespace landetor.Game.Skills.Logic.SkillBehaviors
{
	using Board = global::landetor.GameLogic.Board.Board;
	public class StunSkillBehavior : SkillBehavior
	{
		public StunSkillBehavior(StunSkillBehaviorDefinition definition, SkillInstance skill) : base(definition)
		{
			this.skill = skill;
		}

		private StunSkillBehaviorDefinition definition => (StunSkillBehaviorDefinition) baseDefinition;

		public override void OnHit(List<Vector2i> targets, Board board, HitResult hitResult)
		{
			foreach (var target in targets)
			{
				var targetUnit = board.GetUnit(target);

				if (!targetUnit)
				{
					continue;
				}

				targetUnit.Stun(1, definition.forceStun);
			}
		}

		public override void OnBaselineHit(int column)
		{
			
		}
	}

	public class StunSkillBehaviorDefinition : SkillBehaviorDefinition
	{
		/// <summary>
		/// Passed unchanged to Unit.Stun for every stunned unit.
		/// </summary>
		public bool forceStun;
	}
}
