/*
 * Creates skills, buffs and tile effects and raises an event for each one that is created.
 * SkillManager owns the running skills and ticks them. The CreateSkill overloads chain into each
 * other. The unit-based overloads read the source's current stats into SkillProperties, add the
 * offset to the start position and resolve the rank into SkillData. The last overload then applies
 * the crit rule, registers the skill and raises onSkillCreated.
 */
using System.Collections.Generic;
using landetor.Game.Events;
using landetor.Game.Skills.SkillTargeter;
using landetor.Game.Skills.Buffs;
using landetor.Game.Skills.TileEffects;
using landetor.GameLogic;
using landetor.GameLogic.Attacks;
using landetor.GameLogic.Board;
using landetor.GameLogic.Board.Unit;
using UnityEngine;


namespace landetor.Game.Skills.Logic
{
	public class SkillHelper
	{
		private readonly SkillManager skillManager;
		private readonly SkillTargeterFactory targeterFactory;
		private readonly bool canCrit;

		/// <summary>
		/// The empty default handlers let these events be raised when nothing has subscribed.
		/// </summary>
		public event OnSkillCreated onSkillCreated = delegate { };
		public event OnBuffCreated onBuffCreated = delegate { };
		public event OnTileEffectCreated onTileEffectCreated = delegate { };

		public SkillHelper(SkillManager skillManager, bool canCrit, GameEvents gameEvents)
		{
			this.skillManager = skillManager;
			this.canCrit = canCrit;
			targeterFactory = new SkillTargeterFactory(gameEvents);
		}

		public Skill CreateSkill(SkillDefinition definition, Unit source, int rank = 0)
		{
			return CreateSkill(definition, source, Vector2.zero, rank);
		}

		public Skill CreateSkill(SkillDefinition definition, Unit source, Vector2 offset, int rank = 0)
		{
			var properties = new SkillProperties(source, source.GetUnitStats().strength, source.GetUnitStats().spellPower, source.GetUnitStats().critChance, source.GetUnitStats().critMultiplier);
			properties.startPosition += offset;
			var skillData = new SkillData(definition, rank);

			return CreateSkill(skillData, properties);
		}

		public Skill CreateSkill(SkillData definition, SkillProperties skillProperties)
		{
			if (!canCrit)
			{
				// Zeroing critChance makes the damage behaviors' CreateDamage skip the crit roll
				// and its random draw.
				skillProperties.critChance = 0f;
			}

			var skill = new Skill(definition, skillProperties, targeterFactory);
			skillManager.Add(skill);
			onSkillCreated(skill);
			return skill;
		}

		public IBuff CreateBuff(BuffDefinition definition, Unit target, SkillProperties skillProperties)
		{
			var buff = BuffFactory.Get().CreateBuff(definition, target,skillProperties);
			// The buff is built first. If the target refuses it, null is returned and no event
			// fires.
			if (target.AddBuff(buff))
			{
				onBuffCreated(definition, buff);
				return buff;
			}

			return null;
		}

		public ITileEffect CreateTileEffect(TileEffectDefinition definition, UnitGridSlot target, Side boardSide, SkillProperties skillProperties)
		{
			// A tile with effects disabled gets no effect, and the method returns null.
			if (!target.definition.tileEffectsDisabled)
			{
				var tileEffect = TileEffectFactory.Get().CreateTileEffect(definition, target, skillProperties);
				if (target.AddTileEffect(tileEffect))
				{
					onTileEffectCreated(definition, tileEffect, boardSide);
					return tileEffect;
				}
			}

			return null;
		}
	}

	public class SkillManager
	{
		private readonly List<Skill> skills = new List<Skill>();

		public void Destroy()
		{
			foreach (var skill in skills)
			{
				skill.Destroy();
			}
			skills.Clear();
		}

		public void FixedUpdate()
		{
			for (var i = 0; i < skills.Count; i++)
			{
				skills[i].FixedUpdate();

				// After a removal, i is decremented so the next skill, which shifts into the freed
				// index, is not skipped. Count is read again each pass, so a skill added during
				// the loop is also ticked in the same pass.
				if (!skills[i].IsDone()) continue;

				skills[i].Destroy();
				skills.RemoveAt(i);
				i--;
			}
		}

		public bool SkillsAreRunning()
		{
			return skills.Count > 0;
		}

		public void Add(Skill skill)
		{
			skills.Add(skill);
		}
	}
}
