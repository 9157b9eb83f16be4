/*
 * Shows an item's crafting chain as a column of material rows. The chain starts at the root item
 * and follows each recipe's first component downward while the user lacks enough of the current
 * item. Show records the root item, the focused item and the caller's callbacks, and Populate
 * clears the rows and lets AddMaterial rebuild them recursively. Clicking a row refocuses it and
 * rebuilds, so the chain ends one level below the focused row. CanCraftItem and CraftItem walk the
 * same first-component chain, one to test crafting and the other to perform it. Cheat mode skips
 * those checks and shows buy and sell buttons for the root item.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

using landetor;
using landetor.Common;
using landetor.Content;
using landetor.Game;
using landetor.Menu;
using landetor.Scripts;
using landetor.UserProgress;

public class ItemCraftingMenu : landetor.Menu.IModal
{
	public UnityEngine.GameObject itemCraftingMaterialPrefab;
	public UnityEngine.Transform materialContainer;
	public UnityEngine.UI.Button buytItemButton;
	public UnityEngine.UI.Button sellItemButton;
	public UnityEngine.UI.Button unequipButton;

	RecipeDatabase recipeDatabase;
	landetor.UserProgress.UserProgression userProgression;
	ItemDatabase itemDatabase;
	MenuSetup menuSetup;
	landetor.Settings settings;
	MenuSystems menuSystems;
	/// <summary>
	/// The item the menu was opened for: Populate always starts the chain here, and buy and sell
	/// act on it.
	/// </summary>
	string rootItemId;
	/// <summary>
	/// The row the user last clicked or crafted; AddMaterial stops descending one level below it.
	/// </summary>
	string focusedItemId;
	VoidFunction onBack;
	OnFindMethod onFind;
	VoidFunction onApply;
	VoidFunction onUnequip;

	public void Init (RecipeDatabase recipeDatabase, landetor.UserProgress.UserProgression userProgression, ItemDatabase itemDatabase, MenuSetup menuSetup, landetor.Settings settings, MenuSystems menuSystems)
	{
		this.recipeDatabase = recipeDatabase;
		this.userProgression = userProgression;
		this.itemDatabase = itemDatabase;
		this.menuSetup = menuSetup;
		this.settings = settings;
		this.menuSystems = menuSystems;

		gameObject.SetActive (false);
	}

	/// <summary>
	/// needAmount only affects this first build; rebuilds after a click, craft, buy or sell all
	/// pass 1.
	/// </summary>
	public void Show (string itemId, VoidFunction onBack, OnFindMethod onFind, VoidFunction onApply, VoidFunction onUnequip, int needAmount = 1)
	{
		rootItemId = itemId;
		focusedItemId = itemId;
		this.onBack = onBack;
		this.onFind = onFind;
		this.onApply = onApply;
		this.onUnequip = onUnequip;

		Populate (needAmount);

		menuSystems.modalManager.Show (this, 450);
		UpdateSellButton ();

		// The unequip button appears only when a callback is supplied, which matches the null
		// check in OnUnequipItem.
		unequipButton.gameObject.SetActive (onUnequip != null);
	}

	void AddMaterial (Item item, int itemCount, int itemCost, string focusedItemId, bool stop, bool showProgress, bool originalItem)
	{
		bool clickable = true;

		if (focusedItemId == item.id)
			showProgress = true;

		int itemPerUnit = itemCost; // how much of the UI 'X/Y' text is counted per unit
		// Total this row must cover, e.g. a count of 1 at a cost of 5 gives 5.
		int itemAmountNeeded = itemPerUnit * itemCount;
		int itemAmountUserHas = userProgression.itemProgression.GetAmountOf (item.id);

		int itemAmountResultItem = 0;
		Recipe recipe = recipeDatabase.GetRecipeCreatingItem (item.id);
		// The result amount is read only when the recipe has at least one component; otherwise the
		// item counts as not craftable and the chain ends at this row.
		if (recipe != null && recipe.components.Count > 0) {
			itemAmountResultItem = recipe.result.itemAmount; // 1 resutl needs X materials
		}

		ItemCraftingMaterial itemCraftingMaterial = RenderUtil.InstantiatePrefab<ItemCraftingMaterial> (itemCraftingMaterialPrefab, materialContainer);
		ItemCraftingMaterial.OnClickMethod onClickMethod = clickable ? OnMaterialClicked : (ItemCraftingMaterial.OnClickMethod)null;

		bool missingIngredients = itemAmountNeeded > itemAmountUserHas;

		bool canCraft = CanCraftItem (item, 1);
		// True only when the item has a recipe and the user holds less than needed; it sets the
		// row's flag and decides whether a child row follows.
		bool canCraftMore = itemAmountResultItem > 0 && missingIngredients;

		// Once stop is set, or on the focused row, the row shows progress toward a single craft
		// (have/itemCost) rather than the accumulated total. The float division turns an itemCost
		// of zero into infinity or NaN, not an exception. The flag built from originalItem is true
		// only on the root row, and only when the user already holds enough.
		if (stop || focusedItemId == item.id) {
			itemCraftingMaterial.Init (item, menuSetup, focusedItemId == item.id, itemCost,
				itemAmountUserHas, itemCost, canCraftMore, itemAmountUserHas * 1f / itemCost, itemAmountUserHas + "/" + itemCost, userProgression.heroProgression.GetPlayerLevel (), canCraft,
				showProgress && itemAmountNeeded > 1, !missingIngredients && originalItem, onClickMethod, OnCraftClicked, OnFindClicked, OnApply, userProgression);
		} else {
			itemCraftingMaterial.Init (item, menuSetup, focusedItemId == item.id, itemCost,
				itemAmountUserHas, itemAmountNeeded, canCraftMore, itemAmountUserHas * 1f / itemAmountNeeded, itemAmountUserHas + "/" + itemAmountNeeded, userProgression.heroProgression.GetPlayerLevel (), canCraft,
				showProgress && itemAmountNeeded > 1, !missingIngredients && originalItem, onClickMethod, OnCraftClicked, OnFindClicked, OnApply, userProgression);
		}

		// Recursion descends into the first component only and asks for the shortfall. Example:
		// the root needs 1 and the user has 0, and its recipe takes 5 of A, so A's row gets count
		// 1 at cost 5 and shows have/5.
		if (!stop && canCraftMore) {
			if (clickable && focusedItemId == item.id) {
				// Reaching the focused row sets stop, so its child is drawn in single-craft form
				// and the recursion ends there.
				stop = true;
			}
			AddMaterial (recipe.components [0].item, itemAmountNeeded - itemAmountUserHas, recipe.components [0].itemAmount, focusedItemId, stop, showProgress, false);
		}
	}

	/// <summary>
	/// Same recursive walk as AddMaterial, but each row's progress value is its target divided by
	/// scale, and its text reads "Missing: N"; scale is passed down the chain unchanged.
	/// </summary>
	void AddMaterial2 (Item item, int itemCount, int itemCost, int scale, string focusedItemId, bool stop, bool showProgress, bool originalItem)
	{
		bool clickable = true;

		if (focusedItemId == item.id)
			showProgress = true;

		int itemCostE = itemCost; // how much of the UI 'X/Y' text is counted per item

		int amountNeeded = itemCostE * itemCount; // itemCost * how many
		int itemAmountNeeded = amountNeeded;
		int itemAmountUserHas = userProgression.itemProgression.GetAmountOf (item.id);

		int itemAmountResultItem = 0; // 1x per how many 'item'
		Recipe recipe = recipeDatabase.GetRecipeCreatingItem (item.id);
		if (recipe != null && recipe.components.Count > 0) {
			itemAmountResultItem = recipe.result.itemAmount;
		}

		ItemCraftingMaterial itemCraftingMaterial = RenderUtil.InstantiatePrefab<ItemCraftingMaterial> (itemCraftingMaterialPrefab, materialContainer);
		ItemCraftingMaterial.OnClickMethod onClickMethod = clickable ? OnMaterialClicked : (ItemCraftingMaterial.OnClickMethod)null;


		bool missingIngredients = itemAmountNeeded > itemAmountUserHas;

		bool canCraft = CanCraftItem (item, 1);

		bool canCraftMore = itemAmountResultItem > 0 && missingIngredients;
		int scaleFactor = itemAmountNeeded;

		if (stop || focusedItemId == item.id) {
			scaleFactor = itemCostE;
			itemCraftingMaterial.Init (item, menuSetup, focusedItemId == item.id, itemCost,
				itemAmountUserHas, itemCost, canCraftMore, scaleFactor * 1f / scale, ("Missing: " + (itemCostE - itemAmountUserHas)), userProgression.heroProgression.GetPlayerLevel (), canCraft,
				showProgress && itemAmountNeeded > 1, !missingIngredients && originalItem, onClickMethod, OnCraftClicked, OnFindClicked, OnApply, userProgression);
		} else {
			scaleFactor = itemAmountNeeded;
			// In this branch Math.Max keeps the missing count from dropping below zero.
			itemCraftingMaterial.Init (item, menuSetup, focusedItemId == item.id, itemCost,
				itemAmountUserHas, itemAmountNeeded, canCraftMore, scaleFactor * 1f / scale, "Missing: " +
					(System.Math.Max (0, itemAmountNeeded - itemAmountUserHas)), userProgression.heroProgression.GetPlayerLevel (), canCraft,
				showProgress && itemAmountNeeded > 1, !missingIngredients && originalItem, onClickMethod, OnCraftClicked, OnFindClicked, OnApply, userProgression);
		}

		if (!stop && canCraftMore) {
			if (clickable && focusedItemId == item.id) {
				stop = true;
			}
			AddMaterial2 (recipe.components [0].item, itemAmountNeeded - itemAmountUserHas, recipe.components [0].itemAmount, scale, focusedItemId, stop, showProgress, false);
		}
	}

	/// <summary>
	/// Walks the same first-component chain and returns the largest shortfall on any level.
	/// Example: the root needs 1 and the user has 0 (shortfall 1), and its component needs 5 with 2
	/// held (shortfall 3), so it returns 3. The result is negative when the root is already
	/// covered, since nothing below it is visited.
	/// </summary>
	int GetMaxMissing (Item item, int itemCount, int itemCost)
	{
		int itemCostE = itemCost; // how much of the UI 'X/Y' text is counted per item 

		int amountNeeded = itemCostE * itemCount; // itemCost * how many
		int itemAmountNeeded = amountNeeded;
		int itemAmountUserHas = userProgression.itemProgression.GetAmountOf (item.id);


		int itemAmountResultItem = 0; // 1x per how many 'item'
		Recipe recipe = recipeDatabase.GetRecipeCreatingItem (item.id);
		if (recipe != null && recipe.components.Count > 0) {
			itemAmountResultItem = recipe.result.itemAmount;
		}

		int maxMissing = itemAmountNeeded - itemAmountUserHas;

		if (itemAmountResultItem > 0 && itemAmountNeeded > itemAmountUserHas) {
			int missingFromBelow = GetMaxMissing (recipe.components [0].item, itemAmountNeeded - itemAmountUserHas, recipe.components [0].itemAmount);
			if (missingFromBelow > maxMissing)
				maxMissing = missingFromBelow;
		}

		return maxMissing;
	}


	public void OnMaterialClicked (string itemId)
	{
		// The clicked row becomes the focus and the whole list is rebuilt from the root.
		focusedItemId = itemId;
		Populate (1);
	}

	void Populate (int needAmount)
	{
		// Old rows are destroyed first, so each rebuild starts from an empty container.
		RenderUtil.DestroyChildren (materialContainer);
		Item item = itemDatabase.GetItem (rootItemId);
		// The root row starts with itemCount 1, the requested amount as its cost, no stop and no
		// progress flag. It is the only row passed originalItem true.
		AddMaterial (item, 1, needAmount, focusedItemId, false, false, true);
	}

	public void OnCraftClicked (string itemId)
	{
		Item item = itemDatabase.GetItem (itemId);
		// Crafts exactly one of the clicked item, crafting missing first-component inputs on the
		// way; on success the focus moves to that item.
		if (CraftItem (item, 1)) {
			focusedItemId = itemId;
			Populate (1);
		} else {
			menuSystems.MessagePopup.Show ("Crafting failed: Not enough materials to craft item.");
		}
	}

	/// <summary>
	/// Hides before invoking the callback. onApply comes from Show and must be non-null, since
	/// invoking a null delegate throws NullReferenceException.
	/// </summary>
	void OnApply ()
	{
		Hide ();
		onApply ();
	}

	public void OnBackClicked ()
	{
		Hide ();
		onBack ();
	}

	void Hide ()
	{
      	gameObject.SetActive (false);
   	}

	public void OnFindClicked (FindItemResult result)
	{
		onFind (result);
	}

	/// <summary>
	/// Tells whether the needed units can come from owned stock plus recursive crafting of the
	/// first component. Items with no recipe or no components return false, and cheat mode returns
	/// true without checking.
	/// </summary>
	bool CanCraftItem (Item item, int needed)
	{
		if (settings.IsCheatMode ()) {
			return true;
		}

		Recipe recipe = recipeDatabase.GetRecipeCreatingItem (item.id);
		if ((recipe != null) && (recipe.components.Count > 0)) {
			int resultItemCount = recipe.result.itemAmount;
			// Ceiling division: needing 5 with a result amount of 2 gives (5+1)/2 = 3 crafts. A
			// result amount of zero throws DivideByZeroException.
			int iterationCount = (needed + resultItemCount - 1) / resultItemCount;
			int comp0Needed = iterationCount * recipe.components [0].itemAmount;

			int comp0Available = userProgression.itemProgression.GetAmountOf (recipe.components [0].item.id);

			if (comp0Needed > comp0Available) {
				// Only the first component's shortfall is checked further down; other components
				// are not consulted.
				if (!CanCraftItem (recipe.components [0].item, comp0Needed - comp0Available)) {
					return false;
				}
			}
			return true;
		} else {
			return false;
		}
	}
	
	/// <summary>
	/// Performs the crafts that CanCraftItem tests, using the same ceiling arithmetic and
	/// first-component recursion.
	/// </summary>
	bool CraftItem (Item item, int needed)
	{
		Recipe recipe = recipeDatabase.GetRecipeCreatingItem (item.id);
		if ((recipe != null) && (recipe.components.Count > 0)) {
			int resultItemCount = recipe.result.itemAmount;
			int iterationCount = (needed + resultItemCount - 1) / resultItemCount;
			int comp0Needed = iterationCount * recipe.components [0].itemAmount;

			int comp0Available = userProgression.itemProgression.GetAmountOf (recipe.components [0].item.id);

			// In cheat mode no inputs are crafted first, and the cheat flag is passed to every
			// Craft call.
			if (!settings.IsCheatMode() && comp0Needed > comp0Available) {
				if (!CraftItem (recipe.components [0].item, comp0Needed - comp0Available)) {  // only recurse if the amount needed isn't reached yet.
					return false;
				}
			}
			// ask for the amount needed by this recipe (how many times it needs to be crafted)
			for (int i = 0; i < iterationCount; i++) {
				// Each iteration crafts one recipe run, and a failure returns false at once.
				// Crafts already made by the recursion or by earlier iterations are not undone
				// here.
				if (!userProgression.itemProgression.Craft (recipe.id, settings.IsCheatMode())) {
					return false;
				}
			}
		
			return true;
		} else {
			return false;
		}
	}

	void UpdateSellButton ()
	{
		// Sell is offered only in cheat mode while the user holds at least one root item, so this
		// has to run again after every change to that amount.
		sellItemButton.gameObject.SetActive (settings.IsCheatMode()  && userProgression.itemProgression.GetAmountOf(rootItemId) > 0);
		buytItemButton.gameObject.SetActive(settings.IsCheatMode());
	}

	/// <summary>
	/// Cheat-mode actions: add or discard one root item, then refresh the buttons and rebuild the
	/// rows.
	/// </summary>
	public void OnBuyItem()
	{
		userProgression.itemProgression.Cheat_AddItem (rootItemId, 1);
		UpdateSellButton ();
		Populate (1);
	}

	public void OnSellItem ()
	{
		userProgression.itemProgression.Cheat_TryDiscardItem (rootItemId, 1);
		UpdateSellButton ();
		Populate (1);
	}

	public void OnUnequipItem ()
	{
		// Unlike OnApply and OnBackClicked, the callback runs before the menu hides; without a
		// callback nothing happens.
		if (onUnequip != null) {
			onUnequip ();
			Hide ();
		}
	}

	public delegate void OnFindMethod (FindItemResult result);
}
