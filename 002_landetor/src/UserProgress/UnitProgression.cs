/*
 * Tracks and changes one player's progress on each unit: summoning it with creature stones,
 * filling rune slots with shards and gold, training it to a higher rank, applying statues and
 * choosing the battle lineup. The mutating methods look the unit up through GetUnitProgress, spend
 * items through UserProgressionData.TryConsumeItem, change the UnitProgress record, report the
 * change to GameEventService, and mostly save and request a red-dot update. GetUnitProgress
 * prefers ApplicationModel.playerUnitsFixedProgress when it is set, so those reads and writes can
 * hit that list instead of saved data. Slot costs come from the unit's rank cost table, or the
 * universe default, indexed by rank. When auto-upgrade is on, OnAddItem starts AutoUpgradeUnit,
 * which chains rank-ups and slot fills.
 */
using System;
using System.Collections.Generic;
using landetor.Client.Services;
using landetor.Content;
using landetor.Game;
using landetor.Game.Events;
using landetor.GameLogic.Board.Unit;
using landetor.UserProgress.Data;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace landetor.UserProgress
{
	/// <summary>
	/// Owned by UserProgression and reaches sibling subsystems (quests, items, locations) through
	/// that back reference.
	/// </summary>
	public class UnitProgression
	{
		private readonly GameEventService gameEventService;
		private readonly UserProgressionData userProgressionData;
		private readonly ItemDatabase itemDatabase;
		private readonly FtueTrackingService ftueTrackingService;
		private readonly Universe universe;
		/// <summary>
		/// Cached from universe in the constructor so gold lookups do not go through the universe
		/// each time.
		/// </summary>
		private readonly StandardItems standardItems;
		private readonly UserProgression userProgression;
		private readonly UnitDatabase unitDatabase;
		private readonly Settings settings;

		public UnitProgression(UserProgression userProgression,
		                       UserProgressionData userProgressionData,
		                       GameEventService gameEventService,
		                       FtueTrackingService ftueTrackingService,
		                       Universe universe,
		                       ItemDatabase itemDatabase,
		                       UnitDatabase unitDatabase,
		                       Settings settings)
		{
			this.settings = settings;
			this.unitDatabase = unitDatabase;
			this.userProgression = userProgression;
			this.universe = universe;
			standardItems = universe.standardItems;
			this.ftueTrackingService = ftueTrackingService;
			this.itemDatabase = itemDatabase;
			this.userProgressionData = userProgressionData;
			this.gameEventService = gameEventService;
		}

		/// <summary>
		/// Returns false when the unit has no progress or the slot is already filled. Otherwise it
		/// charges the summoning-stone shards and gold for the unit's current rank. It records the
		/// slot, sends the event, counts a quest upgrade, saves and refreshes red dots, in that
		/// order. With cheat set, it runs the same path even when the player lacks the items.
		/// </summary>
		public bool FillRuneSlotOnUnit(UnitType unitType, int runeSlot, bool cheat = false)
		{
			var unitProgress = GetUnitProgress(unitType.data.id);
			if (unitProgress == null || unitProgress.filledRuneSlots.Contains(runeSlot))
			{
				return false;
			}

			// Progress is non-null here, so this is always the stored rank and not the start rank.
			var rank                    = GetUnitRank(unitType, unitProgress);
			var numShardsNeededAtRank   = GetShardsNeededAtRank(unitType, rank);
			var goldNeededToUnlockSlots = GetSlotInGoldCostAtRank(unitType, rank);
			var summoningStone          = itemDatabase.GetSummoningStone(unitType);
			var success = userProgressionData.GetAmountOf(summoningStone.id) >= numShardsNeededAtRank
				&& userProgressionData.GetAmountOf(standardItems.goldItem.id) >= goldNeededToUnlockSlots;
			if (cheat || summoningStone != null && success)
			{
				userProgressionData.TryConsumeItem(summoningStone.id, numShardsNeededAtRank, false);
				userProgressionData.TryConsumeItem(standardItems.goldItem.id, goldNeededToUnlockSlots, false);
				unitProgress.filledRuneSlots.Add(runeSlot);
				gameEventService.FillRuneSlot(unitType.data.id, runeSlot);
				userProgression.questProgression.OnUnitUpgraded();
				userProgressionData.Save();
				GlobalEvents.RequestRedDotUpdate();
				return true;
			}

			return false;
		}

		/// <summary>
		/// Null progress means the unit is not unlocked, so the unit type's configured start rank
		/// is reported instead.
		/// </summary>
		public static int GetUnitRank(UnitType unitType, UserProgressionData.UnitProgress unitProgress)
		{
			return unitProgress == null ? unitType.startRank : unitProgress.rank;
		}

		/// <summary>
		/// Remove returns true only for a slot that was filled, so the refund happens only then.
		/// The refund uses the costs of the current rank, which can differ from what was paid if
		/// the rank changed since. Red dots are refreshed even when nothing was removed.
		/// </summary>
		public void Cheat_ClearRuneSlotOnUnit(UnitType unitType, int runeSlot)
		{
			var unitProgress = GetUnitProgress(unitType.data.id);
			if (unitProgress != null && unitProgress.filledRuneSlots.Remove(runeSlot))
			{
				gameEventService.Cheat_ClearRuneSlot(unitType.data.id, runeSlot);
				// refund the shards and gold cost of the slot
				var numShardsToRefund = GetShardsNeededAtRank(unitType, unitProgress.rank);
				var goldToRefund      = GetSlotInGoldCostAtRank(unitType, unitProgress.rank);

				var summoningStone = itemDatabase.GetSummoningStone(unitType);
				userProgression.itemProgression.Cheat_AddItem(summoningStone.id, numShardsToRefund);
				userProgression.itemProgression.Cheat_AddItem(standardItems.goldItem.id, goldToRefund);

				userProgressionData.Save();
			}
			GlobalEvents.RequestRedDotUpdate();
		}

		/// <summary>
		/// Linear scan over creature stones. Returns the first stone whose summoning data unlocks a
		/// unit with this id, or null.
		/// </summary>
		public Item GetItemToUnlockUnit(string unitId)
		{
			var items = itemDatabase.GetItemsOfType(ItemCategory.CreatureStone);
			foreach (var item in items)
			{
				if (item.GetSummoningStoneData().unlocks.data.id == unitId)
				{
					return item;
				}
			}
			return null;
		}

		/// <summary>
		/// Does nothing unless the stone exists and numNeeded of it can be consumed. The unit then
		/// starts at the start rank of the stone's unlocked unit type.
		/// </summary>
		public void SummonUnit(string unitId)
		{
			var item = GetItemToUnlockUnit(unitId);
			if (item == null || item.category != ItemCategory.CreatureStone)
			{
				return;	//sanity check
			}

			var hasEnough = userProgressionData.TryConsumeItem(item.id, item.GetSummoningStoneData().numNeeded, true);
			if (hasEnough)
			{
				ftueTrackingService.TrackUnitSummoned(unitId);
				AddUnit(unitId, item.id, item.GetSummoningStoneData().unlocks.startRank);
				GlobalEvents.RequestRedDotUpdate();
			}
		}

		/// <summary>
		/// Tops the stone count up to exactly numNeeded before summoning normally. Example:
		/// numNeeded 10 with 4 held adds 6.
		/// </summary>
		public void Cheat_SummonUnit(string unitId)
		{
			var item = GetItemToUnlockUnit(unitId);
			if (item)
			{
				var numNeeded = item.GetSummoningStoneData().numNeeded - userProgressionData.GetAmountOf(item.id);
				userProgression.itemProgression.Cheat_AddItem(item.id, numNeeded);
				SummonUnit(unitId);
			}
		}

		/// <summary>
		/// Saves once, at the end. SetUnitRankLocally neither saves nor sends an event, so it
		/// relies on this save, and stamina is set from the freshly created record.
		/// </summary>
		private void AddUnit(string unitId, string itemId, int rank)
		{
			var unitProgress = userProgressionData.AddUnit(unitId, false);
			gameEventService.UnlockUnit(unitId, itemId);
			SetUnitRankLocally(unitId, rank);
			userProgression.locationProgression.SetCrusadeStamina(unitProgress);

			userProgressionData.Save();
		}

		public void Cheat_RemoveUnit(UnitType unit)
		{
			userProgressionData.RemoveUnit(unit);
			gameEventService.Cheat_RemoveUnit(unit.data.id);
		}

		/// <summary>
		/// Saves before sending the event, which is the reverse of the order in FillRuneSlotOnUnit.
		/// </summary>
		public void Cheat_SetUnitRank(string unitId, int rank)
		{
			var unit = GetUnitProgress(unitId);
			unit.ChangeRank(rank);
			userProgressionData.Save();
			gameEventService.Cheat_SetUnitRank(unitId, rank);
		}

		/// <summary>
		/// Changes only the in-memory record, with no save and no event; the caller must save.
		/// </summary>
		private void SetUnitRankLocally(string unitId, int rank)
		{
			var unit = GetUnitProgress(unitId);
			unit.ChangeRank(rank);
		}


		/// <summary>
		/// The fixed list wins by a linear id match. The saved data is used only when the list is
		/// null or has no entry for the id. Methods below that read userProgressionData.units
		/// directly bypass the fixed list.
		/// </summary>
		public UserProgressionData.UnitProgress GetUnitProgress(string unitId)
		{
			if (ApplicationModel.playerUnitsFixedProgress != null)
			{
				for (int i = 0, max = ApplicationModel.playerUnitsFixedProgress.Count; i < max; i++)
				{
					var unit = ApplicationModel.playerUnitsFixedProgress[i];
					if (unit.unitId == unitId)
					{
						return unit;
					}
				}
			}
			return userProgressionData.GetUnitProgress(unitId);
		}

		/// <summary>
		/// True only for an unlocked unit with a positive shard requirement and at least that many
		/// stones held, as counted by itemProgression. Gold is not checked here.
		/// </summary>
		public bool CanUpgradeUnit(UnitType unitType)
		{
			//not unlocked
			if (!HasUnlockedUnit(unitType))
			{
				return false;
			}
			var nextShards = GetShardsNeededForUpgrade(unitType);
			if (nextShards <= 0)
			{
				return false;
			}

			var item    = itemDatabase.GetSummoningStone(unitType);
			var numHas = userProgression.itemProgression.GetAmountOf(item.id);
			return numHas >= nextShards;
		}

		/// <summary>
		/// Hands back the saved dictionary itself, so a caller that changes it changes saved data;
		/// fixed-list units are not included.
		/// </summary>
		public Dictionary<string, UserProgressionData.UnitProgress> GetAllUnlockedUnits()
		{
			return userProgressionData.units;
		}

		/// <summary>
		/// Only unlocked units are accepted. The element's ToString is the key sent with the event.
		/// </summary>
		public bool UpdateLineup(UnitElement unitElement, string newUnitId)
		{
			if (HasUnlockedUnit(newUnitId))
			{
				userProgressionData.UpdateLineup(unitElement, newUnitId);
				gameEventService.UpdateLineup(unitElement.ToString(), newUnitId);
				return true;
			}
			return false;
		}

		public void Cheat_RemoveUnitFromLineup(UnitElement unitElement)
		{
			userProgressionData.Cheat_RemoveUnitFromLineup(unitElement);
			gameEventService.Cheat_RemoveUnitFromLineup(unitElement.ToString());
		}

		/// <summary>
		/// A cost of zero or less skips consumption, and the || short-circuit means no gold is
		/// taken then. When the unit has no progress nothing happens, and the result is still true.
		/// </summary>
		public bool StartUnitTraining(UnitType unitType)
		{
			var unitProgress = GetUnitProgress(unitType.data.id);
			if (unitProgress != null)
			{
				var goldNeeded = unitType.gemTable.GetStartTrainingGoldCost(unitProgress.rank);
				if (goldNeeded <= 0 || userProgressionData.TryConsumeItem(standardItems.goldItem.id, goldNeeded, true))
				{
					gameEventService.StartTrainUnit(unitType.data.id);
					unitProgress.StartTraining();
					userProgressionData.Save();
					GlobalEvents.RequestRedDotUpdate();
					return true;
				}
				return false;
			}
			return true;
		}

		/// <summary>
		/// Charges the rank-up gold cost of the current rank, then sends the event and counts a
		/// quest upgrade before CompleteTraining changes the record. The result is true with no
		/// effect when the unit has no progress.
		/// </summary>
		public bool CompleteUnitTraining(UnitType unitType)
		{
			var unitProgress = GetUnitProgress(unitType.data.id);
			if (unitProgress != null)
			{
				var rankupCost = unitType.gemTable.GetRankUpCost(unitProgress.rank);
				if (rankupCost <= 0 || userProgressionData.TryConsumeItem(standardItems.goldItem.id, rankupCost, false))
				{
					gameEventService.CompleteTrainUnit(unitType.data.id);
					userProgression.questProgression.OnUnitUpgraded();
					unitProgress.CompleteTraining();
					userProgressionData.Save();
					GlobalEvents.RequestRedDotUpdate();
					return true;
				}
				return false;
			}
			return true;
		}

		/// <summary>
		/// Only saves; it sends no game event and requests no red-dot update.
		/// </summary>
		public void SkipUnitTraining(string unitId)
		{
			var unitProgress = GetUnitProgress(unitId);
			if (unitProgress != null)
			{
				unitProgress.SkipTrainingTime();
				userProgressionData.Save();
			}
		}

		/// <summary>
		/// The &amp;&amp; chain stops before TryConsumeItem, so no statue item is spent when the
		/// unit is missing or the slot is invalid.
		/// </summary>
		public bool ApplyStatue(string unitId, StatueSlot statueSlot, string itemId)
		{
			var unitProgress = GetUnitProgress(unitId);
			if (unitProgress != null && unitProgress.IsValidStatueSlot(statueSlot)
			                         && userProgressionData.TryConsumeItem(itemId, 1, true))
			{
				unitProgress.SetStatue(statueSlot, itemId);
				userProgressionData.Save();
				gameEventService.SetStatue(unitId, statueSlot, itemId);
				return true;
			}
			return false;
		}

		/// <summary>
		/// Refunds the itemId passed in, not whatever statue the slot held.
		/// </summary>
		public void Cheat_RemoveStatue(string unitId, StatueSlot statueSlot, string itemId)
		{
			var unitProgress = GetUnitProgress(unitId);
			if (unitProgress != null && unitProgress.IsValidStatueSlot(statueSlot))
			{
				unitProgress.RemoveStatue(statueSlot);
				userProgression.itemProgression.Cheat_AddItem(itemId, 1);
				userProgressionData.Save();
			}
		}

		/// <summary>
		/// True once saved data holds three or more units.
		/// </summary>
		public bool HasSummonedUnitEver()
		{
			return GetAllUnlockedUnits().Count > 2;
		}

		/// <summary>
		/// Counts a rank above the start rank as well as any filled slot. Units whose type the
		/// universe does not know are compared against start rank 0.
		/// </summary>
		public bool HasEquippedAnyRune()
		{
			foreach (var units in GetAllUnlockedUnits())
			{
				var unitType = universe.GetUnit(units.Key);
				var unit = units.Value;

				var startingRank = unitType != null ? unitType.startRank : 0;
				if (unit.rank > startingRank || unit.filledRuneSlots.Count > 0)
				{
					return true;
				}
			}
			return false;
		}

		public bool HasEquippedAnyStatue()
		{
			foreach (var unit in GetAllUnlockedUnits().Values)
			{
				if (unit.statues.Count > 0)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// TryGetValue leaves unitId null when the element has no entry, so a missing entry or an
		/// unknown id both give null.
		/// </summary>
		public UnitType GetUnitInLineup(UnitElement unitElement)
		{
			string unitId;
			userProgressionData.lineup.TryGetValue(unitElement, out unitId);

			return unitId != null ? unitDatabase.GetUnitType(unitId) : null;
		}

		/// <summary>
		/// Builds one entry per requested element, in request order. Each entry tries the saved
		/// lineup choice, then the first unlocked unit of that element, then any player unit of
		/// that element in the universe, even one not unlocked. A null can still be added when none
		/// exists.
		/// </summary>
		public List<UnitType> GetUnitLineup(List<UnitElement> requiredColors)
		{
			var orderedLineup = new List<UnitType>();
			foreach (var color in requiredColors)
			{
				UnitType unit = null;
				string unitId;
				userProgressionData.lineup.TryGetValue(color, out unitId);
				if (unitId == null)
				{
					//get first unit of color
					unit = GetFirstUnlockedUnitOfColor(color);
				}
				else
				{
					unit = unitDatabase.GetUnitType(unitId);
					if (unit == null)
					{
						//saved unit not exist locally, get first unit of color
						unit = GetFirstUnlockedUnitOfColor(color);
					}
				}

				if (unit == null)
				{
					//get first unit of color in case user has no units of this color
					unit = universe.units.Find(x => x.data.element == color && x.player);
				}
				orderedLineup.Add(unit);
			}
			return orderedLineup;
		}

		/// <summary>
		/// Each override replaces the first lineup entry with the same element and leaves the rest
		/// alone. Overrides with no matching element are dropped. Example: [fireA, waterB] with
		/// [waterC] becomes [fireA, waterC]; a second water override would then replace waterC.
		/// </summary>
		public static void MergeLineups(List<UnitType> lineup, List<UnitType> unitOverrides)
		{
			for (var i = 0; i < unitOverrides.Count; ++i)
			{
				var unit = unitOverrides[i];
				for (var j = 0; j < lineup.Count; ++j)
				{
					if (lineup[j].data.element == unit.data.element)
					{
						lineup[j] = unit;
						break;
					}
				}
			}
		}

		/// <summary>
		/// Order follows the enumeration of GetAllPlayerUnits. Unlock is checked against saved data
		/// only.
		/// </summary>
		private UnitType GetFirstUnlockedUnitOfColor(UnitElement color)
		{
			var units = unitDatabase.GetAllPlayerUnits();
			foreach (var u in units.Values)
			{
				if (u.data.element == color && userProgressionData.GetUnitProgress(u.data.id) != null)
				{
					return u;
				}
			}
			return null;
		}

		/// <summary>
		/// False for a null type, a unit with no stone, or a unit already unlocked; otherwise it
		/// compares the stone count with numNeeded.
		/// </summary>
		public bool CanSummonUnit(UnitType unitType)
		{
			if (unitType == null)
			{
				return false;
			}

			var item = itemDatabase.GetSummoningStone(unitType);
			if (!item || HasUnlockedUnit(unitType))
			{
				return false;
			}
			var numHas = userProgression.itemProgression.GetAmountOf(item.id);
			return numHas >= item.GetSummoningStoneData().numNeeded;
		}

		/// <summary>
		/// Unlocked means a progress record exists, either in the fixed list or in saved data.
		/// </summary>
		private bool HasUnlockedUnit(string unitTypeId)
		{
			return GetUnitProgress(unitTypeId) != null;
		}

		public bool HasUnlockedUnit(UnitType unitType)
		{
			return unitType != null && HasUnlockedUnit(unitType.data.id);
		}

		/// <summary>
		/// Reads saved units only. A type that is not found counts as start rank 0.
		/// </summary>
		public bool HasRankedUpAnyUnit()
		{
			foreach (var unit in userProgressionData.units)
			{
				var unitType = unitDatabase.GetUnitType(unit.Key);
				var startingRank = unitType != null ? unitType.startRank : 0;
				if (unit.Value.rank > startingRank)
				{
					return true;
				}
			}
			return false;
		}

		public bool HasRankedUpUnit(UnitType unitType)
		{
			if (userProgressionData.units.ContainsKey(unitType.data.id))
			{
				return userProgressionData.units[unitType.data.id].rank > unitDatabase.GetUnitType(unitType.data.id).startRank;
			}
			return false;
		}

		/// <summary>
		/// Rank-ups are checked first; failing those, any filled rune slot on a saved unit counts.
		/// </summary>
		public bool HasUpgradedAnyUnit()
		{
			if (HasRankedUpAnyUnit())
			{
				return true;
			}
			foreach (var u in userProgressionData.units)
			{
				var unitProgress = u.Value;
				if (unitProgress.IsAnyRuneSlotFilled())
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Uses the unit's own table when present, else the universe default. Ranks past the end
		/// reuse the last entry: with 5 entries, rank 7 reads index 4.
		/// </summary>
		private int GetShardsNeededAtRank(UnitType unit, int rank)
		{
			var unitRankCost = unit.unitRankCost != null ? unit.unitRankCost : universe.unitRankCost;
			return unitRankCost.shardsAtRank[Math.Min(unitRankCost.shardsAtRank.Count - 1, rank)];
		}

		public int GetSlotInGoldCostAtRank(UnitType unit, int rank)
		{
			var unitRankCost = unit.unitRankCost != null ? unit.unitRankCost : universe.unitRankCost;
			return unitRankCost.goldCostToSlotInAtRank[Math.Min(unitRankCost.goldCostToSlotInAtRank.Count - 1, rank)];
		}

		/// <summary>
		/// For an unlocked unit whose current rank has every rune slot filled, the next rank's
		/// shard cost is returned, since the next step is training. Otherwise the current rank's
		/// cost is returned. For a locked unit it returns the stone's numNeeded, or 0 with no
		/// stone.
		/// </summary>
		public int GetShardsNeededForUpgrade(UnitType unitType, Item summoningStone = null)
		{
			var unitProgress = GetUnitProgress(unitType.data.id);
			if (unitProgress != null)
			{
				var rank = unitProgress.rank;
				//first rank up
				if (CanTrainUnit(unitType))
				{
					rank++;
				}
				return GetShardsNeededAtRank(unitType, rank);
			}
			return summoningStone != null ? summoningStone.GetSummoningStoneData().numNeeded : 0;
		}

		/// <summary>
		/// Ready to train when the filled slot count equals the gem count of the current rank in
		/// the unit's gem table.
		/// </summary>
		private bool CanTrainUnit(UnitType unitType)
		{
			var unitProgress = GetUnitProgress(unitType.data.id);
			if (unitProgress == null)
			{
				return false;
			}
			var numRunesNeeded = unitType.gemTable.ranks[unitProgress.rank].gems.Count;
			return unitProgress.filledRuneSlots.Count == numRunesNeeded;
		}

		/// <summary>
		/// Lowest slot index below numRuneSlots that is not filled, or -1 when all are filled.
		/// Example: filled {0, 2} with 3 slots gives 1.
		/// </summary>
		private int GetFreeRuneSlot(List<int> filledRuneSlots, int numRuneSlots)
		{
			for (var j = 0; j < numRuneSlots; j++)
			{
				if (!filledRuneSlots.Contains(j))
				{
					return j;
				}
			}
			return -1;
		}

		/// <summary>
		/// Acts only when the auto-upgrade setting is on, and only for creature stones, on the unit
		/// type the stone unlocks.
		/// </summary>
		public void OnAddItem(string itemId)
		{
			if (!settings.IsAutoUpgradeUnits())
			{
				return;
			}

			var item = itemDatabase.GetItem(itemId);
			if (item.category == ItemCategory.CreatureStone)
			{
				var data = item.GetSummoningStoneData();
				var unitType = data.unlocks;
				AutoUpgradeUnit(unitType);
			}
		}

		/// <summary>
		/// Recursive: completes training when the unit is ready, otherwise fills the lowest free
		/// slot. It repeats after each success, so one item grant can chain several slot fills and
		/// rank-ups. It stops when neither step succeeds, for example when FillRuneSlotOnUnit finds
		/// too little gold.
		/// </summary>
		private void AutoUpgradeUnit(UnitType unitType)
		{
			if (CanTrainUnit(unitType) && CompleteUnitTraining(unitType))
			{
				AutoUpgradeUnit(unitType);
				return;
			}
			if (CanUpgradeUnit(unitType)) // can spare shard to put in slot
			{
				var unit          = GetUnitProgress(unitType.data.id);
				var numRuneSlots  = unitType.gemTable.ranks[unit.rank].gems.Count;
				var freeRuneSlot = GetFreeRuneSlot(unit.filledRuneSlots, numRuneSlots);
				if (freeRuneSlot >= 0 && FillRuneSlotOnUnit(unitType, freeRuneSlot))
				{
					AutoUpgradeUnit(unitType);
					return;
				}
			}
		}
	}
}
