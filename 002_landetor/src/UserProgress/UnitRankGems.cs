/*
 * Entry for one rank in a RuneTable; GetRankUpCost reads rankUpGoldCost from the next rank's
 * entry.
 */
using System;
using System.Collections.Generic;
using landetor.Content;
using landetor.Game;

namespace landetor.UserProgress
{
	[Serializable]
	public class UnitRankGems
	{
		public int rankUpGoldCost;
		public Duration rankUpTime;
		public List<Item> gems;
	}
}
