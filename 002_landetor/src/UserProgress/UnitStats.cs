/*
 * Holds a unit's numeric stats and the ways they combine: copying, comparison with a tolerance on
 * float fields, in-place and operator addition, a single weighted power score, and display text.
 * UnitStatsTableData maps a level index to a stats entry and returns zeroed stats for levels
 * outside the list.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using landetor.Game;

namespace landetor.UserProgress
{
	[Serializable]
	public class UnitStats
	{
		[Header("Base Stats")]
		public int strength;
		public int spellPower;
		public int growth;
		public int linkedBonus;
		public int fuseBonus;
		public int strengthCeiling;
		public int attackDelay;
		public float critChance;
		public float critMultiplier;
		public float blockChance;

		public UnitStats()
		{
		}

		public UnitStats(UnitStats other)
		{
			strength = other.strength;
			spellPower = other.spellPower;
			growth = other.growth;
			linkedBonus = other.linkedBonus;
			fuseBonus = other.fuseBonus;
			strengthCeiling = other.strengthCeiling;
			attackDelay = other.attackDelay;
			critChance = other.critChance;
			critMultiplier = other.critMultiplier;
			blockChance = other.blockChance;
		}

		public bool IsSameStats(UnitStats other)
		{
			if (other == null)
			{
				return false;
			}

			// Integer fields must match exactly; the float fields use CompareFloat, which accepts
			// differences below 0.001.
			if (strength == other.strength &&
			    growth == other.growth &&
			    linkedBonus == other.linkedBonus &&
			    strengthCeiling == other.strengthCeiling &&
			    attackDelay == other.attackDelay &&
			    CompareFloat(critChance, other.critChance) &&
			    CompareFloat(critMultiplier, other.critMultiplier) &&
			    fuseBonus == other.fuseBonus &&
			    spellPower == other.spellPower &&
			    CompareFloat(blockChance, other.blockChance))
			{
				return true;
			}

			return false;
		}

		bool CompareFloat(float first, float second)
		{
			return Mathf.Abs(first - second) < 0.001f;
		}

		/// <summary>
		/// Changes this instance. Use the + operator to get a new object instead.
		/// </summary>
		public void Add(UnitStats other)
		{
			strength += other.strength;
			spellPower += other.spellPower;
			growth += other.growth;
			linkedBonus += other.linkedBonus;
			fuseBonus += other.fuseBonus;
			strengthCeiling += other.strengthCeiling;
			attackDelay += other.attackDelay;
			critChance += other.critChance;
			critMultiplier += other.critMultiplier;
			blockChance += other.blockChance;
		}

		public int GetPower()
		{
			float strengthWeight = 20f;
			float overallWeight = 1f;
			float spellPowerWeight = 10f;
			float critWeight = 5f;
			float blockWeight = 5f;
			float fuseWeight = 5f;
			float linkedWeight = 3f;
			float growthWeight = 15f;

			// Strength is scaled up by crit and block; the linked, growth and fuse terms are
			// added; the sum is multiplied by (4 - attackDelay); spell power is then added
			// unscaled. For example, strength 10, critChance 0.1, critMultiplier 2, blockChance
			// 0.2 and attackDelay 1 give 200*2*2*3 = 2400. At attackDelay 4 everything but spell
			// power drops to zero.
			float power = (strengthWeight * strength * (1f + critChance * critWeight * critMultiplier) * (1f + blockChance * blockWeight)
			               + linkedBonus * linkedWeight
			               + growth * growthWeight
			               + fuseBonus * fuseWeight) * (4 - attackDelay) * overallWeight
			              + spellPower * spellPowerWeight;
			// The cast drops the fractional part.
			return (int)power;
		}

		public string GetStatsText()
		{
			var text = string.Empty;
			text += StatsUtil.AddStat("Strength: ", strength);
			text += StatsUtil.AddStat("Hold: ", attackDelay);
			text += StatsUtil.AddStat("Ability Power: ", spellPower);
			text += StatsUtil.AddStat("Growth: ", growth);
			text += StatsUtil.AddStat("Merge Bonus: ", fuseBonus);
			text += StatsUtil.AddStat("Sync Bonus: ", linkedBonus);
			text += StatsUtil.AddStatPercent("Critical Hit Chance: ", critChance);
			text += StatsUtil.AddStatPercent("Block Chance: ", blockChance);
			return text;
		}

		public static UnitStats operator +(UnitStats u1, UnitStats u2)
		{
			// u1 is copied first, so neither operand is changed.
			var result = new UnitStats(u1);
			result.Add(u2);
			return result;
		}
	}

	[Serializable]
	public class UnitStatsTableData
	{
		public List<UnitStats> unitStats;

		public UnitStats GetUnitStats(int level)
		{
			// An out-of-range level gets a new all-zero stats object rather than an exception.
			if (level < 0 || level >= unitStats.Count)
			{
				return new UnitStats();
			}

			return unitStats[level];
		}
	}
}
