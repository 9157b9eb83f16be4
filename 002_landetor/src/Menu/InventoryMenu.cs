/*
 * Shows the player's inventory as a modal, with an item card that opens when an entry is clicked.
 * Init builds the card once from a prefab, and Show opens the modal, refills the view and
 * dismisses any leftover card. Buy and sell on the card, and the key and gold buttons visible only
 * in cheat mode, change item amounts and then refill the view so counts stay current.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

using landetor.Common;
using landetor.Content;
using landetor.Game;
using landetor.UserProgress;

#pragma warning disable 0649

namespace landetor.Menu
{
    public class InventoryMenu : IModal
    {
        public FilteredInventoryView inventoryView;
        public Button keyButton;
        public Button goldButton;
        public Transform itemCardContainer;

        private ItemCard itemCard;
        private UserProgression userProgression;
        private Settings settings;
        private MenuSystems menuSystems;
        private StandardItems standardItems;

        public void Init(MenuSystems menuSystems, MenuSetup menuSetup, UserProgression userProgression, Settings settings, StandardItems standardItems)
        {
            this.standardItems = standardItems;
            this.menuSystems = menuSystems;
            this.userProgression = userProgression;
            this.settings = settings;

            gameObject.SetActive(false);

            // The card is created with popup false, so its own click button stays disabled.
            itemCard = RenderUtil.InstantiatePrefab<ItemCard>(menuSetup.itemCard, itemCardContainer);
            itemCard.Init(menuSetup, userProgression, false);
        }

        public void OnBackButton()
        {
            UIUtils.Hide(this);
            itemCard.Hide();
        }

        public void Start()
        {
            // Subscribing here rather than in Show keeps the handler from being added on every
            // opening.
            inventoryView.onItemClicked += OnItemClicked;
        }

        void OnItemClicked(Item item)
        {
            if (Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl))
            {
                // Cheat/debug mode: Get rid on an item
                userProgression.itemProgression.Cheat_TryDiscardItem(item.id, 1);
                // Refilling the view shows the new count.
                inventoryView.PopulateInventory();
            }
            else
            {
                // Normal mode: Show off the card
                itemCard.Show(item, null, null, null, null, (Item buyItem) =>
                {
                    // Buy -> Reselect the same item (to update the count on the card)
                    inventoryView.PopulateInventory();
                    inventoryView.Select(item);
                },
                (Item sellItem) =>
                {
                    // Sell
                    int amount = userProgression.itemProgression.GetAmountOf(sellItem.id);
                    // The amount is read after the card's sell has already discarded one, so
                    // selling the last copy gives 0 and closes the card.
                    if (amount <= 0)
                    {
                        // We just sold the last item, so no more card
                        itemCard.OnDismiss();
                    }
                    inventoryView.PopulateInventory();
                    inventoryView.Select(item);
                });
            }
        }

        public void Show()
        {
            menuSystems.modalManager.Show(this, 450, false, true, false, false);
            inventoryView.PopulateInventory();

            // The card is dismissed after opening so a card left from the previous visit doesn't
            // reappear. OnDismiss fires its hide callback only if the card was visible.
            itemCard.OnDismiss();
        }

        public void Update()
        {
            // Cheat mode is checked every frame, so toggling it shows or hides the key and gold
            // buttons immediately.
            keyButton.gameObject.SetActive(settings.IsCheatMode());
            goldButton.gameObject.SetActive(settings.IsCheatMode());

            if (Input.GetKeyDown(KeyCode.Escape))
            {
                OnBackButton();
            }
        }

        public void AddKey()
        {
            userProgression.itemProgression.Cheat_AddItem(standardItems.keyItem.id, 1);
            inventoryView.PopulateInventory();
        }

        public void AddGold()
        {
            // Adds 10000 of the gold item and 100 of the hc item in one press.
            userProgression.itemProgression.Cheat_AddItem(standardItems.goldItem.id, 10000);
            userProgression.itemProgression.Cheat_AddItem(standardItems.hcItem.id, 100);
            inventoryView.PopulateInventory();
        }
    }
}
