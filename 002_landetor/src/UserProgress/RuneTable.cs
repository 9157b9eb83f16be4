/*
 * Holds, per unit rank, the gems (runes) and rank-up cost, and looks runes up by rank and slot or
 * by one flat slot index counted across all ranks. Duration turns stored day, hour, minute and
 * second fields into a TimeSpan.
 */
using System;
using System.Collections.Generic;
using landetor.Content;

namespace landetor.UserProgress
{
	public class RuneTable : SPScriptableObject
	{
		public List<UnitRankGems> ranks;

		/// <summary>
		/// Returns the stored list itself, not a copy, and null for a rank out of range.
		/// </summary>
		public List<Item> GetRunesInCurrentRank(int rank)
		{
			if (rank >= 0 && rank < ranks.Count)
				return ranks[rank].gems;

			return null;
		}
		
		public int GetStartTrainingGoldCost(int rank)
		{
			return 0;
		}

		/// <summary>
		/// Treats slots as one index across ranks in order. With ranks of 3 and 2 gems, slot 4
		/// gives the second rank's gems[1], and slot 5 or higher gives null.
		/// </summary>
		public Item GetEnemyRunes(int runeSlot)
		{
			int _runes = 0;
			for (int i = 0; i < ranks.Count; i++)
			{
				if (runeSlot < _runes + ranks[i].gems.Count)
					return ranks[i].gems[runeSlot - _runes];

				_runes += ranks[i].gems.Count;
			}
			return null;
		}
		
		public Item GetRune(int rank, int runeSlot)
		{
			if (rank < ranks.Count && runeSlot < ranks[rank].gems.Count)
				return ranks[rank].gems[runeSlot];

			return null;
		}
		
		/// <summary>
		/// The cost of leaving a rank is stored on the next rank's entry, so rank 0 reads ranks[1],
		/// and the last rank returns 0.
		/// </summary>
		public int GetRankUpCost(int rank)
		{
			int index = rank + 1;
			if (index < ranks.Count)
				return ranks[index].rankUpGoldCost;

			return 0;
		}
	}
	
	[Serializable]
	public class Duration
	{
		public int days;
		public int hours;
		public int minutes;
		public int seconds;

		/// <summary>
		/// The TimeSpan constructor adds the fields up, so values past their usual range, such as
		/// 30 hours, still give the right total.
		/// </summary>
		public TimeSpan GetTimeSpan()
		{
			return new TimeSpan(days, hours, minutes, seconds);
		}
	}
}
