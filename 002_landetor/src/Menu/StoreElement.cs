/*
 * Store tile for one product. Init stores the callbacks and services, reads affordability and
 * calls Populate. Populate builds the visuals for a chest, a plain item or a summoning stone item,
 * then calls UpdateProduct, which sets the shard target and styles the cost text and buy button.
 * Update polls each frame for changes in affordability, in the buy button's tint and in purchase
 * permission, and restyles only on a change. It also steps the shard bar toward its target.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using UnityEngine.UI;
using landetor.Common;
using landetor.Content;
using landetor.UserProgress;
using landetor.Game;
using landetor.Products;

namespace landetor.Menu
{
	public class StoreElement : MonoBehaviour
	{
		public Text header;
		public Text tier;

		public Button buyButton;
		public GameObject buyHighlight;
		public Transform itemContainer;

		public Text costText;
		public GameObject amountGroup;
		public Text amountText;
		public Image goldCostIcon;
		public Image hcCostIcon;

		public LootChestView lootChestView;

		public GameObject itemView;

		public Text numShardsText;
		public Image shardProgressImage;

		public float shardProgressAnimationSpeed = 0.8f;

		public GameObject summoningStoneBase;

		public GameObject itemShadow;

		public List<GameObject> basePlates;

		public Transform purchaseStatusLocator;

		public GameObject noConnection;

		public GameObject spinner;

		MenuSetup menuSetup;
		UserProgression userProgression;
		Product product;
		VoidFunction onPurchase;
		ItemIcon resultIcon;
		Universe universe;
		Outline costTextOutline;
		float targetProgress;
		float animationDuration;
		StoreElementAction onUnitProgressComplete;

		/// <summary>
		/// allowedToPurchaseProduct starts false, so the buy button stays disabled until Update
		/// first finds the product allowed.
		/// </summary>
		bool canAffordProduct;
		bool allowedToPurchaseProduct;
		Color currentBuyButtonColor;
		CanvasRenderer buyButtonCanvasRenderer;

		public delegate void StoreElementAction (StoreElement storeElement);

		public void Init (MenuSetup menuSetup, UserProgression userProgression, Product product, Universe universe, VoidFunction onPurchase, StoreElementAction onUnitProgressComplete)
		{
			this.menuSetup = menuSetup;
			this.userProgression = userProgression;
			this.product = product;
			this.universe = universe;
			this.onPurchase = onPurchase;
			this.onUnitProgressComplete = onUnitProgressComplete;
			costTextOutline = costText.gameObject.GetComponent<Outline> ();
			buyButtonCanvasRenderer = buyButton.GetComponent<CanvasRenderer> ();
			currentBuyButtonColor = Color.white;
			canAffordProduct = userProgression.productProgression.CanAffordProduct (product);
			Populate ();
		}

		public Product GetProduct ()
		{
			return product;
		}

		/// <summary>
		/// Purchase handling is left to the callback passed to Init.
		/// </summary>
		public void Buy ()
		{
			onPurchase ();
		}

		/// <summary>
		/// A chest count above zero takes precedence: the item checks below fail for any chest
		/// product, and they look only at the first guaranteed reward.
		/// </summary>
		public static bool ShowAsChest (Product product)
		{
			return product.content.lootReward.numChests > 0;
		}

		public static bool ShowAsItem (Product product)
		{
			return !ShowAsChest (product) && product.content.lootReward.guaranteed.Count > 0;
		}

		public static bool ShowAsSummoningStoneItem (Product product)
		{
			bool sumonStoneItem = product.content.lootReward.guaranteed.Count > 0 && product.content.lootReward.guaranteed [0].item.category == ItemCategory.CreatureStone;
			return !ShowAsChest (product) && sumonStoneItem;
		}

		public static bool ShowAsGoldItem (Product product, Item goldItem)
		{
			bool goldItemB = product.content.lootReward.guaranteed.Count > 0 && product.content.lootReward.guaranteed [0].item == goldItem;
			return !ShowAsChest (product) && goldItemB;
		}

		private void Populate ()
		{
			// Clearing the icon container and hiding every optional view first means only the
			// views for the matching product kind end up visible.
			itemContainer.DestroyChildren ();
			lootChestView.gameObject.SetActive (false);
			amountGroup.SetActive (false);
			summoningStoneBase.SetActive (false);
			itemShadow.SetActive (false);
			itemView.gameObject.SetActive (false);
			numShardsText.text = string.Empty;
			tier.text = string.Empty;
			header.horizontalOverflow = HorizontalWrapMode.Wrap;

			int amount = 0;
			if (ShowAsChest (product)) {
				lootChestView.gameObject.SetActive (true);
				lootChestView.InitChest (product.content.lootReward.chest, universe);
				lootChestView.SetTexts (0, product.content.lootReward.numChests, product.content.lootReward.chest.tierText, product.content.lootReward.chest.qualityText);
				header.horizontalOverflow = HorizontalWrapMode.Overflow;
			} else if (ShowAsItem (product)) {
				itemView.gameObject.SetActive (true);
				Item item = product.content.lootReward.guaranteed [0].item;
				resultIcon = RenderUtil.InstantiatePrefab<ItemIcon> (menuSetup.icon, itemContainer, -1);
				// A product's own icon overrides the item's icon.
				if (product.icon) {
					resultIcon.Init (product.icon, null, 0);
				} else {
					resultIcon.Init (item, menuSetup, true, 0);
				}
				header.text = item.GetDisplayName ();
				amount = product.content.lootReward.guaranteed [0].amount;
				if (ShowAsSummoningStoneItem (product)) {
					summoningStoneBase.SetActive (true);
					SummoningStoneData sd = item.summoningStoneData [0];
					int currentLevel = sd.unlocks.startRank;
					// Only the plate at the start rank is shown, and a rank past the last plate
					// keeps the last plate on. With three plates and rank 5, plates 0 and 1 are
					// hidden and plate 2 is shown.
					for (int i=0; i<basePlates.Count; i++) {
						basePlates [i].SetActive (i == currentLevel);
						if (i == basePlates.Count - 1 && currentLevel > i)
							basePlates [i].SetActive (true);
					}
				} else {
					itemShadow.SetActive (true);
				}
			}
			// Chests leave amount at 0, so the amount group is hidden for them.
			amountGroup.SetActive (amount > 1);
			amountText.text = "x" + amount;
			// A hard currency cost takes priority over gold, and zero for both reads FREE. The
			// gold icon shows whenever the hard currency cost is zero, free products included.
			if (product.cost.hc > 0) {
				costText.text = product.cost.hc.ToString ();
			} else {
				costText.text = product.cost.gold > 0 ? product.cost.gold.ToString () : "FREE";
			}
			goldCostIcon.gameObject.SetActive (product.cost.hc == 0);
			hcCostIcon.gameObject.SetActive (product.cost.hc > 0);

			UpdateProduct ();
		}

		public void UpdateProduct ()
		{
			// Resetting the target to 0 first leaves non-stone products with an empty shard bar.
			SetShardProgress (0);
			if (ShowAsSummoningStoneItem (product)) {
				Item item = product.content.lootReward.guaranteed [0].item;
				summoningStoneBase.SetActive (true);
				SummoningStoneData sd = item.summoningStoneData [0];
				int currentLevel = userProgression.itemProgression.GetAmountOf (item.id);
				numShardsText.text = currentLevel + "/" + sd.numNeeded;
				// Progress is the owned amount over the amount needed, or full when none are
				// needed. For example, 3 owned of 10 shows 3/10 and targets 0.3.
				float progress = 1f;
				if (sd.numNeeded > 0) {
					progress = currentLevel * 1f / sd.numNeeded;
				}
				SetShardProgress (progress);
			}

			UpdateCostTextColor ();
			UpdateBuyButton ();
		}

		/// <summary>
		/// Zeroing animationDuration restarts the eased animation in Update from a slow step.
		/// </summary>
		private void SetShardProgress (float targetProgress)
		{
			this.targetProgress = targetProgress;
			animationDuration = 0;
		}

		public bool CanAfford ()
		{
			return canAffordProduct;
		}

		private void UpdateCostTextColor ()
		{
			// Multiplying by the button's current tint makes the cost text dim along with the
			// button.
			costText.color = canAffordProduct ? menuSetup.costTextColorCanAfford : menuSetup.costTextColorCantAfford;
			costText.color *= currentBuyButtonColor;
			costTextOutline.effectColor = canAffordProduct ? menuSetup.costTextOutlineColorCanAfford : menuSetup.costTextOutlineColorCantAfford;
		}

		private void UpdateBuyButton ()
		{
			// When purchase is blocked, the spinner shows while purchases are pending, and the
			// no-connection marker shows otherwise.
			buyButton.interactable = allowedToPurchaseProduct;
			noConnection.SetActive (!allowedToPurchaseProduct && !userProgression.productProgression.IsPurchasesPending ());
			spinner.SetActive (!allowedToPurchaseProduct && userProgression.productProgression.IsPurchasesPending ());
		}

		public void Update ()
		{
			// The button tint is compared each frame, so the cost text follows button color
			// transitions as well as changes in affordability.
			if (userProgression.productProgression.CanAffordProduct (product) != canAffordProduct || (buyButtonCanvasRenderer != null && buyButtonCanvasRenderer.GetColor () != currentBuyButtonColor)) {
				canAffordProduct = userProgression.productProgression.CanAffordProduct (product);
				if (buyButtonCanvasRenderer) {
					currentBuyButtonColor = buyButton.GetComponent<CanvasRenderer>().GetColor ();
				}
				UpdateCostTextColor ();
			}
			if (userProgression.productProgression.IsAllowedToPurchase (product, false) != allowedToPurchaseProduct) {
				allowedToPurchaseProduct = userProgression.productProgression.IsAllowedToPurchase (product, false);
				UpdateBuyButton ();
			}

			float old = shardProgressImage.fillAmount;
			if (old != targetProgress) {
				// The step grows with the time since the target was set. With speed 0.8 and dt
				// 0.02, after 0.5 s each frame moves 0.008. A step that would overshoot snaps
				// straight to the target.
				float change = animationDuration * shardProgressAnimationSpeed * Time.deltaTime;
				if (change > Math.Abs (targetProgress - old)) {
					old = targetProgress;
				} else {
					if (targetProgress < old) {
						change = -change;
					}
					old += change;
				}

				animationDuration += Time.deltaTime;
				shardProgressImage.fillAmount = old;
				// Fires when the fill lands on exactly 1, which the snap to a target of 1 ensures.
				if (old == 1) {
					onUnitProgressComplete (this);
				}
			}
		}
	}
}
