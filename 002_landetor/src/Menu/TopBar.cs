/*
 * Drives the menu's top bar: currency and raid ticket labels, the energy bar, the hero XP circle,
 * the quest and hero buttons, the gold and energy purchase panels, and the first-time tutorial
 * popups anchored to the bar. Init must run first because it stores the menu, progression and
 * universe references that every later method reads; it also deactivates the object, so Update
 * only starts polling once Show or SlideIn activates it. While active, Update re-reads progression
 * every frame, writes labels only when a value changes, and opens at most one tutorial popup at a
 * time, tracked in tutorialPopup. SlideIn and SlideOut animate the bar from and to a point above
 * its resting position and hold isTransitioning while they run.
 */
using TeltaRex.Core.Logging;

using System.Collections;
using landetor.UserProgress;
using UnityEngine;

namespace landetor.Menu
{
    public class TopBar : MonoBehaviour
    {
        public EnergyBar energyBar;                     // EnergyBar instance at top left
        public HeroXpCircle heroXpCircle;               // HeroXpCircle instance at top left

        public UnityEngine.UI.Text goldText;    // Instance of 'gold' label at top left
        public UnityEngine.UI.Text gemsText;    // Instance of 'diamond' label at top left
        public UnityEngine.UI.Text raidTicketsText;    // Instance of 'raid token' label at top left

        public UnityEngine.UI.Button questButton;
        public GameObject questHighlight;

        public UnityEngine.UI.Button heroButton;
        public GameObject heroHighlight;

        public GameObject purchaseGoldRoot;
        public UnityEngine.UI.Button purchaseGoldButton;
        public UnityEngine.UI.Text purchaseGoldAmountText;
        public UnityEngine.UI.Text purchaseGoldGemsCostText;

        public GameObject purchaseEnergyRoot;
        public UnityEngine.UI.Button purchaseEnergyButton;
        public UnityEngine.UI.Text purchaseEnergyAmountText;
        public UnityEngine.UI.Text purchaseEnergyGemsCostText;

        /// <summary>
        /// Covers the bar while input is disabled; SetInputEnabled activates it on false and
        /// deactivates it on true.
        /// </summary>
        public Transform inputBlocker;

        private landetor.UserProgress.UserProgression userProgression;
        private MenuSystems menuSystems;
        private landetor.Game.Universe universe;
        private WorldMap worldMap;
        private MenuSetup menuSetup;

        /// <summary>
        /// Non-null while a tutorial popup is open; Update opens no new popup until HideTutorial
        /// closes this one and clears the field.
        /// </summary>
        private landetor.Assets.Source.Menu.BasicPopupContainer tutorialPopup;

        /// <summary>
        /// Resting position captured in Init; both slide animations move relative to it, and
        /// SlideOut returns the bar to it after hiding.
        /// </summary>
        private Vector3 originalPosition;
        /// <summary>
        /// True from the start of SlideIn or SlideOut until its coroutine finishes; OnDisable
        /// checks it.
        /// </summary>
        private bool isTransitioning = false;

        /// <summary>
        /// Last values written to the labels; starting at -1 makes the first Update write the text
        /// for any amount other than -1.
        /// </summary>
        private int gold = -1;
        private int diamonds = -1;
        private int raidTickets = -1;

        /**
         * Called before the topbar is used, this passes us some references.
         */
        public void Init(MenuSystems menuSystems, MenuSetup menuSetup, 
                landetor.UserProgress.UserProgression userProgression,
                landetor.Game.Universe universe)
        {
            // Store the references before Hide and the rest of setup, since later calls on this
            // bar use them.
            this.menuSystems = menuSystems;
            this.userProgression = userProgression;
            this.universe = universe;
            this.menuSetup = menuSetup;

            // Deactivating here also triggers OnDisable, which logs nothing because no transition
            // has started yet.
            Hide();

            energyBar.Init(userProgression);
            // Taken after the bar is placed in the scene, so slides always return to this point.
            originalPosition = transform.position;
        }

