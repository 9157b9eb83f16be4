/*
 * Deals area damage around each target, or starts a separate splash skill on each affected cell
 * instead. Row and Column shapes step through offsets from -radius to +radius along one axis, and
 * Square steps through a block around the target. Each cell rolls its own damage and crit. Unlike
 * DealDamageSkillBehavior, nothing is spent from the skill's stats.
 */
using System.Collections.Generic;
using landetor.Assets.Source.Common;
using landetor.GameLogic.Attacks;
using landetor.GameLogic.Board;
using landetor.GameLogic.Board.Unit;
using landetor.GameLogic.Core;

namespace landetor.Game.Skills.Logic.SkillBehaviors
{
	using Board = global::landetor.GameLogic.Board.Board;
	public class SplashDamageSkillBehavior : SkillBehavior
	{
		public SplashDamageSkillBehavior(SplashDamageSkillBehaviorDefinition definition, SkillInstance skill) : base(definition)
		{
			this.skill = skill;
		}

		private SplashDamageSkillBehaviorDefinition definition => (SplashDamageSkillBehaviorDefinition) baseDefinition;

		public override void OnHit(List<Vector2i> targets, Board board, HitResult hitResult)
		{
			foreach (var target in targets)
			{
				// This loop runs for every splash type but only acts for Row and Column. Radius 2
				// covers offsets -2 to 2, which is five cells.
				for (var i = -definition.radius; i <= definition.radius; i++)
				{
					if (i == 0 && !definition.hitsMainTarget)
					{
						continue;
					}

					if (definition.splash == SplashType.Row)
					{
						var newTarget = new Vector2i(target.x + i, target.y);
						var targetUnit = board.GetUnit(newTarget);
						// Direct damage needs a unit on the cell. A splash skill is created for
						// the cell even when it is empty; it copies this skill's properties and
						// rank and narrows its targets to that one cell.
						if (targetUnit && !definition.useSplashSkill) 
						{
							var properties = CreateDamage(newTarget);
							targetUnit.Damage(properties);
						}
						else if (definition.useSplashSkill) 
						{
							var targets2 = new List<Vector2i>();
							targets2.Add(newTarget);

							var data2       = new SkillData(definition.splashSkill, this.skill.definition.rank);
							var properties2 = new SkillProperties(skill.properties);
							properties2.overrideTargets = targets2;
							skill.board.skillHelper.CreateSkill(data2, properties2);
						}
					}

					if (definition.splash == SplashType.Column)
					{
						// Column offsets are subtracted from y. Because the offset range is
						// symmetric around zero, this reaches the same cells as adding them.
						var newTarget = new Vector2i(target.x, target.y - i);
						var targetUnit = board.GetUnit(newTarget);
						if (targetUnit && !definition.useSplashSkill)
						{
							var properties = CreateDamage(newTarget);
							targetUnit.Damage(properties);
						}
						else if (definition.useSplashSkill) 
						{
							var targets2 = new List<Vector2i>();
							targets2.Add(newTarget);

							var data2       = new SkillData(definition.splashSkill, this.skill.definition.rank);
							var properties2 = new SkillProperties(skill.properties);
							properties2.overrideTargets = targets2;
							skill.board.skillHelper.CreateSkill(data2, properties2);
						}
					}
				}

				if (definition.splash == SplashType.Square)
				{
					// For an odd radius the block is not centred. Radius 2 gives offsets -1 to 1
					// (3x3), while radius 3 gives -1 to 2 (4x4), with the extra row and column on
					// the positive side.
					var halfSize = definition.radius / 2;
					var maxOffset = (definition.radius / 2) + (definition.radius % 2);
					for (var x = -halfSize; x <= maxOffset; x++)
					{
						for (var y = -halfSize; y <= maxOffset; y++)
						{
							if (!definition.hitsMainTarget && x == 0 && y == 0)
							{
								continue;
							}

							var newTarget = new Vector2i(target.x + x, target.y + y);
							var targetUnit = board.GetUnit(newTarget);
							if (targetUnit && !definition.useSplashSkill) 
							{
								var properties = CreateDamage(newTarget);
								targetUnit.Damage(properties);
							}
							else if (definition.useSplashSkill) 
							{
								var targets2 = new List<Vector2i>();
								targets2.Add(newTarget);
							
								var data2       = new SkillData(definition.splashSkill, this.skill.definition.rank);
								var properties2 = new SkillProperties(skill.properties);
								properties2.overrideTargets = targets2;
								skill.board.skillHelper.CreateSkill(data2, properties2);
							}
						}
					}
				}
			}
		}

		public override void OnBaselineHit(int column)
		{
			// A baseline hit ends the skill without dealing any damage.
			skill.properties.canContinue = false;
		}

		private DamageProperties CreateDamage(Vector2i pointOfImpact)
		{
			var crit = skill.properties.critChance > 0f && skill.board.GetGameRandom().NextDouble() < skill.properties.critChance;
			var damage = (definition.strengthDamage ? skill.properties.strength : 0) + (definition.spellPowerDamage ? skill.properties.spellPower : 0) + (definition.fixedDamage > 0 ? definition.fixedDamage : 0);
			// Damage 10 with multiplier 1.5 gives a crit bonus of 5 and a total of 15. There is no
			// baseStrength cap here.
			var critDamage = (int)(damage * (crit ? skill.properties.critMultiplier - 1f : 0));
			damage += critDamage;

			return new DamageProperties(damage, critDamage, skill.properties.damageSource, pointOfImpact);
		}
	}

	public class SplashDamageSkillBehaviorDefinition : SkillBehaviorDefinition
	{
		public int radius;
		public SplashType splash;
		public bool hitsMainTarget;
		public bool strengthDamage = true;
		public bool spellPowerDamage;
		public int fixedDamage;
		public bool useSplashSkill;
		public SkillDefinition splashSkill;
	}
}
