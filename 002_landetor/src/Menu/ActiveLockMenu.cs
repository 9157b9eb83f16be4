/*
 * Modal for a timed, lockable location. Show fills in the name and the "open for minimum N
 * minutes" text from the location's scheduler, collects the location's dungeon locations and
 * builds the loot preview grid and the unlock item grid. Every frame, Update resolves the location
 * state at server time and switches between a completed view, an unlocked view with Enter, and a
 * locked view with Unlock. Unlock asks lock progression to open the lock, and StartDungeonCallback
 * only logs any failure. Enter sends experiment levels through the PreGameMenu and other locations
 * straight to the world map, then hides.
 */
using System.Collections.Generic;
using UnityEngine;
using landetor.Content;
using landetor.Sound;
using UnityEngine.UI;
using landetor.Client.Services;
using landetor.UserProgress.Data;
using static landetor.Client.Services.GameEventService;
using landetor.UserProgress;
using landetor.Assets.Source.Client.Response;
using landetor.Game;
using landetor.Common;
using TeltaRex.Core;
using TeltaRex.Core.Logging;
using TeltaRex.Client.API.DataTypes;

namespace landetor.Menu
{
    public class ActiveLockMenu : IModal
    {
        public GameObject unlockItemGrid;
        public GameObject lootItemGrid;
        public GameObject unlockDungeonSpinner;
        public Text descriptionText;
        public Text dungeonName;

        public Button enterButton;
        public Button unlockButton;

        private MenuSetup menuSetup;
        private WorldMap worldMap;

        private Location activeLockLocation;
        private UserProgression userProgression;
        private GameServices gameServices;

        private MenuSystems menuSystems;

        private UniverseDatabase universeDatabase;

        /// <summary>
        /// Set in Show. These locations feed the loot preview and the completed check in Update.
        /// </summary>
        IEnumerable<Location> allLocationsAfterLocation;

        private bool isOpen = false;
        /// <summary>
        /// Cached by Show and reused in Update's description text; it stays empty when the location
        /// has no scheduler.
        /// </summary>
        string openForMinutes = string.Empty;

        public void Init(
            MenuSystems menuSystems,
            MenuSetup menuSetup,
            UserProgression userProgression, GameServices gameServices,
            Universe universe, UniverseDatabase universeDatabase, landetor.Sound.SoundManager soundManager)
        {
            this.menuSystems = menuSystems;
            this.menuSetup = menuSetup;
            this.userProgression = userProgression;
            this.gameServices = gameServices;
            this.universeDatabase = universeDatabase;

            gameObject.SetActive(false);
        }

        public void Show(Location activeLockLocation, WorldMap worldMap)
        {
            // A second Show while the menu is active is ignored, so the first location stays
            // shown.
            if (gameObject.activeSelf)
                return;

            this.activeLockLocation = activeLockLocation;
            this.worldMap = worldMap;

            this.isOpen = true;

            allLocationsAfterLocation = universeDatabase.locationDatabase.GetDungeonLocations(activeLockLocation);

            this.menuSystems.modalManager.Show(this, 0, forward: false);

            this.dungeonName.text = activeLockLocation.GetDisplayName();

            if (activeLockLocation != null)
            {
                openForMinutes = string.Empty;
                // The scheduler is optional. Without one, the minutes text is left empty.
                if (activeLockLocation.unlockCriteria.scheduler != null)
                    openForMinutes = activeLockLocation.unlockCriteria.scheduler.openForMinimumMinutes.ToString();
                this.descriptionText.text = "Open for minimum " + openForMinutes + " minutes";

            }

            PopulateItems();
        }

        private void PopulateItems()
        {
            // The grids are cleared first so that reopening the menu does not stack duplicate
            // icons.
            RenderUtil.DestroyChildren(unlockItemGrid);
            RenderUtil.DestroyChildren(lootItemGrid);

            PopulateLootItems();
            PopulateUnlockItems();
        }

        private void PopulateLootItems()
        {
            // One dictionary is filled by GetLootPreview for every qualifying location, so all
            // their rewards appear in a single grid.
            var lootGrid = new Dictionary<Item, int>();

            if (allLocationsAfterLocation != null)
            {
                foreach (var location in allLocationsAfterLocation)
                {
                    var experimentLevel = location.GetExperimentLevel();

                    // Only locations with an experiment level add loot. Each adds its Easy reward,
                    // together with whether Easy was completed once before.
                    if (experimentLevel)
                    {
                        bool completedPreviously = userProgression.locationProgression.HasCompletedOnce(location, Difficulty.Easy);

                        var difficultyReward = location.GetReward(Difficulty.Easy);
                        UIUtils.GetLootPreview(difficultyReward, completedPreviously, lootGrid);
                    }
                }
            }

            UIUtils.PopulateLootGrid(menuSetup, this.lootItemGrid, lootGrid, null, false, menuSystems.ItemCardPopup, true);
        }

