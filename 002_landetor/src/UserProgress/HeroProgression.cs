/*
 * Keeps the hero's experience, level-derived values and equipped items in the user progression
 * data, and reports changes to the game event service. Experience changes go through
 * ChangeExperienceLocally, which turns experience into levels with the universe's level table and
 * grants energy for each level crossed; the Cheat methods compute a delta and also send it as an
 * event. Equipment moves single items between inventory counts and a slot-to-item-id map, saving
 * after each change. Reads of hero progress prefer a fixed progress set on ApplicationModel when
 * one exists.
 */
using landetor.Client;
using landetor.Client.Services;
using landetor.Content;
using landetor.Game;
using landetor.Menu;

namespace landetor.UserProgress
{
	public class HeroProgression
	{
		private readonly Universe universe;
		private readonly Data.UserProgressionData userProgressionData;
		private readonly ItemDatabase itemDatabase;
		readonly UserProgression userProgression;
		readonly GameEventService gameEventService;



		public HeroProgression(UserProgression userProgression, Data.UserProgressionData userProgressionData, Universe universe, GameEventService gameEventService, ItemDatabase itemDatabase)
		{
			this.userProgression = userProgression;
			this.itemDatabase = itemDatabase;
			this.userProgressionData = userProgressionData;
			this.universe = universe;
			this.gameEventService = gameEventService;
		}

		public void Cheat_LevelUp()
		{
			LevelXpTable levelXpTable = universe.playerLevelXpTable;
			int currentXp = GetHeroProgress().xp;

			int currentLevel = levelXpTable.data.GetLevel(currentXp);
			int xpForNextLevel = levelXpTable.data.GetXp(currentLevel + 1);

			// Aims 20 xp short of the next level when the gap is larger than 20, otherwise exactly
			// at it; e.g. xp 950 with the next level at 1000 gives a gap of 50, a target of 980
			// and a delta of 30.
			if (xpForNextLevel - currentXp > 20)
				xpForNextLevel -= 20;

			Cheat_ChangeExperience(xpForNextLevel - currentXp);
		}

		public void Cheat_LevelUpNextWin()
		{
			LevelXpTable levelXpTable = universe.playerLevelXpTable;
			int currentXp = GetHeroProgress().xp;

			int currentLevel = levelXpTable.data.GetLevel(currentXp);
			// Always aims 20 short of the next threshold, so from xp 990 with the threshold at
			// 1000 the target is 980 and the delta is -10.
			int xpForNextLevel = levelXpTable.data.GetXp(currentLevel + 1) - 20;

			Cheat_ChangeExperience(xpForNextLevel - currentXp);
		}

		public void Cheat_LevelDown()
		{
			LevelXpTable levelXpTable = universe.playerLevelXpTable;
			int currentXp = GetHeroProgress().xp;

			int currentLevel = levelXpTable.data.GetLevel(currentXp);
			// Moves xp to the threshold of the level below; at level 0 xp drops to 0.
			int xpForPreviousLevel = (currentLevel > 0) ? levelXpTable.data.GetXp(currentLevel - 1) : 0;

			Cheat_ChangeExperience(xpForPreviousLevel - currentXp);
		}


		public void Cheat_ChangeExperience(int experienceDelta)
		{
			// Applies and saves locally, then reports the same delta as a cheat event.
			ChangeExperienceLocally(experienceDelta, true);
			gameEventService.Cheat_GainExperience(experienceDelta);
		}

		public void ChangeExperienceLocally(int experienceDelta, bool save = true)
		{
			// Level is read before and after the xp change so that energy is granted once per
			// level crossed.
			int currentLevel = GetPlayerLevel();
			GetHeroProgress().xp += experienceDelta;
			int nextLevel = GetPlayerLevel();

			if (nextLevel > currentLevel)
			{
				// E.g. going from level 3 to 5 loops i = 3 and 4, adding the energy bumps for
				// levels 4 and 5, each plus one, and raising max energy by the matching bumps; a
				// negative delta that lowers the level changes no energy.
				for (int i = currentLevel; i < nextLevel; i++)
				{
					userProgression.energyProgression.AddEnergy(universe.energySettings.bonusEnergyPerLevel.GetEnergyBump(i + 1)+1, TeltaRex.Core.TimeManager.CurrentClientTimeUtc());
					userProgression.energyProgression.AddMaxEnergy(universe.energySettings.extraMaxEnergyPerLevel.GetEnergyBump(i + 1));
				}
			}

			// Passing save=false lets a caller batch several changes and save once.
			if (save)
			{
				userProgressionData.Save();
			}
		}

		public int GetPlayerLevel()
		{
			return universe.playerLevelXpTable.data.GetLevel(GetHeroProgress().xp);
		}

