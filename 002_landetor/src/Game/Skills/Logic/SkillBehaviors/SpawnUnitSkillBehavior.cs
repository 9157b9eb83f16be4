/*
 * Spawns a unit of the configured type on every target cell through the skill's own board, then
 * copies the skill's stats onto each new unit.
 */
using System.Collections.Generic;
using landetor.Assets.Source.Common;
using landetor.GameLogic.Board;
using landetor.GameLogic.Board.Unit;
using landetor.GameLogic.Core;

namespace landetor.Game.Skills.Logic.SkillBehaviors
{
	using Board = global::landetor.GameLogic.Board.Board;
	public class SpawnUnitSkillBehavior : SkillBehavior
	{
		public SpawnUnitSkillBehavior(SpawnUnitSkillBehaviorDefinition definition, SkillInstance skill) : base(definition)
		{
			this.skill = skill;
		}

		private SpawnUnitSkillBehaviorDefinition definition => (SpawnUnitSkillBehaviorDefinition) baseDefinition;

		public override void OnHit(List<Vector2i> targets, Board board, HitResult hitResult)
		{
			foreach (var target in targets)
			{
				var unit = skill.board.SpawnUnit(target, definition.unit);
				// Strength copying runs independently of the spell power options. The three spell
				// power options exclude each other and are checked in order. With both
				// strengthToStrength and spellPowerToStrength set, the later SetStrength call
				// leaves the unit's strength at the skill's spell power.
				if (definition.strengthToStrength)
				{
					unit.SetStrength(skill.properties.strength);
				}

				if (definition.strengthToSpellpower)
				{
					unit.unitState.stats.spellPower = skill.properties.strength;
				}
				else if (definition.spellPowerToSpellpower)
				{
					unit.unitState.stats.spellPower = skill.properties.spellPower;
				}
				else if (definition.spellPowerToStrength)
				{
					unit.SetStrength(skill.properties.spellPower);
				}
			}
		}
	}

	public class SpawnUnitSkillBehaviorDefinition : SkillBehaviorDefinition
	{
		public UnitType unit;
		public bool strengthToStrength;
		public bool strengthToSpellpower;
		public bool spellPowerToStrength;
		public bool spellPowerToSpellpower;
	}
}
