/*
 * Computes a unit's spawn stats by layering contributions onto its base stats: form bonuses,
 * per-level table rows and enemy runes, gem-table runes up to the unit's rank and filled slots,
 * and statues. The overloads funnel into the six-argument GetSpawnStats, taking player progression
 * from Globals or from a passed UnitProgression. The class also derives population cost, footprint
 * size, skill ranks and sort order.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using landetor.Content;
using landetor.GameLogic.Board.Unit;
using landetor.GameLogic.Board.Definition;
using landetor.GameLogic.Core;
using landetor.Game;
using landetor.Game.Skills;
using landetor.UserProgress.Data;

namespace landetor.UserProgress
{
	public class UnitCalculator
	{
		/// <summary>
		/// Uses the global progression and item database at level 0.
		/// </summary>
		public static UnitStats GetSpawnStats(UnitType type, UnitForm form)
		{
			return GetSpawnStats (Globals.Get().userProgression.unitProgression, Globals.Get().itemDatabase, type, form, 0);
		}

		public static UnitStats GetSpawnStats(UnitType type, UnitForm form, int level)
		{
			return GetSpawnStats (Globals.Get().userProgression.unitProgression, Globals.Get().itemDatabase, type, form, level);
		}

		public static UnitStats GetSpawnStats (UnitProgression unitProgression, ItemDatabase itemDatabase, UnitType type, UnitForm form, int level)
		{
			// With a progress record, statue ids are resolved through the item database, skipping
			// empty or unknown ids, and the config path runs at level 0, so the level argument is
			// not used. Without a record, the unit uses startRank and no runes or statues, but the
			// level applies.
			UserProgressionData.UnitProgress unitProgress = unitProgression.GetUnitProgress(type.data.id);
			if (unitProgress != null)
			{
				List<Item> statues = new List<Item>();
				for (int i = 0; i < unitProgress.statues.Count; i++)
				{
					if (!string.IsNullOrEmpty(unitProgress.statues[i]))
					{
						var statue = itemDatabase.GetItem(unitProgress.statues[i]);
						if (statue != null)
						{
							statues.Add(statue);
						}
					}
				}

				UnitConfig config = new UnitConfig { rank = unitProgress.rank, filledRuneSlots = unitProgress.filledRuneSlots, statues = statues };
				return GetSpawnStats(type, form, config);
			}
			return GetSpawnStats (type, form, type.startRank, null, null, level);
		}

		public static UnitStats GetSpawnStats(UnitType type, UnitForm form, UnitConfig unitConfig)
		{
			return GetSpawnStats (type, form, unitConfig.rank, unitConfig.filledRuneSlots, unitConfig.statues, 0);
		}

		public static UnitStats GetSpawnStats(UnitType type, UnitForm form, int rank, List<int> filledRuneSlots, List<Item> statues, int level = 0)
		{
			// Walls start from wall stats and all other forms from vanilla. Column, Large2x2 and
			// TorL then add the attack bonus plus their own shape bonus; Base gets neither.
			UnitStats stats = new UnitStats(form == UnitForm.Wall ? type.data.baseStats.wall : type.data.baseStats.vanilla);
			if (form == UnitForm.Column || form == UnitForm.Large2x2 || form == UnitForm.TorL)
			{
				stats.Add(type.data.baseStats.attackBonus);
				if (form == UnitForm.Large2x2)
				{
					stats.Add(type.data.baseStats.large2x2Bonus);
				}
				else if (form == UnitForm.TorL)
				{
					stats.Add(type.data.baseStats.TLBonus);
				}
			}

			// Level 3 adds table rows and enemy runes for levels 0, 1 and 2.
			for (int l = 0; l < level; l++)
			{
				Add (type.data, form, l, type.GetEnemyRuneData(l), stats);
			}

			// Runes apply only with filled slots given and level at or below 0. Every gem of each
			// lower rank is added, then only the filled slot indices of the current rank: rank 2
			// with slots [0,2] adds all gems of ranks 0 and 1, then gems 0 and 2 of rank 2. This
			// reads gemTable.ranks directly.
			if (filledRuneSlots != null)
			{
				if (level <= 0)
				{
					for (int r = 0; r < rank; r++)
					{
						for (int i = 0; i < type.gemTable.ranks[r].gems.Count; i++)
						{
							AddRune(form, type.GetRuneData(r, i), stats);
						}
					}

					for (int i = 0; i < filledRuneSlots.Count; i++)
					{
						AddRune(form, type.GetRuneData(rank, filledRuneSlots[i]), stats);
					}
				}
			}
			// Statues apply at any level; null entries are skipped.
			if (statues != null)
			{
				for (int i = 0; i < statues.Count; i++)
				{
					if (statues[i] != null)
					{
						AddRune (form, statues[i].GetRuneData (), stats);
					}
				}
			}
			return stats;
		}

		/// <summary>
		/// Adds one level's table row and rune split by form, the same way as the base stats. The
		/// vanilla, wall and attack tables are tested with Unity's object truth check, and the
		/// shape tables with a null comparison.
		/// </summary>
		static void Add (UnitTypeData type, UnitForm form, int l, RuneData runeData, UnitStats stats)
		{
			if (form == UnitForm.Wall)
			{
				if (type.wallStatsTable)
				{
					stats.Add(type.wallStatsTable.data.GetUnitStats(l));
				}

				if (runeData != null)
				{
					stats.Add(runeData.stats.wall);
				}
			}
			else
			{
				if (type.vanillaStatsTable)
				{
					stats.Add(type.vanillaStatsTable.data.GetUnitStats(l));
				}

				if (runeData != null)
				{
					stats.Add(runeData.stats.vanilla);
				}
			}

			if (form == UnitForm.Column || form == UnitForm.Large2x2 || form == UnitForm.TorL)
			{
				if (type.attackBonusTable)
				{
					stats.Add(type.attackBonusTable.data.GetUnitStats(l));
				}

				if (runeData != null)
				{
					stats.Add(runeData.stats.attackBonus);
				}

				if (form == UnitForm.Large2x2)
				{
					if (type.large2x2BonusTable != null)
					{
						stats.Add(type.large2x2BonusTable.data.GetUnitStats(l));
					}

					if (runeData != null)
					{
						stats.Add(runeData.stats.large2x2Bonus);
					}
				}
				else if (form == UnitForm.TorL)
				{
					if (type.TLBonusTable != null)
					{
						stats.Add(type.TLBonusTable.data.GetUnitStats(l));
					}

					if (runeData != null)
					{
						stats.Add(runeData.stats.TLBonus);
					}
				}
			}
		}

		/// <summary>
		/// A null rune adds nothing; otherwise the wall or vanilla part is added, plus the attack
		/// and shape parts for matched forms.
		/// </summary>
		static void AddRune (UnitForm form, RuneData runeData, UnitStats stats)
		{
			if (runeData != null)
			{
				if (form == UnitForm.Wall)
				{
					stats.Add(runeData.stats.wall);
				}
				else
				{
					stats.Add(runeData.stats.vanilla);
				}

				if (form == UnitForm.Column || form == UnitForm.Large2x2 || form == UnitForm.TorL)
				{
					stats.Add(runeData.stats.attackBonus);
					if (form == UnitForm.Large2x2)
					{
						stats.Add(runeData.stats.large2x2Bonus);
					}
					else if (form == UnitForm.TorL)
					{
						stats.Add(runeData.stats.TLBonus);
					}
				}
			}
		}

		public static int GetSpawnCost(UnitType type, GameLogicConfig config)
		{
			return GetPopulationCost(type.data.startingForm, config);
		}

		public static int GetPopulationCost(UnitForm form, GameLogicConfig config)
		{
			// Large2x2 uses the 2x2 cost, Column and TorL the matched cost, Wall the wall cost,
			// and Base or any other form the unmatched cost.
			var cost = form == UnitForm.Base ? config.unmatchedPopulationCost : form == UnitForm.Base ? config.unmatchedPopulationCost : form == UnitForm.Large2x2 ? config.large2x2PopulationCost : form == UnitForm.Column ? config.matchedPopulationCost : form == UnitForm.TorL ? config.matchedPopulationCost : form == UnitForm.Wall ? config.wallPopulationCost : config.unmatchedPopulationCost;
			return cost;
		}

		public static Vector2i GetSpawnSize(WaveItem waveItem)
		{
			// A wave item form of Base means the type's starting form is used.
			return GetSize(waveItem.unitType, waveItem.unitForm != UnitForm.Base ? waveItem.unitForm : waveItem.unitType.data.startingForm);
		}

		public static Vector2i GetSpawnSize(UnitType type)
		{
			return GetSize(type, type.data.startingForm);
		}

		/// <summary>
		/// An explicit positive size wins for any form. Otherwise, or with a null type, Large2x2
		/// gives 2x2 and every other form 1x1.
		/// </summary>
		public static Vector2i GetSize (UnitType type, UnitForm form)
		{
			if (type != null && type.data.size.x > 0 && type.data.size.y > 0)
			{
				return type.data.size;
			}
			if (form == UnitForm.Large2x2)
			{
				return new Vector2i(2, 2);
			}
			else
			{
				return Vector2i.One;
			}
		}

		/// <summary>
		/// Integer division truncates toward zero: rank 0, 1 and 2 give 0, rank 3 and 4 give 1.
		/// With a spell, the result is clamped to its last rank index.
		/// </summary>
		public static int GetSpellRank (int unitRank, SkillDefinition spell = null)
		{
			int spellRank = (unitRank - 1) / 2;
			if (spell)
			{
				spellRank = Math.Min(spellRank, spell.skillRanks.Count - 1);
			}

			return spellRank;
		}

		/// <summary>
		/// Rank 1 gives 0, 2 gives 1 and 5 gives 2; with an attack skill, the result is clamped to
		/// its last rank index.
		/// </summary>
		public static int GetAttackRank (int unitRank, SkillDefinition attack = null)
		{
			int attackRank = unitRank / 2;
			if (attack)
			{
				attackRank = Math.Min(attackRank, attack.skillRanks.Count - 1);
			}

			return attackRank;
		}

		/// <summary>
		/// A charging non-wall unit with sortValue 5 at y 3 gives -1000 + 5 + 3 = -992. A wall's
		/// -10000 puts it lower than any non-wall unless sortValue plus y spans more than about
		/// 9000.
		/// </summary>
		public static int GetSortOrder (bool isWall, bool isCharging, int y, int sortValue = 0)
		{
			return (isWall ? -10000 : 0) + (isCharging ? -1000 : 0) + sortValue + y;
		}
	}
}
