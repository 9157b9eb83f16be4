/*
 * Hides each unit found on the targeted cells and skips empty cells, without dealing any damage.
 * The definition has no settings. A baseline hit does nothing here and leaves the skill's
 * canContinue as it was.
 */
using System.Collections.Generic;
using landetor.GameLogic.Board;
using landetor.GameLogic.Board.Unit;
using landetor.GameLogic.Core;

namespace landetor.Game.Skills.Logic.SkillBehaviors
{
	using Board = global::landetor.GameLogic.Board.Board;
	public class SilentKillSkillBehavior : SkillBehavior
	{
		public SilentKillSkillBehavior(SilentKillSkillBehaviorDefinition definition, SkillInstance skill) : base(definition)
		{
			this.skill = skill;
		}

		public override void OnHit(List<Vector2i> targets, Board board, HitResult hitResult)
		{
			foreach (var target in targets)
			{
				var targetUnit = board.GetUnit(target);

				if (!targetUnit)
				{
					continue;
				}

				targetUnit.Hide();
			}
		}

		public override void OnBaselineHit(int column)
		{

		}
	}

	public class SilentKillSkillBehaviorDefinition : SkillBehaviorDefinition
	{

	}
}