		public int GetPlayerXp()
		{
			return GetHeroProgress().xp;
		}
        public int GetPlayerMaxXp()
        {
			// This is the xp threshold of the next level, not the xp still needed to reach it.
			return universe.playerLevelXpTable.data.GetXp(GetPlayerLevel() + 1);
        }

		public bool IsHeroicUnlockedAtCurrentLevel()
		{
			return userProgression.heroProgression.GetPlayerLevel() >= universe.unlocks.heroicUnlockLevel;
		}

		public bool IsHeroicUnlockedAtLevel(int level)
		{
			return level >= universe.unlocks.heroicUnlockLevel;
		}

        public HeroStats GetHeroStats()
		{
			int level = GetPlayerLevel();
			return new HeroStats(level, universe.playerLevelStatsTable.GetStats(level));
		}

		public bool ApplyEquipment(Item item)
		{
			// The implicit bool test on item makes a null item return false.
			if (item)
			{
				EquipmentData equipmentData = item.GetEquipmentData();
				if (equipmentData != null)
				{
					// Make sure the user has the item first
					if(userProgression.itemProgression.GetAmountOf(item.id) > 0)
					{
						// An occupied slot first returns its old item id to the inventory, then
						// takes the new id; the new item's count then drops by one, so
						// re-equipping the item already in the slot leaves counts unchanged.
						if (userProgressionData.heroProgress.equipment.ContainsKey(equipmentData.slot))
						{
							// Replace the equipment in an already equipped slot
							userProgressionData.AddItem(userProgressionData.heroProgress.equipment[equipmentData.slot], 1, true); // Return the old piece of equipment to the inventory
							userProgressionData.heroProgress.equipment[equipmentData.slot] = item.id; // Remember the new piece of equipment for the slot
						}
						else
						{
							// Equip a piece of equipment in a previously unequipped slot
							userProgressionData.heroProgress.equipment.Add(equipmentData.slot, item.id); // Remember the new piece of equipment for the empty slot
						}

						userProgressionData.TryConsumeItem(item.id, 1); // Remove that piece of equipment from the inventory
						userProgressionData.Save(); // Save everything to disk

						// The event reports the slot by its enum name.
						gameEventService.ApplyEquipment(equipmentData.slot.ToString(), item.id);
						return true;
					}
				}
			}

			return false;
		}

		public bool UnequipItem(Item item)
		{
			EquipmentData equipmentData = item.GetEquipmentData();
			if (equipmentData != null)
			{
				// Unequips only when this exact item id occupies the item's slot; otherwise
				// nothing changes and false is returned.
				if (GetHeroProgress().equipment.ContainsKey(equipmentData.slot) && GetHeroProgress().equipment[equipmentData.slot] == item.id)
				{
					userProgressionData.heroProgress.equipment.Remove(equipmentData.slot);// Remove this piece of equipment from the hero
					userProgression.itemProgression.AddItemLocally(item.id, 1, true);   // Put this piece of equipment into the user's inventory

					gameEventService.RemoveEquipment(equipmentData.slot.ToString());

					userProgressionData.Save(); // Save everything to disk
					return true;
				}
			}

			return false;
		}

		public Data.UserProgressionData.HeroProgressionData GetHeroProgress()
		{
			// A fixed progress on ApplicationModel replaces the user's own for every read through
			// this method; ApplyEquipment, GetEquipmentForSlot and HasEquippedItem use
			// userProgressionData.heroProgress directly instead.
			if(ApplicationModel.heroFixedProgress != null)
			{
				// The AI doesn't use the Hero's real equipment progress 
				return ApplicationModel.heroFixedProgress;
			}

			// In all other circumstances the AI just uses the Hero's real progress
			return userProgressionData.heroProgress;
		}



		public bool CanEquip(Item item, EquipmentSlot slot)
		{
			// Needs a non-null item meant for the slot whose level requirement is at or below the
			// player level, so a requirement equal to the level passes.
			return (item && item.IsEquipmentForSlot(slot) && item.GetEquipmentData().levelRequirement <= GetPlayerLevel()) ? true : false;
		}

		public bool CanUnequip(Item item)
		{
			EquipmentData equipmentData = item.GetEquipmentData();
			if ((item.category==ItemCategory.Equipment) 
				&& equipmentData != null
				&& GetHeroProgress().equipment.ContainsKey(equipmentData.slot) && GetHeroProgress().equipment[equipmentData.slot] == item.id)
			{
				return true;
			}
			return false;
		}

		public Item GetEquipmentForSlot(EquipmentSlot slot)
		{
			string itemId;

			// An empty slot yields null.
			if (userProgressionData.heroProgress.equipment.TryGetValue(slot, out itemId))
				return itemDatabase.GetItem(itemId);
			return null;
		}

		public bool HasEquippedItem()
		{
			if (userProgressionData.heroProgress.equipment.Count == 0)
				return false;
			else
				return true;
		}
	}
}
