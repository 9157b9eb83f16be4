/*
 * Trigger flags for one rank, stored inside each SkillRank.
 */
using System;

namespace landetor.Game.Skills.Logic
{
	[Serializable]
	public class SkillTriggers
	{
		public bool afterAttackDelay;
		public bool onFuse;
		public bool onAttackUnitFormed;
		public bool onWallUnitFormed;
		public bool onDeath;
	}
}
