/*
 * Displays one item's details as a modal card, with action buttons that appear only for the
 * callbacks a caller supplies. Init must run before Show, since Show reads the menu setup,
 * progression and settings that Init stores. Each Show rewires every button from scratch, picks
 * one of three stinger pop-ups, rebuilds the icon and opens the card through the global modal
 * manager. Buy, sell, craft, go-to-location and hide callbacks are kept in fields for the public
 * handlers, while unequip, switch and apply are captured in button closures. OnDismiss hides the
 * card and notifies the caller only if it was visible.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

using landetor.Assets.Source.Ui;
using landetor.Common;
using landetor.Content;
using landetor.Game;

namespace landetor.Menu
{
    public class ItemCard : IModal
    {
        public Text itemName;                   // The name of the item
        public Text description;                // A description of the item
        public Text itemRarity;                 // The rarity of the item
        public Text itemType;                   // The type of item
        public Text itemStats;                  // A list of the item's stats
        public Text requiresText;               // Level/Rank requirement information
        public Text equippedText;               // Indicates the item is already equipped

        public Image frameOutline;              // An outline around the frame for selected cards
        public Transform iconParent;            // An anchor-point for the item icon
        public GameObject frame;                // The item's border, with the rarity color
        public Button button;                   // Clickable version
        public Button unequipButton;            // Button to un-equip the item
        public Button switchButton;             // Button to switch to the next item
        public CostButton applyButton;          // Button to Apply the item
        public Button cancelButton;             // Button to cancel the crafting process
        public Button buyItemButton;            // Cheat button to buy the item
        public Button sellItemButton;           // Cheat button to sell one of the item
        public Button craftButton;              // Button to Craft the item

        public StingerPopUp stingerPopUpBasic;
        public StingerPopUp stingerPopUpApply;
        public StingerPopUp stingerPopUpButtons;

        private MenuSetup menuSetup;
        private UserProgress.UserProgression userProgression;
        private Item item;
        private Settings settings;
        /// <summary>
        /// Saved by Show and used by the public handlers; any left null makes its handler do
        /// nothing.
        /// </summary>
        private OnItemAction onBuyItemCallback;
        private OnItemAction onSellItemCallback;
        private OnItemAction onCraftItemCallback;
        private VoidFunction onHideCallback;
        private ItemCraftingMenu.OnFindMethod onGoToLocationCallback;

        /// <summary>
        /// Both come from Init: canShowEquippedText gates the Equipped label, and hasParent picks
        /// the opening direction in Show.
        /// </summary>
        private bool canShowEquippedText;
        private bool hasParent;

        public delegate void OnItemAction(Content.Item item);

        public void Init(MenuSetup menuSetup, UserProgress.UserProgression userProgression, bool popup, bool canShowEquippedText = true, bool hasParent = true)
        {
            this.hasParent = hasParent;
            this.menuSetup = menuSetup;
            this.userProgression = userProgression;
            this.canShowEquippedText = canShowEquippedText;
            this.settings = Globals.Get().settings;

            gameObject.SetActive(false);

            // Only popup cards respond to clicks on the card itself; each stinger is also told the
            // mode.
            button.enabled = popup;
            stingerPopUpBasic.Init(popup);
            stingerPopUpApply.Init(popup);
            stingerPopUpButtons.Init(popup);
        }

        public void Select()
        {
            if(frameOutline)
            frameOutline.enabled = true;
        }

        public void Deselect()
        {
            if (frameOutline)
                frameOutline.enabled = false;
        }

        public void Show(
            Item item, RectTransform stingerTarget,
            OnItemAction onUnequipItemCallback = null,
            OnItemAction onSwitchItemCallback = null,
            OnItemAction onApplyItemCallback = null,
            OnItemAction onBuyItemCallback = null, 
            OnItemAction onSellItemCallback = null,
            VoidFunction onHideCallback = null,
            OnItemAction onCraftItemCallback = null,
            ItemCraftingMenu.OnFindMethod onGoToLocation = null,
            bool applyInteractable = true, int applyCost = 0
        )
        {
            this.item = item;
            this.onBuyItemCallback = onBuyItemCallback;
            this.onSellItemCallback = onSellItemCallback;
            this.onHideCallback = onHideCallback;
            this.onCraftItemCallback = onCraftItemCallback;
            this.onGoToLocationCallback = onGoToLocation;

            // Each Show starts unselected, which also stops the outline pulse in Update.
            Deselect();

            itemName.text = item.GetDisplayName();
            itemName.color = menuSetup.GetRarityColor(item.rarity);
            itemRarity.text = "[" + item.rarity + "]";
            itemRarity.color = menuSetup.GetRarityColor(item.rarity);
            itemType.text = "[" + item.category + "]";
            // Trailing newlines are trimmed from the stats text so the card has no blank last
            // line.
            itemStats.text = item.GetDisplayStats().TrimEnd('\n');
            description.text = item.GetDescription();

            // All three stingers are hidden first, so only the one chosen below ends up active.
            stingerPopUpBasic.gameObject.SetActive(false);
            stingerPopUpApply.gameObject.SetActive(false);
            stingerPopUpButtons.gameObject.SetActive(false);

            StingerPopUp stingerPopUp = null;

            applyButton.gameObject.SetActive(onApplyItemCallback != null );
            // Listeners are cleared on every Show, so a reused card never fires a callback from an
            // earlier item.
            applyButton.button.onClick.RemoveAllListeners();
            if (onApplyItemCallback != null)
            {
                applyButton.OnClick(() => { onApplyItemCallback(item); });
                applyButton.SetInteractable(applyInteractable);
                applyButton.SetCost(applyCost);
                stingerPopUp = stingerPopUpApply;
            }

            AddButtonCallback(unequipButton, onUnequipItemCallback);
            AddButtonCallback(switchButton, onSwitchItemCallback);
            AddButtonCallback(craftButton, onCraftItemCallback);

            cancelButton.gameObject.SetActive(false);

            // Unequip or switch outranks apply: with both an apply and a switch callback, the
            // buttons stinger is used.
            if (onUnequipItemCallback != null || onSwitchItemCallback != null)
            {
                stingerPopUp = stingerPopUpButtons;
            }

            // Buy shows in cheat mode; sell also needs at least one of the item owned.
            buyItemButton.gameObject.SetActive(settings.IsCheatMode());
            UpdateSellButton();

            var equipData = item.GetEquipmentData();
            var statueData = item.GetStatueData();
            var level = userProgression.heroProgression.GetPlayerLevel();
            requiresText.text = string.Empty;
            equippedText.gameObject.SetActive(false);
            if (equipData != null)
            {
                itemType.text += "\n[" + equipData.slot + "]";

                if (equipData.levelRequirement > level)
                {
                    requiresText.text = "<color=red>Level: " + equipData.levelRequirement + "</color>";
                }
                else if (equipData.levelRequirement <= level)
                {
                    requiresText.text = "Level: " + equipData.levelRequirement;
                }

                // The Equipped label shows only when the item is the one equipped in its slot, and
                // only if Init allowed it.
                if (userProgression.heroProgression.GetEquipmentForSlot(equipData.slot) == item)
                {
                    equippedText.gameObject.SetActive(canShowEquippedText);
                    equippedText.text = "Equipped\n" + equipData.slot;
                }
            }
            else if (item.category == ItemCategory.Statue && statueData != null)
            {
                itemType.text += "\n[" + statueData.slot + "]";
                requiresText.text = "Rank: " + statueData.requiresRank;
            }

            // The icon is rebuilt on each Show and its button disabled, so the icon itself takes
            // no clicks.
            RenderUtil.DestroyChildren(iconParent);
            ItemIcon itemIcon = RenderUtil.InstantiatePrefab<ItemIcon>(menuSetup.icon, iconParent);
            itemIcon.Init(item, menuSetup, true);
            itemIcon.button.enabled = false;
            // Cards with a parent open from the left, others in the middle.
            Globals.Get().menuSystems.modalManager.ShowDirection(this, 50, hasParent, hasParent ? UIUtils.Direction.Left : UIUtils.Direction.Middle);
            UIUtils.InheritSortingLayer(itemIcon.gameObject, false);

            // Without apply, unequip or switch callbacks the basic stinger is used.
            if (stingerPopUp == null)
            {
                stingerPopUp = stingerPopUpBasic;
            }
            stingerPopUp.SetStingerTarget(stingerTarget);
            stingerPopUp.gameObject.SetActive(true);
        }

        public void Update()
        {
            if (frameOutline && frameOutline.enabled)
            {
                // Pulses the selected outline's alpha between 0.2 and 1.0 (0.6 ± 0.4). At 10
                // radians per second, one cycle takes about 0.63 s.
                frameOutline.color = new Color(
                    1f, 1f, 1f, Mathf.Sin(Time.time * 10f) * 0.4f + 0.6f);
            }
        }

        /// <summary>
        /// Shows the button only when a callback exists and replaces any earlier listener. The
        /// closure reads the item field when clicked, so it acts on the item of the latest Show.
        /// </summary>
        private void AddButtonCallback(Button button, OnItemAction onItemActionCallback){
            button.gameObject.SetActive(onItemActionCallback != null);
            button.onClick.RemoveAllListeners();
            if (onItemActionCallback != null)
            {
                button.onClick.AddListener(() => { onItemActionCallback(item); });
            }
        }

        void UpdateSellButton()
        {
            // Re-evaluated after buy and sell, so selling the last copy hides the sell button and
            // buying one back shows it.
            sellItemButton.gameObject.SetActive(settings.IsCheatMode() && userProgression.itemProgression.GetAmountOf(item.id) > 0);
        }

        public void OnBuyItem()
        {
            // The amount changes before the callback runs, so InventoryMenu's refill sees the new
            // count.
            userProgression.itemProgression.Cheat_AddItem(item.id, 1);
            UpdateSellButton();
            if (onBuyItemCallback != null) onBuyItemCallback(item);
        }

        public void OnSellItem()
        {
            userProgression.itemProgression.Cheat_TryDiscardItem(item.id, 1);
            UpdateSellButton();
            if (onSellItemCallback != null) onSellItemCallback(item);
        }

        public void OnCraftItem() {
            if (onCraftItemCallback != null) onCraftItemCallback(item);
        }

        /// <summary>
        /// Relays a chosen location to the onGoToLocation callback given to Show, if any.
        /// </summary>
        public void OnGoToLocation(FindItemResult result) {
            if (onGoToLocationCallback != null) onGoToLocationCallback(result);
        }

        public void Hide()
        {
            // Hide only deactivates the object; OnDismiss also notifies the caller.
            this.gameObject.SetActive(false);
        }

        public void OnDismiss()
        {
            // activeSelf is read before Hide, so dismissing an already hidden card doesn't call
            // onHideCallback.
            bool wasShowing = base.gameObject.activeSelf;
            Hide();
            if (onHideCallback != null && wasShowing)
            {
                onHideCallback();
            }
        }
    }
}
