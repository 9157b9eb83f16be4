/*
 * Manages the item inventory held in the user progression data: adding and consuming items,
 * rolling seeded loot, and crafting recipes from component items. Local methods change the data
 * and optionally save it; Cheat methods do the same and also report each change to the game event
 * service. Each item added through AddItemLocally is also passed to unit progression's OnAddItem,
 * so loot and crafting results reach it too. Saving can be deferred with save=false so a batch of
 * additions ends in one save.
 */
using System.Collections.Generic;
using UnityEngine;
using TeltaRex.Core.Logging;
using landetor.Client.Services;
using landetor.UserProgress.Data;
using landetor.Game.Loot;
using landetor.Game.Events;
using landetor.Content;

namespace landetor.UserProgress
{
	public class ItemProgression
	{
		readonly global::landetor.UserProgress.Data.UserProgressionData userProgressionData;
		readonly GameEventService gameEventService;
		readonly UserProgression userProgression;
		readonly RecipeDatabase recipeDatabase;



		public ItemProgression(UserProgression userProgression, global::landetor.UserProgress.Data.UserProgressionData userProgressionData, GameEventService gameEventService, RecipeDatabase recipeDatabase)
		{
			this.recipeDatabase = recipeDatabase;
			this.userProgression = userProgression;
			this.gameEventService = gameEventService;
			this.userProgressionData = userProgressionData;
		}



		private void Cheat_AddLoot(LootResult loot)
		{
			SPLogger.LogDebug("Cheat_AddLoot: " + loot);

			// Null loot is ignored without logging an error.
			if (loot != null)
			{
				for (int i = 0; i < loot.items.Count; i++)
				{
					Cheat_AddItem(loot.items[i].item.id, loot.items[i].amount);
				}
			}
		}

		public void AddLootLocally(LootResult loot, string source, bool save=true)
		{
			SPLogger.LogDebug("AddLootLocally: " + loot + " source = " + source);

			if (loot != null)
			{
				// addedLoot stays false for an empty item list, so empty loot never triggers a
				// save.
				bool addedLoot = false;
				for (int i = 0; i < loot.items.Count; i++)
				{
					addedLoot = true;
					// Each item is added unsaved, leaving a single save after the loop.
					AddLootLocally(loot.items[i], false);
				}
				if (save && addedLoot)
				{
					userProgressionData.Save();
				}
			}
		}

		private void AddLootLocally(ItemAmount lootItem, bool save = true)
		{
			AddItemLocally(lootItem.item.id, lootItem.amount, save);
		}


		//ITEMS

		public void Cheat_AddItem(Item item, int amount = 1)
		{
			Cheat_AddItem(item.id, amount);
		}

		public void Cheat_AddItem(string itemId, int amount = 1)
		{
			AddItemLocally(itemId, amount, true);
			gameEventService.Cheat_AddItem(itemId, amount);
		}

        public void AddItemLocally(string itemId, int amount = 1, bool save = true)
		{
			userProgressionData.AddItem(itemId, amount, save);
			userProgression.unitProgression.OnAddItem(itemId);

		}

		public bool TryConsumeItemLocally(string itemId, int amount = 1, bool save = true)
		{
			return userProgressionData.TryConsumeItem(itemId, amount, save);
		}


		public bool Cheat_TryDiscardItem(Item item, int amount = 1)
		{
			return Cheat_TryDiscardItem(item.id, amount);
		}

		public bool Cheat_TryDiscardItem(string itemId, int amount = 1)
		{
			// The discard event is sent only when the local consume succeeded; a failed consume
			// returns false with no event.
			if (TryConsumeItemLocally(itemId, amount))
			{
				gameEventService.Cheat_DiscardItem(itemId, amount);
			} else {
				return false;
			}
			return true;
		}

		//CRAFTING

