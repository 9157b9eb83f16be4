/*
 * Swipe-to-close modal that lists the bounties from BountyManager, one BountyElement per bounty.
 * Calling Show while the menu is open hides it instead. Otherwise Show opens the menu sliding down
 * at depth 600, switches the audio snapshot and rebuilds the list. Each frame, Update refreshes
 * the timer text, allows vertical scrolling only in cheat mode, handles Escape and hides the
 * content of rows outside the viewport. While waitForLoot is set, Update also coordinates the
 * level-up menu and delayed loot before bringing the menu back. Play goes through the PreGameMenu:
 * hiding it reopens this menu, and confirming loads the level.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;
using landetor.Game;
using landetor.Assets.Source.Client.Response;
using landetor.Content;
using landetor.UserProgress;
using landetor.Sound;
using landetor.Client;
using landetor.Common;
using landetor.UserProgress.Data;
using landetor.Assets.Source.Server;

namespace landetor.Menu
{
    public class BountyMenu : IModal
    {
        public SwipeToClose swipeToClose;
        public GameObject bountyGrid;

        public GameObject resetButton;

        public RectTransform scrollArea;
        public ScrollRect scroller;
        public GameObject bountyElementPrefab;

        public Text refreshTimeText;

        /// <summary>
        /// This depth is used when the menu is shown and when it is added back after a level-up or
        /// loot screen.
        /// </summary>
        private static readonly int modalDepth = 600; // Set modal depth for this menu specifically


        private BountyManager bountyManager;
        private UserProgression userProgression;
        private Settings settings;
        private MenuSystems menuSystems;
        private MenuSetup menuSetup;
        private Universe universe;
        private SoundManager soundManager;
        private SoundSetup soundSetup;
        private bool waitForLoot;

        private readonly List<BountyElement> bountyElements = new List<BountyElement>();

        /// <summary>
        /// Reused every frame by GetWorldCorners, which fills four corners in order bottom-left,
        /// top-left, top-right, bottom-right.
        /// </summary>
        private Vector3[] rectCornerWorker1 = new Vector3[4];
        private Vector3[] rectCornerWorker2 = new Vector3[4];

        public void Init(BountyManager bountyManager, UserProgression userProgression, Settings settings, MenuSystems menuSystems, MenuSetup menuSetup, Universe universe, SoundManager soundManager,SoundSetup soundSetup)
        {
            this.bountyManager = bountyManager;
            this.userProgression = userProgression;
            this.settings = settings;
            this.menuSystems = menuSystems;
            this.menuSetup = menuSetup;
            this.universe = universe;
            this.soundManager = soundManager;
            this.soundSetup = soundSetup;
            gameObject.SetActive(false);
        }

        /// <summary>
        /// Swiping is disabled while any row reports an active tutorial.
        /// </summary>
        bool CanSwipe()
        {
            return !TutorialActive();
        }
        

        bool TutorialActive()
        {
            for (var i = 0; i < bountyElements.Count; i++)
                if (bountyElements[i].TutorialActive())
                    return true;
            return false;
        }

        public void Show()
        {
            // Show while open acts as a toggle: it hides the menu unless a tutorial is active, and
            // never repopulates.
            if (gameObject.activeSelf)
            {
                if (!TutorialActive())
                    Hide();
                return;
            }
            swipeToClose.Open(forceFromClosed: true);
            menuSystems.modalManager.ShowDirection(this, modalDepth, true, UIUtils.Direction.Down);
            soundManager.SetMixerSnapshot(soundSetup.pregameMenuAudioMixerSnapshot);
            Populate();
        }

        public void Hide()
        {
            // Only when active: restores the map audio snapshot and drops any pending loot wait.
            if (gameObject.activeSelf)
            {
                swipeToClose.Hide();
                UIUtils.Hide(this, updateModalQ: true);
                this.waitForLoot = false;
                soundManager.SetMixerSnapshot(soundSetup.mapAudioMixerSnapshot);
            }

        }

        public void OnBackButton()
        {
            // The back button is ignored during a tutorial.
            if (TutorialActive())
                return;
            Hide();
        }

        public void Update()
        {
            // The refresh countdown comes from the bounty location's state each frame.
            var locationState = this.userProgression.locationStateResolver.GetLocationState(this.universe.standardLocations.bountyLocation);

            this.refreshTimeText.text = "Refresh in: " + locationState.time;

            // Scrolling is enabled only in cheat mode.
            scroller.vertical = settings.IsCheatMode();

            swipeToClose.SetEnabled(CanSwipe());
            if (Input.GetKeyDown(KeyCode.Escape))
                OnBackButton();


            if (waitForLoot)
            {
                // When ShowFromWorldMap returns true, this menu, the world menu and the top bar
                // are hidden. OnLevelUpComplete later brings this menu back.
                if (this.menuSystems.LevelUpMenu.ShowFromWorldMap(0, OnLevelUpComplete))
                {
                    gameObject.SetActive(false);
                    this.menuSystems.WorldMenu.gameObject.SetActive(false);
                    this.menuSystems.TopBar.gameObject.SetActive(false);
                }
                // Loot is popped only after the level-up menu closes. waitForLoot is cleared only
                // when loot is found, so polling continues each frame until then.
                if (!this.menuSystems.LevelUpMenu.IsOpen())
                {
                    var lootResult = this.userProgression.rewardInboxProgression.PopNextDelayedLoot();
                    if (lootResult != null)
                    {
                        gameObject.SetActive(false);
                        // When the loot presenter finishes, the menu comes back at its depth and
                        // the bounty navigation prompt is shown with the loot.
                        WorldLootPresenter.Show(menuSystems, lootResult, () =>
                        {
                            WorldLootPresenter.Hide(this.menuSystems);
                            gameObject.SetActive(true);
                            this.menuSystems.modalManager.Add(this, modalDepth, true);
                            this.menuSystems.NavigationPrompt.Show(this.menuSetup.bountyNavigationPromptTutorial,
                                lootResult.everything, this.menuSystems.WorldMenu.OnForceNavigate);
                        });
                        waitForLoot = false;
                    }
                }
            }

            if (bountyGrid.transform.childCount > 0)
            {
                scrollArea.GetWorldCorners(rectCornerWorker1);
                // A row counts as visible when its top edge is above the scroll area's bottom and
                // its bottom edge is below the area's top. For example, with the area at y 0 to
                // 100, a row at y -50 to -10 fails because -10 > 0 is false.
                for (int i = 0; i < bountyGrid.transform.childCount; i++)
                {
                    var child = bountyGrid.transform.GetChild(i).GetComponent<RectTransform>();
                    child.GetWorldCorners(rectCornerWorker2);

                    var element = child.GetComponent<BountyElement>();
                    element.SetShowContent(rectCornerWorker2[1].y > rectCornerWorker1[0].y && rectCornerWorker2[0].y < rectCornerWorker1[1].y);
                }
            }
        }
        
        private void AddBountyElement(BountyState bounty)
        {
            BountyElement element = RenderUtil.InstantiatePrefab<BountyElement>(bountyElementPrefab, bountyGrid.transform);
            element.Init(bounty, userProgression, settings, menuSetup, universe, menuSystems, OnPlay);
            // Tracked so the tutorial checks can poll each row; the list is cleared in Populate.
            bountyElements.Add(element);
        }

        private void OnLevelUpComplete()
        {
            gameObject.SetActive(true);
            this.menuSystems.modalManager.Add(this, modalDepth, true);
        }

        private void OnPlay(Bounty bounty)
        {
            // OnPregameHide reopens this menu if the pre-game menu is closed; this menu hides
            // meanwhile.
            this.menuSystems.PreGameMenu.Show(bounty, OnPregameHide, OnPlayCallback);
            Hide();
        }

        private void OnPlayCallback(Location location, Difficulty difficulty, List<UnitType> playerUnits, string gameRoundId, StartGameSeeds startGameSeeds, Bounty bounty)
        {
            // Stops the music and hides the world UI before loading the level with the seeds from
            // the server start data.
            this.soundManager.StopPlaying(SoundCategory.Music);

            this.menuSystems.WorldMenu.Hide();
            this.menuSystems.MainNavigationMenus.Hide();
            this.menuSystems.TopBar.Hide();

            Main.LoadLevel(location, null, difficulty, playerUnits, gameRoundId, startGameSeeds.gameplaySeed, startGameSeeds.unitLootSeed, bounty);
        }

        private void OnPregameHide()
        {
            Show();
        }

        private void Populate()
        {
            // Old rows are destroyed and the list cleared together, so destroyed rows are never
            // polled.
            RenderUtil.DestroyChildren(bountyGrid);
            bountyElements.Clear();


            List<BountyState> bounties = bountyManager.GetBounties();
            for (int i = 0; i < bounties.Count; i++)
            {
                var bounty = bounties[i];
                this.AddBountyElement(bounty);
            }
        }

        public void OnRefreshButton()
        {
            // New bounties are generated first, then the list is rebuilt from them.
            bountyManager.GenerateBounties();

            Populate();
        }
    }
}