        private void PopulateUnlockItems()
        {
            Item unlockItem = activeLockLocation.unlockCriteria.unlockedByItem;
            // At most one icon is added, and none when the lock needs no item.
            if (unlockItem != null)
            {
                var icon = RenderUtil.InstantiatePrefab<ItemIcon>(menuSetup.icon, unlockItemGrid.transform);
                icon.Init(unlockItem, menuSetup);

                // Tapping the icon opens the item card anchored to that icon's RectTransform.
                icon.AddButtonListener(() =>
                {
                    menuSystems.ItemCardPopup.Show(unlockItem, icon.GetComponent<RectTransform>());
                });
            }
        }

        public void Update()
        {
            // The state is evaluated at server time, so the countdowns follow the server clock
            // rather than the device clock.
            var locationState = userProgression.locationStateResolver.GetLocationState(activeLockLocation, TimeManager.ServerTimeUtc());

            // The spinner is shown while the event service reports an unlock in progress.
            unlockDungeonSpinner.SetActive(this.gameServices.gameEventService.IsUnlockingLock());


            // The completed view needs both every dungeon location completed and the timed state
            // Completed. It takes priority over the lock status and shows the unlock button
            // disabled.
            if (userProgression.locationStateResolver.AllLocationsCompleted(allLocationsAfterLocation) && locationState.timedLocationState == LocationStateResolver.LocationState.TimedLocationState.Completed)
            {
                if (activeLockLocation.GetExperimentLevel())
                {
                    this.descriptionText.text = "Monster event completed. \nWill reopen in " + locationState.time + ".";
                }
                else
                {
                    this.descriptionText.text = "Dungeon completed. \nWill reopen in " + locationState.time + ".";
                }
                unlockButton.interactable = false;
                enterButton.gameObject.SetActive(false);
                unlockButton.gameObject.SetActive(true);
            }
            else if (locationState.lockStatus == UserProgressionData.LockInformation.LockStatus.Unlocked)
            {
                // Unlocked: only Enter is shown.
                enterButton.interactable = true;
                enterButton.gameObject.SetActive(true);
                unlockButton.gameObject.SetActive(false);
                this.descriptionText.text = "Open for minimum " + openForMinutes + " minutes";
            }
            else if (locationState.lockStatus == UserProgressionData.LockInformation.LockStatus.Locked)
            {
                // Locked: Unlock is clickable only when the required item is owned and the event
                // service allows a dungeon unlock.
                unlockButton.interactable = CanUnlock() && this.gameServices.gameEventService.CanUnlockDungeon();
                enterButton.gameObject.SetActive(false);
                unlockButton.gameObject.SetActive(true);
                this.descriptionText.text = "Open for minimum " + openForMinutes + " minutes";
            }

            // Escape closes the menu. For any other lock status the buttons keep their previous
            // state.
            if (Input.GetKeyDown(KeyCode.Escape))
                Close();

        }

        private bool CanUnlock()
        {
            // A lock with no unlocking item can always be unlocked. Otherwise at least one copy
            // must be owned: an amount of 0 returns false.
            return activeLockLocation.unlockCriteria.unlockedByItem == null || (userProgression.itemProgression.GetAmountOf(activeLockLocation.unlockCriteria.unlockedByItem.id) > 0);
        }

        private void Hide(bool forward)
        {
            // This flag is what IsOpen reports.
            this.isOpen = false;
            UIUtils.Hide(this, forward: forward);
        }

        public void Unlock()
        {
            // StartDungeonCallback receives any failure. The PUG start below runs right after the
            // request and does not wait for it.
            userProgression.lockProgression.UnlockLock(this.activeLockLocation, StartDungeonCallback);

            if (activeLockLocation.pug)
            {
                userProgression.locationProgression.StartPug(activeLockLocation);
            }
        }

        public void Enter()
        {
            // Experiment levels open the PreGameMenu with OnPlay; other locations enter the
            // dungeon directly. The menu hides forward in both cases.
            if (activeLockLocation.GetExperimentLevel())
                this.menuSystems.PreGameMenu.Show(activeLockLocation, false, new PreGameMenu.OnPlayCallback(OnPlay));
            else
                worldMap.EnterDungeon(activeLockLocation);
            Hide(true);
        }

        private void StartDungeonCallback(GameEventFailure gameEventFailure)
        {

            // If there is a problem we will receive callback with gameEventFailure
            if (gameEventFailure != null)
            {
                // "TOO_FEW_ITEMS" gets its own warning, while other failures log their type and
                // data; neither changes the UI.
                if (gameEventFailure.failureType == "TOO_FEW_ITEMS")
                {
                    SPLogger.LogWarning("Too few items");
                }
                else
                {
                    SPLogger.LogWarning("GENERIC ERROR. " + gameEventFailure.failureType + ", " + gameEventFailure.failureData);
                }
            }
        }

        public void Close()
        {
            Hide(false);
        }

        public override bool IsOpen()
        {
            return isOpen;
        }

        private void OnPlay(Location location, Difficulty difficulty, List<UnitType> playerUnits, string gameRoundId, StartGameSeeds startGameSeeds, Bounty bounty)
        {
            // Clears the stored dungeon location before the world map starts the chosen game.
            ApplicationModel.dungeonLocation = null;
            worldMap.OnPlay(location, difficulty, playerUnits, gameRoundId, startGameSeeds, bounty);
        }
    }
}
