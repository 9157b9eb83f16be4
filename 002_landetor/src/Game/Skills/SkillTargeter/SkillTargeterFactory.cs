/*
 * Builds the runtime targeter for a targeter definition by looking up the definition's exact
 * runtime type in a map filled in the constructor. Each entry casts the definition to its concrete
 * type and passes in the shared GameEvents. The self targeter is the exception and takes only the
 * definition and the skill.
 */
using System;
using System.Collections.Generic;
using landetor.Game.Events;
using landetor.Game.Skills.Logic;
using landetor.Game.Skills.SkillTargeter.Targeters;

namespace landetor.Game.Skills.SkillTargeter
{
	public class SkillTargeterFactory
	{
		private readonly GameEvents gameEvents;
		/// <summary>
		/// Keys are matched exactly, so a subclass of a registered definition type has no entry.
		/// Dictionary.Add throws if the same type is registered twice.
		/// </summary>
		private Dictionary<Type, Func<SkillTargeterDefinition, SkillInstance, ISkillTargeter>> map = new Dictionary<Type, Func<SkillTargeterDefinition, SkillInstance, ISkillTargeter>>();

		public SkillTargeterFactory(GameEvents gameEvents)
		{
			this.gameEvents = gameEvents;

			// A new targeter needs both a creator method and a registration here.
			map.Add(typeof(ProjectileSkillTargeterDefinition), CreateProjectileSkillTargeter);
			map.Add(typeof(RandomSkillTargeterDefinition), CreateRandomSkillTargeter);
			map.Add(typeof(ChargeSkillTargeterDefinition), CreateChargeSkillTargeter);
			map.Add(typeof(ExpandingCircleSkillTargeterDefinition), CreateExpandingCircleSkillTargeter);
			map.Add(typeof(SelfSkillTargeterDefinition), CreateSelfSkillTargeter);
		}

		public ISkillTargeter CreateSkillTargeter(SkillTargeterDefinition definition, SkillInstance skill)
		{
			// An unregistered type gives null rather than an exception, so callers receive null
			// for it.
			ISkillTargeter targeter = null;
			if (map.ContainsKey(definition.GetType()))
			{
				targeter = map[definition.GetType()](definition, skill);
			}
			return targeter;			
		}

		/* Create factory functions */

		private ISkillTargeter CreateProjectileSkillTargeter(SkillTargeterDefinition definition, SkillInstance skill)
		{
			var targeter = new ProjectileSkillTargeter((ProjectileSkillTargeterDefinition) definition, skill, gameEvents);
			return targeter;
		}
		
		private ISkillTargeter CreateRandomSkillTargeter(SkillTargeterDefinition definition, SkillInstance skill)
		{
			var targeter = new RandomSkillTargeter((RandomSkillTargeterDefinition) definition, skill, gameEvents);
			return targeter;
		}
		
		private ISkillTargeter CreateChargeSkillTargeter(SkillTargeterDefinition definition, SkillInstance skill)
		{
			var targeter = new ChargeSkillTargeter((ChargeSkillTargeterDefinition) definition, skill, gameEvents);
			return targeter;
		}

		private ISkillTargeter CreateExpandingCircleSkillTargeter(SkillTargeterDefinition definition, SkillInstance skill)
		{
			var targeter = new ExpandingCircleSkillTargeter((ExpandingCircleSkillTargeterDefinition) definition, skill, gameEvents);
			return targeter;
		}
		
		private ISkillTargeter CreateSelfSkillTargeter(SkillTargeterDefinition definition, SkillInstance skill)
		{
			var targeter = new SelfSkillTargeter((SelfSkillTargeterDefinition) definition, skill);
			return targeter;
		}
	}
}
