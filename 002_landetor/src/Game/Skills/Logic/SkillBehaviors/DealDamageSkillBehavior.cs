/*
 * Turns a skill's stats into damage for each target and takes the damage that targets absorbed out
 * of the skill's strength, spell power or fixed budget. It switches the skill's canContinue off
 * when that budget runs out or when the baseline is struck. DamageProperties carries one hit's
 * numbers and DamageSource carries where the hit came from. GetDamageNextHit can compute one
 * DamageProperties ahead of time; the next OnHit or OnBaselineHit reuses it and then drops it, so
 * the computed value and the dealt value are the same.
 */
using System;
using System.Collections.Generic;
using CenterSpace.Free;
using landetor.Assets.Source.Common;
using landetor.GameLogic.Attacks;
using landetor.GameLogic.Board;
using landetor.GameLogic.Board.Unit;
using landetor.GameLogic.Core;
using UnityEngine;

namespace landetor.Game.Skills.Logic.SkillBehaviors
{
	using Board = global::landetor.GameLogic.Board.Board;
	public class DealDamageSkillBehavior : SkillBehavior
	{
		private int totalDamageUsed;

		/// <summary>
		/// Set by GetDamageNextHit. While it is set, every target of the next hit shares this one
		/// object and its single crit roll. It is cleared at the end of OnHit or OnBaselineHit.
		/// </summary>
		private DamageProperties preDamageProperties;

		public DealDamageSkillBehavior(DealDamageSkillBehaviorDefinition definition, SkillInstance skill) : base(definition)
		{
			this.skill = skill;
		}

		private DealDamageSkillBehaviorDefinition definition => (DealDamageSkillBehaviorDefinition) baseDefinition;

		public override void OnHit(List<Vector2i> targets, Board board, HitResult hitResult)
		{
			var maxTargetsDamageUsed = 0;
			foreach (var target in targets)
			{
				var properties = preDamageProperties != null ? preDamageProperties : CreateDamage(target);
				properties.pointOfImpact = target;

				// Rows at or past the grid height are the baseline. That path clears the cached
				// value and ends the skill, so later targets in the list roll fresh damage.
				if (target.y >= board.unitGrid.size.y)
				{
					OnBaselineHit(target.x);
					continue;
				}

				var targetUnit = board.GetUnit(target);

				if (!targetUnit)
				{
					continue;
				}

				var attackResult = targetUnit.Damage(properties);
				// Absorbed damage counts blocked damage and leaves out the crit bonus: damage 15,
				// blocked 3 and crit 5 give 13. Piercing keeps this at 0, so the skill loses
				// nothing. Only the largest value among the targets is spent.
				maxTargetsDamageUsed = definition.piercing ? 0 : Math.Max(maxTargetsDamageUsed, attackResult.damage + attackResult.blockedDamage - attackResult.critDamage);
				hitResult.crit = attackResult.critDamage > 0;
			}

			totalDamageUsed += maxTargetsDamageUsed;
			var canContinue = true;
			if (definition.fixedDamage > 0)
			{
				canContinue = definition.fixedDamage > totalDamageUsed;
			}
			else
			{
				if (definition.spellPower)
				{
					// Spell power is drained first and only the remainder reaches strength. With
					// strength 10, spell power 4 and 7 absorbed, spell power ends at 0 and
					// strength at 7. When both flags are set, the strength check decides
					// canContinue.
					var spell = Math.Min(skill.properties.spellPower, maxTargetsDamageUsed);
					skill.properties.spellPower -= spell;
					maxTargetsDamageUsed -= spell;
					canContinue = skill.properties.spellPower > 0;
				}

				if (definition.strength)
				{
					skill.properties.strength -= maxTargetsDamageUsed;
					canContinue = skill.properties.strength > 0;
				}
			}

			// The AND can turn canContinue off but never sets it back to true.
			skill.properties.canContinue &= canContinue;

			preDamageProperties = null;
		}

		public override void OnBaselineHit(int column)
		{
			var target = new Vector2i(column, skill.enemyBoard.unitGrid.size.y);
			var properties = preDamageProperties != null ? preDamageProperties : CreateDamage(target);
			properties.pointOfImpact = target;

			skill.enemyBoard.HitBaseline(column, properties);
			skill.properties.canContinue = false;

			preDamageProperties = null;
		}

		public override DamageProperties GetDamageNextHit(Unit target)
		{
			if (preDamageProperties == null)
			{
				preDamageProperties = CreateDamage(Vector2i.Zero);
			}

			return preDamageProperties;
		}

		private DamageProperties CreateDamage(Vector2i pointOfImpact)
		{
			var crit = skill.properties.critChance > 0f && skill.board.GetGameRandom().NextDouble() < skill.properties.critChance;
			var damage = (definition.strength ? skill.properties.strength : 0) + (definition.spellPower ? skill.properties.spellPower : 0) + (definition.fixedDamage > 0 ? definition.fixedDamage : 0);
			var critMultiplier = skill.properties.critMultiplier - 1f;
			var critDamage = (int) (damage * (crit ? critMultiplier : 0));

			// A strength crit adds at most baseStrength times the extra multiplier. Strength 20,
			// base 5 and multiplier 2 give a bonus of 5 and a total of 25, where spell-power-only
			// damage of 20 would get a bonus of 20.
			if (critDamage > 0 && definition.strength)
			{
				critDamage = (int) Math.Min(skill.properties.damageSource.baseStrength * critMultiplier, skill.properties.strength * critMultiplier);
			}

			damage += critDamage;

			return new DamageProperties(damage, critDamage, skill.properties.damageSource, pointOfImpact);
		}
	}

	public class DamageProperties
	{
		public int damage;
		public int critDamage;

		public readonly DamageSource source;
		public Vector2i pointOfImpact;

		public DamageProperties(int damage, int critDamage, DamageSource source, Vector2i pointOfImpact)
		{
			this.damage = damage;
			this.critDamage = critDamage;
			this.source = source;
			this.pointOfImpact = pointOfImpact;
		}
	}

	public struct DamageSource
	{
		public string unitId;
		public UnitElement unitElement;
		public Vector2i position;
		public Vector2i size;
		public int baseStrength;

		public DamageSource(Unit source)
		{
			unitId = string.Empty;
			unitElement = UnitElement.NONE;
			position = Vector2i.Zero;
			size = Vector2i.One;
			baseStrength = 5;

			if (source)
			{
				position = source.GetPosition();
				size = source.size;
				if (source.type)
					unitId = source.type.data.id;
				// Base strength and element are read from unitState only when it is set.
				if (source.unitState != null)
				{
					baseStrength = source.unitState.baseStats.strength;
					unitElement = source.unitState.element;
				}
			}
		}
	}

	public class DealDamageSkillBehaviorDefinition : SkillBehaviorDefinition
	{
		/// <summary>
		/// Each set flag adds that stat to the damage. A positive fixedDamage is added as well and
		/// makes the skill stop on a running total instead of by draining its stats.
		/// </summary>
		[Exposed] public bool strength = true;
		[Exposed] public bool spellPower;
		[Exposed] public bool piercing = true;
		[Exposed] public int fixedDamage;
	}
}
