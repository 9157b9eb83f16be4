using System;
using System.Collections;
using System.Collections.Generic;
using landetor.Common;
using landetor.Content;
using landetor.Game.Loot;
using landetor.Menu;
using landetor.UserProgress;
using UnityEngine;
using UnityEngine.UI;

namespace landetor
{
	/// <summary>
	/// Shared helpers for the menus: modal show/hide transitions, item grids and loot previews,
	/// count-up texts, xp bars, sorting layers and red dots.
	/// </summary>
	public static class UIUtils
	{
		/// <summary>
		/// Side a menu enters from. An animated menu gets the trigger "Show" followed by the
		/// direction, e.g. "ShowUp".
		/// </summary>
		public enum Direction
		{
			Up,
			Down,
			Left,
			Right,
			Middle
		}

		/// <summary>
		/// Up and down win over forward; forward enters from the left, backward from the right.
		/// </summary>
		private static Direction GetDirection(bool forward, bool down, bool up)
		{
			if (up)
				return Direction.Up;
			if (down)
				return Direction.Down;
			return forward ? Direction.Left : Direction.Right;
		}

		public static void Show(IModal modal, bool forward = true, bool down = false, bool up = false)
		{
			Show(modal, GetDirection(forward, down, up));
		}

		public static void Show(IModal modal, Direction direction)
		{
			modal.gameObject.SetActive(true);
			foreach (Animator animator in modal.GetComponents<Animator>())
			{
				animator.SetTrigger("Show" + direction);
			}
		}

		public static void Hide(IModal modal, bool forward = false, bool down = false, bool up = false, bool updateModalQ = false)
		{
			Hide(modal, GetDirection(forward, down, up), updateModalQ);
		}

		/// <summary>
		/// The menu goes at once, whatever the direction, unless it has a SwipeToClose of its own:
		/// then it slides out (it stays active meanwhile, so its coroutines go on) and the swipe
		/// deactivates it when the slide ends. updateModalQ drops the closed modal from the modal
		/// stack at once instead of on the next fixed update.
		/// </summary>
		public static void Hide(IModal modal, Direction direction, bool updateModalQ = false)
		{
			bool slidingOut = false;
			foreach (SwipeToClose swipeToClose in modal.GetComponents<SwipeToClose>())
			{
				if (modal.gameObject.activeInHierarchy && !swipeToClose.IsHiding())
				{
					swipeToClose.Hide();
				}
				slidingOut |= swipeToClose.IsHiding();
			}
			if (!slidingOut)
			{
				modal.gameObject.SetActive(false);
			}

			if (updateModalQ)
			{
				Globals.Get().menuSystems.modalManager.Update();
			}
		}

		/// <summary>
		/// Checks the transform itself first, then each parent up to the root; null if none has T.
		/// </summary>
		public static T FindFirstComponentInParents<T>(Transform transform) where T : Component
		{
			for (Transform t = transform; t != null; t = t.parent)
			{
				T[] components = t.GetComponents<T>();
				if (components.Length > 0)
				{
					return components[0];
				}
			}
			return null;
		}

		/// <summary>
		/// Gives every renderer under the object the sorting layer of the nearest canvas above
		/// it, so 3D models and particles inside a menu draw with that menu.
		/// </summary>
		public static void InheritSortingLayer(GameObject gameObject, bool includeInactive)
		{
			Renderer[] renderers = gameObject.GetComponentsInChildren<Renderer>(includeInactive);
			foreach (Renderer renderer in renderers)
			{
				Canvas canvas = FindFirstComponentInParents<Canvas>(renderer.transform);
				if (canvas)
				{
					renderer.sortingLayerID = canvas.sortingLayerID;
				}
			}
		}

		public static void InheritSortingLayer(Transform transform, bool includeInactive = false)
		{
			InheritSortingLayer(transform.gameObject, includeInactive);
		}

