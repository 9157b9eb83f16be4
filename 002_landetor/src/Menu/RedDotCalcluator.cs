using System.Collections.Generic;
using landetor.Content;
using landetor.Game;
using landetor.UserProgress;

namespace landetor.Menu
{
	/// <summary>
	/// Counts, from the player's progression, the things waiting to be done that a red dot marks:
	/// units to summon or upgrade, recipes to craft and equipment to put on the hero.
	/// </summary>
	public class RedDotCalcluator
	{
		private readonly UserProgression userProgression;
		private readonly UnitDatabase unitDatabase;
		private readonly RecipeDatabase recipeDatabase;
		private readonly ItemDatabase itemDatabase;

		public RedDotCalcluator(UserProgression userProgression, UnitDatabase unitDatabase, RecipeDatabase recipeDatabase, ItemDatabase itemDatabase)
		{
			this.userProgression = userProgression;
			this.unitDatabase = unitDatabase;
			this.recipeDatabase = recipeDatabase;
			this.itemDatabase = itemDatabase;
		}

		/// <summary>
		/// One when the unit can be summoned or upgraded with the shards owned.
		/// </summary>
		public int GetUnitAmount(string unitId)
		{
			UnitType unitType = unitDatabase.GetUnitType(unitId);
			if (unitType == null)
			{
				return 0;
			}
			return userProgression.unitProgression.CanSummonUnit(unitType) || userProgression.unitProgression.CanUpgradeUnit(unitType) ? 1 : 0;
		}

		/// <summary>
		/// A summoning stone counts as the unit it unlocks.
		/// </summary>
		public int GetShardAmount(string itemId)
		{
			Item item = itemDatabase.GetItem(itemId);
			if (item == null || item.GetSummoningStoneData() == null || item.GetSummoningStoneData().unlocks == null)
			{
				return 0;
			}
			return GetUnitAmount(item.GetSummoningStoneData().unlocks.data.id);
		}

		/// <summary>
		/// Runes and materials: the recipes using the item that can be crafted now.
		/// </summary>
		public int GetRuneAmount(string itemId)
		{
			int amount = 0;
			foreach (Recipe recipe in recipeDatabase.GetAllRecipes().Values)
			{
				if (recipe.components.Exists(c => c.item != null && c.item.id == itemId) && userProgression.itemProgression.CanCraft(recipe))
				{
					amount++;
				}
			}
			return amount;
		}

		/// <summary>
		/// Equipment the hero can wear in a slot that is still empty.
		/// </summary>
		public int GetItemAmount(string itemId)
		{
			Item item = itemDatabase.GetItem(itemId);
			if (item == null || item.category != ItemCategory.Equipment || item.GetEquipmentData() == null)
			{
				return 0;
			}
			return CanEquipInEmptySlot(item, item.GetEquipmentData().slot) ? 1 : 0;
		}

		public int GetRecipeAmount(Recipe recipe)
		{
			return userProgression.itemProgression.CanCraft(recipe) ? 1 : 0;
		}

		/// <summary>
		/// For an empty hero slot: the owned items that could be equipped there.
		/// </summary>
		public int GetHeroItemAmount(EquipmentSlot slot)
		{
			int amount = 0;
			foreach (KeyValuePair<string, int> itemCount in userProgression.itemProgression.GetAllItems())
			{
				if (itemCount.Value > 0 && CanEquipInEmptySlot(itemDatabase.GetItem(itemCount.Key), slot))
				{
					amount++;
				}
			}
			return amount;
		}

		private bool CanEquipInEmptySlot(Item item, EquipmentSlot slot)
		{
			return userProgression.heroProgression.GetEquipmentForSlot(slot) == null && userProgression.heroProgression.CanEquip(item, slot);
		}
	}
}