        public void Show(WorldMap worldMap)
        {
            // Kept for InstantiateTutorialPopup, which subscribes to and unsubscribes from this
            // map's onCheatLevel event.
            this.worldMap = worldMap;
            // Closes any popup left open from an earlier Show before the bar becomes visible
            // again.
            HideTutorial();

            gameObject.SetActive(true);

            // Label shows the amount of the first guaranteed loot reward of the gold product, and
            // the next line its gem cost.
            purchaseGoldAmountText.text = universe.products.goldFromGems.content.lootReward.guaranteed[0].amount.ToString();
            purchaseGoldGemsCostText.text = universe.products.goldFromGems.cost.hc.ToString();

            // The energy refill always fills to maximum, so the amount label is a fixed word
            // rather than a number.
            purchaseEnergyAmountText.text = "Full";
            purchaseEnergyGemsCostText.text = universe.products.refillEnergy.cost.hc.ToString();
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }

        /// <summary>
        /// Opens a tutorial popup and attaches onCheatLevel to the world map for as long as it is
        /// open; the close callback passed to Show detaches the same handler. Show must have run
        /// first so worldMap is set.
        /// </summary>
        void InstantiateTutorialPopup(landetor.GameLogic.MetaTutorial metaTutorial, 
                Transform clickHintTransform, 
                string tutorialDialogId,
                VoidFunction onCheatLevel = null)
        {
            worldMap.onCheatLevel += onCheatLevel;

            // Stored in tutorialPopup, which blocks Update from opening another popup until
            // HideTutorial clears it.
            tutorialPopup = new landetor.Assets.Source.Menu.BasicPopupContainer(metaTutorial, 
                menuSystems, 
                tutorialDialogId);

            tutorialPopup.Show(delegate {
                    worldMap.onCheatLevel -= onCheatLevel;
                });
        }