		/// <summary>
		/// Refreshes every red dot below the root, inactive ones included.
		/// </summary>
		public static void UpdateAllRedDots(GameObject root)
		{
			RedDot[] redDots = root.GetComponentsInChildren<RedDot>(true);
			foreach (RedDot redDot in redDots)
			{
				redDot.UpdateAmount();
			}
		}

		/// <summary>
		/// Adds an item icon to the grid; a click opens the item card when one is given.
		/// </summary>
		public static ItemIcon AddItemToGrid(MenuSetup menuSetup, Transform grid, Item item, int amount, ItemCard itemCardPopup, bool useFrame, bool enableRotation)
		{
			ItemIcon itemIcon = RenderUtil.InstantiatePrefab(menuSetup.icon, grid);
			itemIcon.Init(item, menuSetup, useFrame, amount);
			if (itemCardPopup)
			{
				itemIcon.InitItemCard(itemCardPopup);
			}
			if (enableRotation)
			{
				itemIcon.EnableRotation();
			}
			return itemIcon;
		}

		/// <summary>
		/// Refills the grid: first the items of itemReward with their amounts, then the items that
		/// only appear in itemMax, with their maximum amount when showMaxAmount is set.
		/// </summary>
		public static void PopulateLootGrid(MenuSetup menuSetup, GameObject grid, Dictionary<Item, int> itemReward, Dictionary<Item, int> itemMax, bool useFrame, ItemCard itemCardPopup, bool showMaxAmount)
		{
			RenderUtil.DestroyChildren(grid);
			if (itemReward != null)
			{
				foreach (KeyValuePair<Item, int> itemCount in itemReward)
				{
					AddItemToGrid(menuSetup, grid.transform, itemCount.Key, itemCount.Value, itemCardPopup, useFrame, false);
				}
			}
			if (itemMax != null)
			{
				foreach (KeyValuePair<Item, int> itemCount in itemMax)
				{
					if (itemReward == null || !itemReward.ContainsKey(itemCount.Key))
					{
						AddItemToGrid(menuSetup, grid.transform, itemCount.Key, showMaxAmount ? itemCount.Value : 0, itemCardPopup, useFrame, false);
					}
				}
			}
		}

		public static void PopulateLootGrid(GameObject grid, Dictionary<Item, int> itemReward, Dictionary<Item, int> itemMax, bool useFrame, ItemCard itemCardPopup, bool showMaxAmount)
		{
			PopulateLootGrid(Globals.Get().menuSetup, grid, itemReward, itemMax, useFrame, itemCardPopup, showMaxAmount);
		}

		/// <summary>
		/// Preview of an encounter's reward; the first-time reward is included until the
		/// encounter has been completed once, as it is granted on top of the regular one.
		/// </summary>
		public static void GetLootPreview(EncounterReward encounterReward, bool completedOnce, Dictionary<Item, int> itemReward, Dictionary<Item, int> itemMax)
		{
			if (encounterReward == null)
			{
				return;
			}
			if (!completedOnce)
			{
				GetLootPreview(encounterReward.firstTimeLootReward, itemReward, itemMax);
			}
			GetLootPreview(encounterReward.lootReward, itemReward, itemMax);
		}

		/// <summary>
		/// Sure and possible items go into the same map.
		/// </summary>
		public static void GetLootPreview(EncounterReward encounterReward, bool completedOnce, Dictionary<Item, int> items)
		{
			GetLootPreview(encounterReward, completedOnce, items, items);
		}

		/// <summary>
		/// The guaranteed items go into itemReward; every item the chests and the extra loot node
		/// can give goes into itemMax with the most that can drop.
		/// </summary>
		public static void GetLootPreview(LootReward lootReward, Dictionary<Item, int> itemReward, Dictionary<Item, int> itemMax)
		{
			if (lootReward == null)
			{
				return;
			}
			if (lootReward.guaranteed != null)
			{
				foreach (ItemAmount itemAmount in lootReward.guaranteed)
				{
					AddAmount(itemReward, itemAmount.item, itemAmount.amount);
				}
			}
			if (lootReward.chest != null)
			{
				AddLootNodePreview(lootReward.chest.lootNode, lootReward.numChests, itemMax, 0);
			}
			AddLootNodePreview(lootReward.orLoot, 1, itemMax, 0);
		}

