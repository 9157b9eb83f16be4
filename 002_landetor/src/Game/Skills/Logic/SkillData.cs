/*
 * Resolves one rank of a SkillDefinition into flat values used while the skill runs.
 */
using System;
using System.Collections.Generic;
using landetor.Game.Skills.SkillTargeter;
using landetor.Game.Skills.SkillTargeter.Targeters;
using UnityEngine;


namespace landetor.Game.Skills.Logic
{
	public class SkillData
	{
		public string id;
		public bool unitDiesAfterUse;
		public float speed;
		public float startDelay;
		public SkillSplits splits;
		public int manaCost;
		public int rank;
		public SkillDefinition definition;

		public List<SkillTargeterDefinition> targeters = new List<SkillTargeterDefinition>();
		public List<SkillBehaviorWrapper> behaviors = new List<SkillBehaviorWrapper>();


		public SkillData(SkillDefinition def, int rank)
		{
			// Ranks above the last one are clamped to it, so rank 5 with three ranks uses 2.
			// skillRanks needs at least one entry.
			rank = Math.Min(rank, def.skillRanks.Count-1);
			foreach (var cell in def.skillRanks[rank].behaviors)
			{
				// Behaviors are copied into a new list, while targeters refers to the definition's
				// own list.
				behaviors.Add(cell);
			}


			definition = def;
			targeters = def.targeters;

			unitDiesAfterUse = def.unitDiesAfterUse;
			id = def.id;
			speed = def.speed;
			startDelay = def.startDelay;
			splits = def.skillRanks[rank].splits;
			manaCost = def.skillRanks[rank].manaCost;
			this.rank = rank;
		}
	}
}