        /**
         * Queries whatever logic is sufficient to populate the fields.
         */
        public void Update()
        {
            // Highlight the buttons if they should be causing attention
            questHighlight.SetActive(
                    userProgression.ftueProgression.DailyQuestTutorialStart() ||
                    userProgression.ftueProgression.DailyQuestTutorialClaimTime() ||
                    menuSystems.QuestMenu.ShouldHighlightQuestButton());

            // The quest button also glows when the quest menu asks for it, but the hero button
            // glows only during the spell equip tutorial.
            heroHighlight.SetActive(userProgression.ftueProgression.HeroSpellEquipTutorial());

            // Popups open only when none is open and no modal is visible, which keeps a popup from
            // stacking over a dialog.
            if (tutorialPopup == null && !menuSystems.modalManager.IsModalVisible())
            {
                // The else-if chain sets priority: daily quest start, then daily quest claim, then
                // hero spell equip, and only the first true one opens per frame.
                if (menuSystems.WorldMenu.OnWorldMap())
                {
                    // A few tutorials at top bar in the first stage

                    // Daily quests tutorial
                    if (userProgression.ftueProgression.DailyQuestTutorialStart())
                    {
                        // HideTutorial is passed as the cheat-level handler, so skipping a level
                        // through the cheat closes this popup.
                        InstantiateTutorialPopup(menuSetup.dailyQuestStartTutorial,
                                questButton.transform,
                                "top_bar_daily_quest_start",
                                HideTutorial);
                    }
                    else if (userProgression.ftueProgression.DailyQuestTutorialClaimTime())
                    {
                        InstantiateTutorialPopup(menuSetup.dailyQuestClaimTutorial,
                                questButton.transform,
                                "top_bar_daily_quest_claim",
                                HideTutorial);
                    }
                    // Hero spell equip tutorial
                    else if (userProgression.ftueProgression.HeroSpellEquipTutorial())
                    {
                        InstantiateTutorialPopup(menuSetup.heroSpellEquipTutorial,
                                heroButton.transform, 
                                "top_bar_hero_spell_equip",
                                delegate {
                                // Records the shown flag before closing the popup; the flag is
                                // written on each invocation of this handler.
                                userProgression.ftueProgression.SetFtueProgressFlag(
                                        UserProgress.Data.FtueProgressionData.Flags.HeroSpellEquipTutorialShown);
                                HideTutorial();
                                });
                    }
                }

                // Escape closes the energy purchase panel only under the same no-popup, no-modal
                // condition as the tutorials.
                if (Input.GetKeyDown(KeyCode.Escape) && purchaseEnergyRoot.activeSelf)
                {
                    purchaseEnergyRoot.SetActive(false);
                }
            }

            bool goldIsPurchasable = userProgression.productProgression.CanPurchaseProduct(
                    universe.products.goldFromGems, false);

            bool energyIsPurchasable = userProgression.productProgression.CanPurchaseProduct(
                    universe.products.refillEnergy, false);

            // Assigning only on change avoids re-setting the button state every frame.
            if (purchaseGoldButton.interactable != goldIsPurchasable)
            {
                purchaseGoldButton.interactable = goldIsPurchasable;
            };

            if (purchaseEnergyButton.interactable != energyIsPurchasable)
            {
                purchaseEnergyButton.interactable = energyIsPurchasable;
            };

            // Each currency is re-read every frame; the label text is rebuilt only when the amount
            // differs from the cached value.
            int newGold = userProgression.itemProgression.GetAmountOf(universe.standardItems.goldItem.id);
            if (gold != newGold)
            {
                gold = newGold;
                goldText.text = newGold.ToString();
            }

            int newDiamonds = userProgression.itemProgression.GetAmountOf(universe.standardItems.hcItem.id);
            if (diamonds != newDiamonds)
            {
                diamonds = newDiamonds;
                gemsText.text = newDiamonds.ToString();
            }

            int newRaidTickets = userProgression.itemProgression.GetAmountOf(universe.standardItems.raidTicketItem.id);
            if(raidTickets != newRaidTickets)
            {
                raidTickets = newRaidTickets;
                raidTicketsText.text = newRaidTickets.ToString();
            }

            // Converts total XP into progress within the current level: with a table value of 300
            // for this level, 450 total XP and a max of 600, the circle gets 150 of 300.
            int playerLevel = userProgression.heroProgression.GetPlayerLevel();
            int playerLevelXp = landetor.Globals.Get().universe.playerLevelXpTable.data.GetXp(playerLevel);
            int playerCurrXp = userProgression.heroProgression.GetPlayerXp() - playerLevelXp;
            int playerNextXp = userProgression.heroProgression.GetPlayerMaxXp() - playerLevelXp;
            
            heroXpCircle.SetOldXp(playerCurrXp, playerNextXp);
            heroXpCircle.SetXp(playerCurrXp, playerNextXp);
            heroXpCircle.SetLevel(playerLevel);

        }

        /// <summary>
        /// Hides the settings and hero profile menus, opens quests and closes any open tutorial
        /// popup.
        /// </summary>
        public void OnQuestsButton()
        {
            menuSystems.SettingsMenu.Hide();
            menuSystems.HeroProfileMenu.Hide();
            menuSystems.QuestMenu.Show();
            HideTutorial();
        }

        /// <summary>
        /// CloseAndTrack runs once per popup; clearing the field afterwards lets Update open the
        /// next tutorial.
        /// </summary>
        private void HideTutorial()
        {
            if (tutorialPopup != null)
            {
                tutorialPopup.CloseAndTrack();
                tutorialPopup = null;
            }
        }

        /// <summary>
        /// Hides the quest, hero profile and bounty menus before opening settings; any tutorial
        /// popup stays open.
        /// </summary>
        public void OnSettingsButton()
        {
            menuSystems.QuestMenu.Hide();
            menuSystems.HeroProfileMenu.Hide();
            menuSystems.BountyMenu.Hide();
            menuSystems.SettingsMenu.Open();
        }

        public void OnAlviraButton()
        {
            menuSystems.SettingsMenu.Hide();
            menuSystems.QuestMenu.Hide();
            menuSystems.HeroProfileMenu.Show();
            menuSystems.BountyMenu.Hide();
            HideTutorial();
        }