		/// <summary>
		/// Sub nodes are followed a few levels deep only, so a node that refers back to itself
		/// cannot loop.
		/// </summary>
		private static void AddLootNodePreview(LootNode lootNode, int times, Dictionary<Item, int> itemMax, int depth)
		{
			if (lootNode == null || lootNode.rolls == null || depth > 4)
			{
				return;
			}
			int numRolls = times * lootNode.numRollsMax;
			foreach (LootRoll roll in lootNode.rolls)
			{
				int draws = numRolls * Math.Max(1, roll.maxRolls);
				if (roll.itemNode != null && roll.itemNode.item != null)
				{
					AddAmount(itemMax, roll.itemNode.item, draws * roll.itemNode.max);
				}
				AddLootNodePreview(roll.lootNode, draws, itemMax, depth + 1);
			}
		}

		private static void AddAmount(Dictionary<Item, int> items, Item item, int amount)
		{
			if (item == null)
			{
				return;
			}
			int current;
			items.TryGetValue(item, out current);
			items[item] = current + amount;
		}

		/// <summary>
		/// Both bars show progress inside the level reached after the game: before is where the xp
		/// stood (empty when a level was gained), after is where it ends.
		/// </summary>
		public static void SetupXpBar(SlicedProgressBar xpBarBefore, SlicedProgressBar xpBarAfter, int xpBefore, int xpGained, LevelXpTable levelXpTable)
		{
			int xpAfter = xpBefore + xpGained;
			int level = levelXpTable.data.GetLevel(xpAfter);
			int levelStartXp = levelXpTable.data.GetXp(level);
			float levelXp = levelXpTable.data.GetXp(level + 1) - levelStartXp;
			float fillBefore = levelXp > 0 ? Mathf.Clamp((xpBefore - levelStartXp) / levelXp, 0f, 1f) : 1f;
			float fillAfter = levelXp > 0 ? Mathf.Clamp((xpAfter - levelStartXp) / levelXp, 0f, 1f) : 1f;
			xpBarBefore.SetFill(fillBefore);
			xpBarAfter.SetFill(fillAfter);
		}

		/// <summary>
		/// Counts from one value to another over duration seconds after delay, calling onValue
		/// every frame with the current value; a fast-forward jumps to the end. Runs on the text's
		/// own behaviour, so it stops if the text is deactivated.
		/// </summary>
		public static void CountUp(Text text, float from, float to, float duration, float delay, VoidFunction onStart, Action<float> onValue, VoidFunction onDone, FastForwardController fastForwardController = null)
		{
			text.StartCoroutine(CountUpSequence(from, to, duration, delay, onStart, onValue, onDone, fastForwardController));
		}

		public static void CountUpText(Text text, int from, int to, float duration)
		{
			CountUp(text, from, to, duration, 0, null, value => text.text = ((int)value).ToString(), null);
		}

		private static IEnumerator CountUpSequence(float from, float to, float duration, float delay, VoidFunction onStart, Action<float> onValue, VoidFunction onDone, FastForwardController fastForwardController)
		{
			if (delay > 0)
			{
				yield return new WaitForSeconds(delay);
			}
			if (onStart != null)
			{
				onStart();
			}
			float time = 0;
			while (time < duration && (fastForwardController == null || !fastForwardController.ShouldFastForward()))
			{
				onValue(Mathf.Lerp(from, to, time / duration));
				yield return null;
				time += Time.deltaTime;
			}
			onValue(to);
			if (onDone != null)
			{
				onDone();
			}
		}
	}
}
