/*
 * Builds a store screen from the universe's product list, puts each product into a gold, item or
 * chest grid, and runs purchases through the user's product progression. Init must run first: it
 * stores the shared systems and calls Populate, which fills the StoreElement list that
 * UpdateProducts, OnShow and the tutorial highlight all walk. A purchase sets purchaseState to
 * InProgress and starts a coroutine that watches that field until OnPurchaseComplete sets it to
 * Success or Fail. A chest purchase also sets waitingForLoot, so Update pops the delayed loot once
 * no modal is visible, shows it, and then refreshes the products.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using landetor.UserProgress;
using landetor.Game;
using landetor.Game.Loot;
using landetor.Common;
using landetor.Products;
using landetor.Assets.Source.Menu;

namespace landetor.Menu
{

	public class StoreMenu : MainNavigationMenu {

		public CanvasGroup	canvasGroup;

		public GameObject	itemGrid;
		public GameObject	chestGrid;
		public GameObject	goldGrid;

		public Transform	purchaseStatus;
		public Text			infoText;
		public Image		purchaseStatusBackground;
		public Image		purchaseStatusStinger;
		public Transform	purchaseStatusSpinner;
		public Color		purchaseInProgressColor;
		public Color		purchaseSuccessfulColor;
		public Color		purchaseFailedColor;

		public Transform	tutorialPopupLocator;

		public ScrollRect	scrollRect;

		private MenuSetup menuSetup;
		private UserProgression userProgression;
		private MenuSystems menuSystems;
		private Universe universe;

		/// <summary>
		/// Every StoreElement made by AddProduct, in product order; Populate clears and refills it,
		/// and UpdateProducts only hides or shows entries, never removes them.
		/// </summary>
		private readonly List<StoreElement>	elements = new List<StoreElement>();
		/// <summary>
		/// Set when a chest purchase call returns true; Update polls it, and OnLoseFocus clears it,
		/// so loot is not presented here after the menu loses focus.
		/// </summary>
		private bool waitingForLoot;
		private bool forceUnitProfileAfterLoot;

		private enum PurchaseState
		{
			None		= 0,
			InProgress	= 1,
			Success		= 2,
			Fail		= 3
		};
		/// <summary>
		/// Shared between OnPurchaseComplete and PurchasePendingSequence; the sequence returns it
		/// to None once the result is shown, so OnShow restarts the sequence only while a result is
		/// still pending or unshown.
		/// </summary>
		private PurchaseState	purchaseState = PurchaseState.None;
		/// <summary>
		/// True between OnFocus and OnLoseFocus; decides whether a finished purchase refreshes the
		/// grid or raises a notification instead.
		/// </summary>
		private bool focus;

		/// <summary>
		/// Non-null only while the store tutorial popup is up; this stops OnShow from opening a
		/// second one and lets the first OnPurchase close it.
		/// </summary>
		private BasicPopupContainer storeTutorialPopup;
	
		public void Init(MenuSystems menuSystems, MenuSetup menuSetup, UserProgression userProgression, Universe universe) {
			this.menuSystems = menuSystems;
			this.menuSetup = menuSetup;
			this.userProgression = userProgression;
			this.universe = universe;

			Populate();
		}

		public void Update()
		{
			// Loot is popped only when no modal is visible, so the presentation never opens over a
			// popup; while PopNextDelayedLoot returns null the flag stays set and polling
			// continues each frame.
			if (waitingForLoot && !menuSystems.modalManager.IsModalVisible()) {
				LootRewardResult loot = userProgression.rewardInboxProgression.PopNextDelayedLoot();
				if (loot != null) {
					// With either Control key held, the loot presentation is skipped and the store
					// just refreshes.
					if (Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl)) {
						UpdateProducts();
						purchaseStatus.gameObject.SetActive(false);
					}
					else {
						// The store is hidden while the loot is shown; the callback hides the
						// presenter, reactivates the store, refreshes the products and hides the
						// status bar.
						gameObject.SetActive(false);
						WorldLootPresenter.Show(menuSystems, loot, delegate {
							WorldLootPresenter.Hide(menuSystems);
							gameObject.SetActive(true);
							UpdateProducts();
							purchaseStatus.gameObject.SetActive(false);
						});
					}
					waitingForLoot = false;
				}
			}

			else if (forceUnitProfileAfterLoot && !menuSystems.modalManager.IsModalVisible()) {
				forceUnitProfileAfterLoot = false;
			}
		}

		public void OnShow()
		{
			// Unity stops coroutines when the GameObject is deactivated, as happens during loot
			// and summon screens, so an unfinished status sequence is started again here.
			if (purchaseState != PurchaseState.None) {
				StartCoroutine(PurchasePendingSequence());
			}
			UpdateProducts();

			if (userProgression.ftueProgression.InStoreTutorial() && storeTutorialPopup == null) {
				storeTutorialPopup = new BasicPopupContainer(menuSetup.storeTutorial, menuSystems, "store_purchase_chest");
				storeTutorialPopup.Show(null);

				// Scrolling stays off and each affordable buy button is highlighted until the
				// first purchase, where OnPurchase re-enables scrolling.
				scrollRect.enabled = false;
				foreach (StoreElement storeElement in elements) {
					if (storeElement.CanAfford()) {
						storeElement.buyHighlight.SetActive(true);
					}
				}
			}
		}

		private void Populate()
		{
			// Old elements are destroyed first, so calling Populate again does not duplicate
			// entries.
			RenderUtil.DestroyChildren(itemGrid);
			RenderUtil.DestroyChildren(chestGrid);
			RenderUtil.DestroyChildren(goldGrid);

			elements.Clear();

			// Populate product sheet
			List<Product> products = universe.products.products;
			for (int i = 0; i < products.Count; i++) {
				Product product = products[i];

				// The checks run in this order, so a product matching several goes to the first
				// matching grid, and one matching none is not shown.
				if (StoreElement.ShowAsGoldItem(product, universe.standardItems.goldItem)) {
					AddProduct(product, goldGrid.transform);
				}
				else if (StoreElement.ShowAsItem(product)) {
					AddProduct(product, itemGrid.transform);
				}
				else if (StoreElement.ShowAsChest(product)) {
					AddProduct(product, chestGrid.transform);
				}
			}

			// Force particles on the chest grid to render above the chests
			RenderUtil.SetSortingLayer(chestGrid.transform, GetComponent<Canvas>().sortingLayerID);
		}

		private void AddProduct(Product product, Transform parent) {
			StoreElement storeElement = RenderUtil.InstantiatePrefab<StoreElement>(menuSetup.storeElement);

			// The delegate captures this product and element, so each button buys its own product.
			storeElement.Init(menuSetup, userProgression, product, universe, delegate {
				OnPurchase(product, storeElement);
			}, OnUnitProgressComplete);

			storeElement.transform.SetParent(parent, false);
			elements.Add(storeElement);
		}

		private void UpdateProducts()
		{
			for (int i = elements.Count-1; i >= 0; i--) {
				StoreElement storeElement = elements[i];

				UnitType summonUnit = GetSummonUnit(storeElement.GetProduct());
				// A product whose guaranteed loot unlocks a unit the player already has is hidden;
				// all others are reactivated and refreshed.
				if (summonUnit != null && userProgression.unitProgression.HasUnlockedUnit(summonUnit)) {
					// We own this unit, remove it from the store completely
					storeElement.gameObject.SetActive(false);
					continue;
				}
				storeElement.gameObject.SetActive(true);
				storeElement.UpdateProduct();
			}
		}

		private void OnPurchase(Product product, StoreElement storeElement)
		{
			// Affordability is checked before anything else, so a failed check leaves the tutorial
			// popup and status bar untouched.
			if (!userProgression.productProgression.CanAffordProduct(product)) {
				menuSystems.MessagePopup.Show("You don’t have enough diamonds.", false);
				return;
			}

			if (userProgression.ftueProgression.InStoreTutorial() && storeTutorialPopup != null) {
				storeTutorialPopup.CloseAndTrack();
				storeTutorialPopup.Destroy();
				storeTutorialPopup = null;
				forceUnitProfileAfterLoot = true;
				scrollRect.enabled = true;
			}

			bool isChest = StoreElement.ShowAsChest(product);

			// The status is set to InProgress before PurchaseProduct runs, so if the completion
			// callback fires during that call its Success or Fail is not overwritten.
			StartPurchaseStatus(storeElement);
			if (userProgression.productProgression.PurchaseProduct(
				product,
				ProductProgression.PurchaseContext.Store,
				addDelayedLoot: isChest,
				purchaseCompletedCallback: OnPurchaseComplete)) {

				// Only chests add delayed loot, so only they hand the loot to Update, and only
				// when PurchaseProduct returns true.
				if (isChest) {
					waitingForLoot = true;
				}
			}
		}

		private void OnPurchaseComplete(bool error) {
			// With focus the running status sequence shows the result, so only a refresh is
			// needed; without focus a notification reports it instead.
			purchaseState = error ? PurchaseState.Fail : PurchaseState.Success;
			if (focus) {
				UpdateProducts();
			}
			else {
				if (error) {
					menuSystems.NotificationView.ShowNotification("Purchase failed", 5);
				}
				else {
					menuSystems.NotificationView.ShowNotification("Purchase successful", 5);
				}
			}
		}

		private void StartPurchaseStatus(StoreElement storeElement)
		{
			Vector3 menuPosition = purchaseStatus.position;
			Vector3 elementPosition = storeElement.purchaseStatusLocator.position;
			// The bar keeps its own x and z but moves to the row of the element's locator, while
			// the stinger slides to the locator's x; a locator at (300, 820) puts the bar at y 820
			// and the stinger at x 300.
			purchaseStatus.position = new Vector3(menuPosition.x, elementPosition.y, menuPosition.z);

			Vector3 backgroundPosition = purchaseStatusStinger.transform.position;
			purchaseStatusStinger.transform.position = new Vector3(elementPosition.x, backgroundPosition.y, backgroundPosition.z);

			purchaseStatusBackground.color = purchaseInProgressColor;
			purchaseStatusStinger.color = purchaseInProgressColor;
			purchaseStatus.gameObject.SetActive(true);
			purchaseStatusSpinner.gameObject.SetActive(true);
			infoText.text = "PURCHASING PRODUCT...";
			purchaseState = PurchaseState.InProgress;

			StartCoroutine(PurchasePendingSequence());
		}

		/// <summary>
		/// If the purchase completes at 3 seconds, the first wait ends early, the connecting text
		/// is skipped, and the result appears 0.25 seconds later; without completion after 15
		/// seconds it waits without limit.
		/// </summary>
		private IEnumerator PurchasePendingSequence() {
			// Wait up to 15 seconds for the purchase to complete
			yield return new WaitForSecondsSkippable(15.0f, delegate {
				return purchaseState != PurchaseState.InProgress;
			});

			// If its still not complete, keep waiting with updated text
			if (purchaseState == PurchaseState.InProgress) {
				infoText.text = "CONNECTING...";
				yield return new WaitForCondition(delegate {
					return purchaseState != PurchaseState.InProgress;
				});
			}

			yield return new WaitForSeconds(0.25f);
			if (purchaseState == PurchaseState.Fail) {
				infoText.text = "PURCHASE FAILED!";
				purchaseStatusBackground.color = purchaseFailedColor;
				purchaseStatusStinger.color = purchaseFailedColor;
			}
			else if (purchaseState == PurchaseState.Success) {
				infoText.text = "PURCHASE SUCCEEDED!";
				purchaseStatusBackground.color = purchaseSuccessfulColor;
				purchaseStatusStinger.color = purchaseSuccessfulColor;
			}
			purchaseStatusSpinner.gameObject.SetActive(false);
			purchaseState = PurchaseState.None;

			// Cleared before the wait so an earlier press does not dismiss the new result at once;
			// the result then stays up to 2 seconds or until OnPurchaseStatusPressed.
			dismissPurchaseStatus = false;
			yield return new WaitForSecondsSkippable(2.0f, delegate {
				return dismissPurchaseStatus;
			});
			dismissPurchaseStatus = false;
			purchaseStatus.gameObject.SetActive(false);
		}

		private bool dismissPurchaseStatus;
		public void OnPurchaseStatusPressed() {
			dismissPurchaseStatus = true;
		}

		/// <summary>
		/// Returns the unlock of the first guaranteed creature stone whose summoning data names
		/// one, or null when no such item exists.
		/// </summary>
		private UnitType GetSummonUnit(Product product) {
			foreach (ItemAmount item in product.content.lootReward.guaranteed) {
				if (item.item.category == Content.ItemCategory.CreatureStone &&
					item.item.GetSummoningStoneData().unlocks) {
					return item.item.GetSummoningStoneData().unlocks;
				}
			}
			return null;
		}

		private void OnUnitProgressComplete(StoreElement storeElement)
		{
			// Runs as each element's unit progress callback and acts only while the store is
			// active; the summon view's callback refreshes the products whatever didUnlock is.
			if (gameObject.activeSelf) {
				UnitType unit = GetSummonUnit(storeElement.GetProduct());
				if (userProgression.unitProgression.CanSummonUnit(unit)) {
					gameObject.SetActive(false);
					menuSystems.UnitProfileMenu.ShowIntoSummon(unit, 0, delegate(bool didUnlock) {
						UpdateProducts();
					});
				}
			}
		}

		public override void OnFocus() {
			focus = true;
			OnShow();
		}
		public override void OnLoseFocus() {
			focus = false;
			waitingForLoot = false;
		}
		public override void OnWillScrollPast() {
			QuickShow();
		}
		public override void OnScrolledPast() {
			QuickHide();
		}

		private void QuickShow() {
			// With a canvas group only the alpha changes, so the object stays active and Update
			// and coroutines keep running; otherwise the whole object is toggled.
			if (canvasGroup) {
				canvasGroup.alpha = 1.0f;
			}
			else {
				gameObject.SetActive(true);
			}
		}
		private void QuickHide() {
			if (canvasGroup) {
				canvasGroup.alpha = 0.0f;
			}
			else {
				gameObject.SetActive(false);
			}
		}
	}
}