        public void OnBountyButton()
        {
            menuSystems.SettingsMenu.Hide();
            menuSystems.QuestMenu.Hide();
            menuSystems.HeroProfileMenu.Hide();
            menuSystems.BountyMenu.Show();
            HideTutorial();
        }

        public void OnGoldGroup()
        {
            menuSystems.WorldMenu.ShowStore();
        }

        public void OnEnergyGroup()
        {
            purchaseEnergyRoot.SetActive(true);
        }

        /// <summary>
        /// Buys gold with gems when affordable; otherwise shows a notification with the product's
        /// cost string instead of purchasing.
        /// </summary>
        public void BuyGold()
        {
            Products.Product products = universe.products.goldFromGems;
            if (userProgression.productProgression.CanAffordProduct(products))
            {
                userProgression.productProgression.PurchaseProduct(products,
                        ProductProgression.PurchaseContext.TopBar);
            }
            else
            {
                menuSystems.NotificationView.ShowNotification(
                        "Not enough currency",
                        "Cost " + products.cost.GetCostString(),
                        5);
            }
        }

        public void BuyEnergy()
        {
            // A full or overfilled energy bar is rejected before the affordability check, so no
            // refill is bought that would add nothing.
            if (userProgression.energyProgression.HasMaxEnergyOrMore())
            {
                menuSystems.NotificationView.ShowNotification("Refill energy", "Energy is already full", 5);
                return;
            }

            Products.Product product = universe.products.refillEnergy;
            if (userProgression.productProgression.CanAffordProduct(product))
            {
                userProgression.productProgression.PurchaseProduct(product, 
                    ProductProgression.PurchaseContext.TopBar);
            }
            else
            {
                menuSystems.NotificationView.ShowNotification(
                    "Not enough currency to refill energy",
                    "Refill energy costs " + product.cost.GetCostString() + ".",
                    5);
            }
        }

        /********************
         * Animations
         ********************/

        public void SlideIn()
        {
            // Set before activation so IsTransitioning reports true from the moment the slide is
            // requested.
            isTransitioning = true;

            gameObject.SetActive(true);
            StartCoroutine(SlideInSequence());
        }

        private IEnumerator SlideInSequence()
        {
            Vector3 startPosition = originalPosition;
            // The bar starts 5 world units above its resting point and tweens down for 0.4 s; the
            // 0.45 s wait lets the tween finish before the flag clears.
            startPosition.y += 5;
            transform.position = startPosition;

            iTween.MoveTo(gameObject, originalPosition, 0.4f);
            yield return new WaitForSeconds(0.45f);

            isTransitioning = false;
        }

        public void SlideOut()
        {
            isTransitioning = true;

            StartCoroutine(SlideOutSequence());
        }

        /// <summary>
        /// Tweens the bar 5 units up, then after the wait snaps it back to originalPosition while
        /// inactive, so the next SlideIn or Show starts from the resting point.
        /// </summary>
        private IEnumerator SlideOutSequence()
        {
            Vector3 stopPosition = originalPosition;
            stopPosition.y += 5;
            iTween.MoveTo(gameObject, stopPosition, 0.4f);
            yield return new WaitForSeconds(0.45f);

            transform.position = originalPosition;
            // The flag is cleared before deactivation, so the OnDisable this triggers logs no
            // error.
            isTransitioning = false;
            gameObject.SetActive(false);
        }

        public void SetInputEnabled(bool enabled)
        {
            inputBlocker.gameObject.SetActive(!enabled);
        }
        
        public bool IsTransitioning()
        {
            return isTransitioning;
        }

        /// <summary>
        /// Unity stops coroutines on deactivation, so disabling mid-slide skips the step that
        /// clears isTransitioning and restores the position.
        /// </summary>
        private void OnDisable()
        {
            if (IsTransitioning())
            {
                SPLogger.LogError("TopBar was disabled during a transition, transitions will not complete.");
            }
        }

    }
}