		public bool Craft(string recipeId, bool cheat)
		{
			Recipe recipe = recipeDatabase.GetRecipe(recipeId);

			// A normal craft checks CanCraft first, adds the result, then consumes each component;
			// the consume results aren't checked because CanCraft already confirmed every amount.
			if (!cheat)
			{
				bool success = recipe && userProgression.itemProgression.CanCraft(recipe);

				if (!success) return false;

				AddItemLocally(recipe.result.item.id, recipe.result.itemAmount);
				for (int i = 0; i < recipe.components.Count; i++)
				{
					TryConsumeItemLocally(recipe.components[i].item.id, recipe.components[i].itemAmount);
				}

				gameEventService.Craft(recipeId);
			}
			else
			{
				// The cheat path skips CanCraft and reports the result and each component discard
				// as separate cheat events instead of one craft event.
				AddItemLocally(recipe.result.item.id, recipe.result.itemAmount);
				gameEventService.Cheat_AddItem(recipe.result.item.id, recipe.result.itemAmount);
				for (int i = 0; i < recipe.components.Count; i++)
				{
					Cheat_TryDiscardItem(recipe.components[i].item.id, recipe.components[i].itemAmount);
				}
			}

			userProgressionData.Save();
			GlobalEvents.RequestRedDotUpdate();
			return true;
		}
        public bool CanCraft(Recipe recipe)
        {
			for (int i = 0; i < recipe.components.Count; i++)
			{
				// Any component held below its required amount fails; a recipe with no components
				// can always be crafted.
				if (userProgressionData.GetAmountOf(recipe.components[i].item.id) < recipe.components[i].itemAmount)
				{
					return false;
				}
			}
			return true;
        }

        public bool Unlocked(Recipe recipe)
        {
			for (int i = 0; i < recipe.components.Count; i++)
			{
				// Unlocked means at least one of each component is owned, whatever amount the
				// recipe needs.
				if (userProgressionData.GetAmountOf(recipe.components[i].item.id) == 0)
				{
					return false;
				}
			}
			return true;
        }

		public bool CanCraftIfMissingItems(Recipe recipe, string itemId, int amount)
		{
			for (int i = 0; i < recipe.components.Count; i++)
			{
				int overrideAmount = userProgressionData.GetAmountOf(recipe.components[i].item.id);
				if (recipe.components[i].item.id == itemId)
				{
					// Pretends amount of itemId is gone: owning 5, needing 3 and removing 3 leaves
					// 2, below 3, so the result is false.
					overrideAmount -= amount;
				}
				if (overrideAmount < recipe.components[i].itemAmount)
				{
					return false;
				}
			}
			return true;
		}

		public int GetAmountOf(Item item)
		{
			return userProgressionData.GetAmountOf(item.id);
		}

		public int GetAmountOf(string itemId)
		{
			return userProgressionData.GetAmountOf(itemId);
		}

		public Dictionary<string, int> GetAllItems()
		{
			return userProgressionData.GetAllItems();
		}

		public LootRewardResult Cheat_GenerateAndAddLoot(LootReward lootReward, int lootSeed)
        {
			LootRewardResult loot = GenerateLoot(lootReward, lootSeed);
			// Adds every rolled item through the cheat path, which saves per item, then saves once
			// more.
			Cheat_AddLoot(loot.everything);
			userProgressionData.Save();
			return loot;
        }

		public LootRewardResult GenerateAndAddLootLocally(LootReward lootReward, int lootSeed, string logHint, bool save=true)
		{
			LootRewardResult loot = GenerateLoot(lootReward, lootSeed);
			// The log hint is wrapped into the source text; the items are added unsaved and the
			// save flag controls one save at the end.
			AddLootLocally(loot.everything, "GenerateAndAddLootLocally ("+logHint+")", false);
			if (save)
			{
				userProgressionData.Save();
			}
			return loot;
		}


		private LootRewardResult GenerateLoot(LootReward lootReward, int lootSeed)
		{
			// A fresh calculator is built on each call from the given seed.
			landetor.Game.Loot.LootCalculator calculator = new landetor.Game.Loot.LootCalculator(lootSeed);
			return calculator.GenerateLoot(lootReward);
		}
	}
}
