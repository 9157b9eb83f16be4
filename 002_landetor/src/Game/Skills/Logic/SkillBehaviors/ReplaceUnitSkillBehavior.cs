/*
 * Replaces the unit on every occupied target cell with a new unit of the configured type. The old
 * unit vanishes and is removed from the board before the new one spawns on that same cell. Empty
 * cells are skipped, and nothing spawns on them.
 */
using System.Collections.Generic;
using landetor.Assets.Source.Common;
using landetor.GameLogic.Board;
using landetor.GameLogic.Board.Unit;
using landetor.GameLogic.Core;

namespace landetor.Game.Skills.Logic.SkillBehaviors
{
	using Board = global::landetor.GameLogic.Board.Board;
	public class ReplaceUnitSkillBehavior : SkillBehavior
	{
		public ReplaceUnitSkillBehavior(ReplaceUnitSkillBehaviorDefinition definition, SkillInstance skill) : base(definition)
		{
			this.skill = skill;
		}

		private ReplaceUnitSkillBehaviorDefinition definition => (ReplaceUnitSkillBehaviorDefinition) baseDefinition;

		public override void OnHit(List<Vector2i> targets, Board board, HitResult hitResult)
		{
			foreach (var target in targets)
			{
				var targetUnit = board.GetUnit(target);

				if (targetUnit == null)
				{
					continue;
				}

				targetUnit.Vanish();
				board.RemoveUnit(targetUnit);
				board.SpawnUnit(target, definition.replaceUnit);
			}
		}
	}

	public class ReplaceUnitSkillBehaviorDefinition : SkillBehaviorDefinition
	{
		[Exposed] public UnitType replaceUnit;
	}
}
