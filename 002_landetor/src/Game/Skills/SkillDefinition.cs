/*
 * Serialized skill asset that holds shared settings, targeting data and a list of ranks. Each rank
 * carries its mana cost, splits, triggers, behaviors and display metadata. SkillData picks one
 * rank from this asset.
 */
using System;
using System.Collections.Generic;
using landetor.Game.Skills.Logic;
using landetor.Game.Skills.SkillTargeter;
using landetor.Game.Skills.SkillTargeter.Targeters;
using landetor.GameLogic.Attacks;
using landetor.GameLogic.Core;
using UnityEngine;

namespace landetor.Game.Skills
{
	public class SkillDefinition : ScriptableObject
	{
		public string id;
		public string name;
		public AttackType type;
		public bool unitDiesAfterUse;
		public float speed;
		public float startDelay;
		public List<SkillTargeterDefinition> targeters;
		public List<SkillTargetingData> targeting;
		/// <summary>
		/// Must hold at least one rank. SkillData clamps any rank index above the last one.
		/// </summary>
		public List<SkillRank> skillRanks;

		/// <summary>
		/// The name field is passed to LocalizationUtil as a key rather than shown directly.
		/// </summary>
		public string GetDisplayName()
		{
			return LocalizationUtil.GetString(name);
		}
	}

	[Serializable]
	public class SkillTargetingData
	{
		public SkillTargeterDefinition targeter;
		public KeyValuePairs data;
		public TargetFilter filter;
		public TargetFilter fallbackFilter;
		public TargetSize size;
	}

	[Serializable]
	public class TargetSize
	{
		public int fixedWidth;
		public int fixedHeight;
	}

	[Serializable]
	public class SkillRank
	{
		public int manaCost;
		public SkillSplits splits;
		public SkillMetadata metadata;
		public SkillTriggers triggers;
		public List<SkillBehaviorWrapper> behaviors;
	}

	[Serializable]
	public class SkillMetadata
	{
		public string description;
		public Sprite icon;
		public GameObject iconPrefab;
		public GameObject effectPackage;
		public bool overrideColor;
		public Color color;
		public Location tutorialLocation;

		/// <summary>
		/// The description field is likewise passed to LocalizationUtil as a key.
		/// </summary>
		public string GetDescription()
		{
			return LocalizationUtil.GetString(description);
		}
	}
}
