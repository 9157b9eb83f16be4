/*
 * One entry of a rank's behavior list, copied as-is into SkillData.behaviors.
 */
using System;
using landetor.GameLogic.Core;
using UnityEngine;

namespace landetor.Game.Skills
{
	[Serializable]
	public class SkillBehaviorWrapper
	{
		public string name;
		public SkillBehaviorDefinition definition;
		public KeyValuePairs data;
	}
}
