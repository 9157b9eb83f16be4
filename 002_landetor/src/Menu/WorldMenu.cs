/*
 * Runs the bottom navigation bar over the world map and the first-run tutorial popups shown on it.
 * Init stores the shared services and hides the menu. Show binds a WorldMap and opens the play
 * screen. Hide unbinds it. Most other methods dereference worldMap, so they need Show to have run
 * first. The ShowStore, ShowTeam, ShowPlay and ShowGuild handlers share OnSwitchScreen to restyle
 * the buttons and move activeMarker. Update calls UpdateTutorials every frame, which reads
 * ftueProgression flags to open, follow and close one popup at a time. It keeps the popup in
 * currentTutorial and its kind in tutorialState.
 */
using TeltaRex.Client.API.DataTypes;
using System.Collections.Generic;
using landetor.Assets.Source.Client.Response;
using landetor.Assets.Source.Menu;
using landetor.Client.Services;
using landetor.Game;
using landetor.Game.Loot;
using landetor.GameLogic;
using landetor.UserProgress;
using landetor.UserProgress.Data;
using UnityEngine;
using UnityEngine.UI;

namespace landetor.Menu
{
    public class WorldMenu : MonoBehaviour
    {
        public GameObject testEnvironmentIndicator;
        public Text dungeonTime;
        public Button cheatLevelButton;
        public Button resetDungeonButton;
        public Text crusadeTierText;
        public MetaTutorial locationMarkerTutorial;
        public MetaTutorial locationMarkerTutorial2;

        MenuSystems menuSystems;
        /// <summary>
        /// Set by Show and cleared by Hide. OnWorldMap treats null as "not on the map".
        /// </summary>
        [System.NonSerialized] public WorldMap worldMap;
        UserProgression userProgression;
        StandardLocations standardLocations;
        Universe universe;
        Location dungeonLocation;
        Settings settings;
        MenuSetup menuSetup;

        /// <summary>
        /// The numeric values match the indexes into activeMarkerTargets: ShowStore uses 0,
        /// ShowTeam 1, ShowPlay 2 and ShowGuild 3.
        /// </summary>
        private enum Screen { Store = 0, Team = 1, Play = 2, Guild = 3 };
        public GameObject activeMarker;
        public Button storeButton;
        public GameObject storeHighlight;
        public Button playButton;
        public GameObject playHighlight;
        public Button teamButton;
        public GameObject collectionHighlight;
        public Button guildButton;
        /// <summary>
        /// Needs at least four entries, one per Screen value, or the Show* methods throw when they
        /// move the marker.
        /// </summary>
        public List<Transform> activeMarkerTargets;

        /// <summary>
        /// Set by the first OnSwitchScreen after being on the map, and cleared by BackToWorldMap.
        /// While it is set, ShowPlay takes the player back to the map by clearing inMenus.
        /// </summary>
        bool playGoesToMap = false;
        /// <summary>
        /// True while a navigation screen covers the map. While it is true, the cheat button stays
        /// hidden.
        /// </summary>
        bool inMenus = false;
        bool inDungeon = false;
        TutorialState tutorialState = TutorialState.NotShowing;
        /// <summary>
        /// The popup in view, if any. The three fields below point to this same object while it is
        /// that kind of popup. They let cleanup code see which tutorial is being removed.
        /// </summary>
        BasicPopupContainer currentTutorial = null;
        BasicPopupContainer nextLocationTutorial = null;
        BasicPopupContainer inCollectionTutorial = null;
        BasicPopupContainer inStoreTutorial = null;

        private enum TutorialState
        {
            NotShowing = 0,
            ShowingGenericTutorial,
            ShowingDwarvenDwellingsTutorial,
            ShowingPlayHeroicLevelTutorial,
            ShowingRaidTutorial,
            ShowingNextLocationTutorial,
            ShowingRepeatBasicSkillsTutorial,
            ShowingLastLocationCompletedTutorial
        };

        /// <summary>
        /// Must run before Show, since every other method uses the services stored here. The menu
        /// and its marker start hidden.
        /// </summary>
        public void Init(MenuSystems menuSystems,
            MenuSetup menuSetup,
            UserProgression userProgression,
            Settings settings,
            StandardLocations standardLocations,
            Universe universe)
        {
            this.menuSystems = menuSystems;
            this.userProgression = userProgression;
            this.settings = settings;
            this.standardLocations = standardLocations;
            this.universe = universe;
            this.menuSetup = menuSetup;

            activeMarker.SetActive(false);
            gameObject.SetActive(false);
        }

        public void Show(WorldMap worldMap)
        {
            this.worldMap = worldMap;

            // Removing the handler before adding it keeps repeated Show calls on the same map from
            // registering OnCheatLevel twice.
            worldMap.onCheatLevel -= OnCheatLevel;
            worldMap.onCheatLevel += OnCheatLevel;

            gameObject.SetActive(true);
            playButton.GetComponent<Animator>().SetTrigger("Pressed");
            playButton.GetComponent<Animator>().SetBool("Active", true);
            UIUtils.UpdateAllRedDots(gameObject);

            // The flag is read before OnForceNavigate, because that call clears it. When a forced
            // navigation opened the team screen, the play screen is not shown over it.
            bool forceNavigate = ForceNavigation.IsForceNavigate();
            OnForceNavigate();

            if (forceNavigate == false)
            {
                // force skips the tutorial and scrolling checks, and instant skips the scroll. A
                // forced ShowPlay does not call OnShowWorld, so it is called on the next line.
                ShowPlay(true, true);
                worldMap.OnShowWorld();
            }

            if (userProgression.ftueProgression.InStoreTutorialCollectDwarf())
            {
                menuSystems.UnitProfileMenu.Show(userProgression.ftueProgression.GetStoreTutorialCollectionUnit(), null);
            }
        }

        /// <summary>
        /// Removes the popup when the menu is deactivated, so it does not stay on screen over other
        /// menus.
        /// </summary>
        public void OnDisable()
        {
            if (currentTutorial != null) {
                DestroyCurrentTutorial();
            }
        }

        /// <summary>
        /// Only on regaining focus with no modal open. Delayed loot and XP take priority, and the
        /// daily reward is tried only when nothing was shown.
        /// </summary>
        void OnApplicationFocus(bool focusStatus) {
            if (focusStatus && !menuSystems.modalManager.IsModalVisible()) {
                if (!WorldLootPresenter.TryShowDelayedLootAndXp(menuSystems, userProgression)) {
                    menuSystems.DailyRewardMenu.TryShow();
                }
            }
        }

        public bool OnWorldMap()
        {
            return worldMap != null && worldMap.gameObject.activeSelf;
        }

        public void Hide()
        {
            worldMap = null;
            gameObject.SetActive(false);
        }

        /// <summary>
        /// Closes with tracking before destroying. DestroyCurrentTutorial then clears the aliases
        /// and resets tutorialState.
        /// </summary>
        void CompleteCurrentTutorial() {
            if (currentTutorial != null) {
                currentTutorial.CloseAndTrack();
            }
            DestroyCurrentTutorial();
        }

        /// <summary>
        /// Runs every frame in a fixed order. It sets the button highlights, opens the flag-driven
        /// popups when no modal is visible, and removes popups whose flag went off. It then follows
        /// the active tutorial and, when idle, starts the next one by priority.
        /// </summary>
        void UpdateTutorials() {
            var showCollectionTutorial = userProgression.ftueProgression.InCollectionTutorial();
            var showStoreTutorial = userProgression.ftueProgression.InStoreTutorial();

            storeHighlight.SetActive(showStoreTutorial);
            collectionHighlight.SetActive(showCollectionTutorial);
            playHighlight.SetActive(userProgression.ftueProgression.BackToMap());

            if (!menuSystems.modalManager.IsModalVisible())
            {
                if (menuSystems.MainNavigationMenus.IsOnMap() || menuSystems.MainNavigationMenus.IsInStore())
                {
                    // The null check on the alias keeps the popup from being recreated every frame
                    // while the flag stays on.
                    if (showCollectionTutorial && inCollectionTutorial == null) {
                        currentTutorial = new BasicPopupContainer(Globals.Get().menuSetup.goToCollectionTutorial, menuSystems, "map_collection");
                        currentTutorial.Show();
                        inCollectionTutorial = currentTutorial;

                        tutorialState = TutorialState.ShowingGenericTutorial;
                    }
                }
                if (menuSystems.MainNavigationMenus.IsOnMap())
                {
                    // This popup has no alias, so it is only tracked through tutorialState below.
                    if (userProgression.locationProgression.ShowCompletedLastLocationMessage())
                    {
                        currentTutorial = new BasicPopupContainer(Globals.Get().menuSetup.lastLocationCompletedTutorial, menuSystems, "map_last_location_completed");
                        currentTutorial.Show();

                        tutorialState = TutorialState.ShowingLastLocationCompletedTutorial;
                    }

                    if (showStoreTutorial && inStoreTutorial == null) {
                        currentTutorial = new BasicPopupContainer(Globals.Get().menuSetup.goToStoreTutorial, menuSystems, "map_store");
                        currentTutorial.Show();
                        inStoreTutorial = currentTutorial;

                        tutorialState = TutorialState.ShowingGenericTutorial;
                    }
                }

                if (userProgression.ftueProgression.BackToMap()) {
                }
            }

            // Check need to destroy tutorial, check first so there will be no empty frames inbetween.
            if (tutorialState == TutorialState.ShowingLastLocationCompletedTutorial)
            {
                // Once the last-location popup has been closed by the player, it is cleaned up and
                // the state goes back to NotShowing.
                if (currentTutorial == null || currentTutorial.IsOpen() == false)
                {
                    DestroyCurrentTutorial();
                }
            }

            // When the collection tutorial flag turns off, its popup is destroyed. The shared
            // state is reset only if that popup was the current one, so another tutorial in view
            // is left alone.
            if (!showCollectionTutorial && inCollectionTutorial != null)
            {
                if (currentTutorial == inCollectionTutorial)
                {
                    currentTutorial = null;
                    tutorialState = TutorialState.NotShowing;
                }
                inCollectionTutorial.Destroy();
                inCollectionTutorial = null;
            }

            if (!showStoreTutorial && inStoreTutorial != null)
            {
                if (currentTutorial == inStoreTutorial)
                {
                    currentTutorial = null;
                    tutorialState = TutorialState.NotShowing;
                }
                inStoreTutorial.Destroy();
                inStoreTutorial = null;
            }

            // Keeps the popup highlight on the next location marker as the map moves. The marker's
            // world position goes through worldCamera to a viewport point (0,0 bottom-left to 1,1
            // top-right), then menuCanvas turns it into a screen position.
            if (tutorialState == TutorialState.ShowingNextLocationTutorial)
            {
                LocationMarkerHolder location = worldMap.GetNextLocationMarker();

                Vector3 p = location.locationMarker.transform.position;

                Vector2 viewportPoint = worldMap.worldCamera.WorldToViewportPoint(p);
                currentTutorial.SetHighlightPosition(menuSystems.menuCanvas.ViewportToScreenPos(viewportPoint));
            }
            else if (tutorialState == TutorialState.ShowingPlayHeroicLevelTutorial)
            {
                // The heroic tutorial ends in one of two ways. If its flag disappears, it is just
                // removed. If the pre-game menu opens, meaning the player tapped the level, it is
                // completed and marked as shown.
                if (!userProgression.ftueProgression.ShowPlayHeroicTutorial())
                {
                    DestroyCurrentTutorial();
                }
                else if (menuSystems.PreGameMenu.IsOpen())
                {
                    CompleteCurrentTutorial();
                    userProgression.ftueProgression.SetPlayHeroicTutorialShown();
                }
            }
            else if (tutorialState == TutorialState.ShowingRaidTutorial)
            {
                if (menuSystems.PreGameMenu.IsOpen())
                {
                    // Hands over to the pre-game menu's raid tutorial before closing this popup
                    // and setting the flag, so the raid tutorial does not start again.
                    menuSystems.PreGameMenu.ShowRaidLevelTutorial();
                    CompleteCurrentTutorial();
                    userProgression.ftueProgression.SetFtueProgressFlag(FtueProgressionData.Flags.RaidTutorialShown);
                }
            }
            else if (tutorialState == TutorialState.ShowingDwarvenDwellingsTutorial)
            {
                if (menuSystems.PreGameMenu.IsOpen())
                {
                    CompleteCurrentTutorial();
                    userProgression.ftueProgression.SetFirstBonusLevelTutorialShown();
                }
            }

            // A new tutorial starts only when none is showing, no modal is open and the daily
            // quest tutorial is not starting. Candidates are tried in order: bonus level, repeat
            // basic skills, heroic level, raid, then next location. Only the first match is shown.
            if (tutorialState == TutorialState.NotShowing && !menuSystems.modalManager.IsModalVisible() && !userProgression.ftueProgression.DailyQuestTutorialStart())
            {
                if (userProgression.ftueProgression.ShowFirstBonusLevelTutorial())
                {    
                    currentTutorial = new BasicPopupContainer(menuSetup.bonusLevelTutorial1, menuSystems, "map_dwarven_dwellings1");
                    tutorialState = TutorialState.ShowingDwarvenDwellingsTutorial;

                    // A two-step tutorial. Closing the first popup opens the second one, moves the
                    // map to the dwarven dwellings location and highlights its marker. The state
                    // stays the same, so opening the pre-game menu completes it.
                    currentTutorial.Show(() => {
                        currentTutorial = new BasicPopupContainer(menuSetup.bonusLevelTutorial2, menuSystems, "map_dwarven_dwellings2");
                        tutorialState = TutorialState.ShowingDwarvenDwellingsTutorial;
                        currentTutorial.Show();
                        worldMap.Show(standardLocations.dwarvenDwellingsLocation.id, false);
                        LocationMarkerHolder markerHolder = worldMap.GetLocationMarker(standardLocations.dwarvenDwellingsLocation);
                        markerHolder.locationMarker.SetTutorialHighlighted(true);
                    });
                }
                else if (userProgression.ftueProgression.RepeatBasicSkillsTutorial())
                {
                    currentTutorial = new BasicPopupContainer(menuSetup.repeatBasicSkillsTutorial, menuSystems, "map_repeat_basic_skills");
                    // Closing this popup starts the repeat-basic-skills level through
                    // OnRepeatBasicSkillsPopupClosed.
                    currentTutorial.Show(OnRepeatBasicSkillsPopupClosed);
                    tutorialState = TutorialState.ShowingRepeatBasicSkillsTutorial;
                }
                else if (userProgression.ftueProgression.ShowPlayHeroicTutorial())
                {
                    currentTutorial = new BasicPopupContainer(menuSetup.heroicLevelTutorial, menuSystems, "map_heroic_level");
                    currentTutorial.Show();
                    tutorialState = TutorialState.ShowingPlayHeroicLevelTutorial;

                    worldMap.Show(standardLocations.heroicTutorialLocation.id, true);

                    var markerHolder = worldMap.GetLocationMarker(standardLocations.heroicTutorialLocation);
                    markerHolder.locationMarker.SetTutorialHighlighted(true);
                 }
                else if (userProgression.ftueProgression.ShowRaidTutorial(out Location raidLocation))
                {
                    currentTutorial = new BasicPopupContainer(menuSetup.raidTutorial, menuSystems, "map_raid_tutorial");
                    currentTutorial.Show();
                    tutorialState = TutorialState.ShowingRaidTutorial;
                    worldMap.Show(raidLocation.id, true);

                    var markerHolder = worldMap.GetLocationMarker(raidLocation);
                    markerHolder.locationMarker.SetTutorialHighlighted(true);
                }
                else
                {
                    // A result of 1 picks locationMarkerTutorial. Any other positive value picks
                    // locationMarkerTutorial2, and 0 or less shows nothing. The popup is also held
                    // back while the map follows the dragon or when no next marker is found.
                    var tutorialLevel = userProgression.ftueProgression.ShowNextLocationMarkerTutorial();
                    if (currentTutorial == null && tutorialLevel > 0 && !worldMap.FollowingDragon())
                    {
                        LocationMarkerHolder nextLocation = worldMap.GetNextLocationMarker();
                        if (nextLocation)
                        {
                            var locationMarkerTutorial = tutorialLevel == 1 ? this.locationMarkerTutorial : this.locationMarkerTutorial2;
                            currentTutorial = new BasicPopupContainer(locationMarkerTutorial, menuSystems, "map_next_location_tutorial");
                            currentTutorial.Show();
                            nextLocationTutorial = currentTutorial;

                            nextLocation.locationMarker.SetTutorialHighlighted(true);
                            tutorialState = TutorialState.ShowingNextLocationTutorial;
                        }
                    }                    
                }
            }
            else if (tutorialState == TutorialState.ShowingRepeatBasicSkillsTutorial)
            {
                if (userProgression.ftueProgression.RepeatBasicSkillsTutorial() == false)
                {
                    DestroyCurrentTutorial();
                }
            }
            else if (tutorialState == TutorialState.ShowingNextLocationTutorial)
            {
                // Following the dragon removes the popup and resets the state.
                if (worldMap.FollowingDragon())
                {
                    DestroyCurrentTutorial();
                }
                // While the pre-game menu is open, the popup is hidden and nextLocationTutorial is
                // cleared to record that. After the menu closes, the same popup is shown again and
                // the alias is restored. If the popup is gone by then, the state returns to
                // NotShowing.
                if (menuSystems.PreGameMenu.gameObject.activeSelf)
                {
                    if (nextLocationTutorial != null)
                    {
                        currentTutorial.Hide();
                        nextLocationTutorial = null;
                    }
                }
                else if (nextLocationTutorial == null)
                {
                    if (currentTutorial == null)
                    {
                        tutorialState = TutorialState.NotShowing;
                    }
                    else
                    {
                        currentTutorial.Show();
                        nextLocationTutorial = currentTutorial;
                    }
                }
            }
        }

        public void Update()
        {
            // The cheat button appears only in cheat mode and only when no navigation screen
            // covers the map.
            cheatLevelButton.gameObject.SetActive(settings.IsCheatMode() && !inMenus);
            testEnvironmentIndicator.SetActive(false);
            UpdateTutorials();
        }

        /// <summary>
        /// A null location means the map is outside any dungeon. That hides the dungeon timer, the
        /// crusade tier and the reset button. The tier text appears only for crusade dungeons, e.g.
        /// "Tier 3".
        /// </summary>
        public void UpdateWorld(Location dungeonLocation)
        {
            this.dungeonLocation = dungeonLocation;
            inDungeon = dungeonLocation != null;
            dungeonTime.gameObject.SetActive(inDungeon);

            bool showCrusadeTier = false;
            if (inDungeon && dungeonLocation.crusade) {
                showCrusadeTier = true;
                crusadeTierText.text = "Tier " + userProgression.heroProgression.GetHeroProgress().crusadeTier;
            }
            crusadeTierText.gameObject.SetActive(showCrusadeTier);

            resetDungeonButton.gameObject.SetActive(inDungeon && settings.IsCheatMode());
        }

        public void ShowGuild() {
            // The guild is blocked during the collection, store and back-to-map tutorial steps,
            // and while the navigation is scrolling.
            var show = !userProgression.ftueProgression.InCollectionTutorial() && !userProgression.ftueProgression.BackToMap() && 
                !userProgression.ftueProgression.InStoreTutorial() && !menuSystems.MainNavigationMenus.IsScrolling();
            if (show) {
                OnSwitchScreen(Screen.Guild);
                menuSystems.MainNavigationMenus.ToGuild();
                iTween.MoveTo(activeMarker, this.activeMarkerTargets[3].position, .5f);
            }
        }

        /// <summary>
        /// Starts the repeat-basic-skills location at Easy. The lineup is built from the experiment
        /// level's player unit colors, and any forced units are merged in. Only a successful
        /// response passes the round id and seeds to worldMap.OnPlay.
        /// </summary>
        void OnRepeatBasicSkillsPopupClosed()
        {
            CompleteCurrentTutorial();

            Location location = universe.standardLocations.repeatBasicSkillsLocation;
            List<UnitType> lineup = userProgression.unitProgression.GetUnitLineup(location.GetExperimentLevel().playerUnitColors);
            if (location.GetExperimentLevel().forcedUnitsInLineup != null)
            {
                UnitProgression.MergeLineups(lineup, location.GetExperimentLevel().forcedUnitsInLineup);
            }
            userProgression.locationProgression.StartLocation(location, lineup, Difficulty.Easy, (StartLocationResponse startLocationResponse, GameEventFailure failure) =>
            {
                // A failed request gives no response, so the level is not started.
                if (startLocationResponse == null)
                {
                    return;
                }
                worldMap.OnPlay(location, Difficulty.Easy, lineup, startLocationResponse.gameRoundId, startLocationResponse.startGameSeeds);
            }, false);
        }

        /// <summary>
        /// The current screen's button is set Active and made non-interactable, so it cannot be
        /// pressed again. Leaving the map for the first time switches the play menu to overlay mode
        /// and marks that Play should return to the map.
        /// </summary>
        void OnSwitchScreen(Screen screen)
        {
            storeButton.GetComponent<Animator>().SetBool("Active", screen == Screen.Store);
            teamButton.GetComponent<Animator>().SetBool("Active", screen == Screen.Team);
            playButton.GetComponent<Animator>().SetBool("Active", screen == Screen.Play);
            guildButton.GetComponent<Animator>().SetBool("Active", screen == Screen.Guild);

            storeButton.interactable = screen != Screen.Store;
            teamButton.interactable = screen != Screen.Team;
            playButton.interactable = screen != Screen.Play;
            guildButton.interactable = screen != Screen.Guild;

            if (!inMenus)
            {
                playGoesToMap = true;
                menuSystems.MainNavigationMenus.playMenu.SetDisplayMode(PlayMenu.DisplayMode.WorldMenuOverlay);
            }
            inMenus = true;
            activeMarker.SetActive(true);
        }

        public void ShowStore()
        {
            // During the store tutorial, pressing Store completes whichever popup is current. Its
            // alias is cleared first.
            if (userProgression.ftueProgression.InStoreTutorial() && currentTutorial != null) {
                if (inCollectionTutorial == currentTutorial) {
                    inCollectionTutorial = null;
                } else if (inStoreTutorial == currentTutorial) {
                    inStoreTutorial = null;
                }
                CompleteCurrentTutorial();
            }

            // Store stays reachable during the store tutorial, but not during the collection or
            // back-to-map steps.
            var show = !userProgression.ftueProgression.InCollectionTutorial() && 
                       !userProgression.ftueProgression.BackToMap() && !menuSystems.MainNavigationMenus.IsScrolling();
            if (show)
            {
                OnSwitchScreen(Screen.Store);
                menuSystems.MainNavigationMenus.ToStore();
                iTween.MoveTo(activeMarker, this.activeMarkerTargets[0].position, .5f);
            }
        }

        public void ShowTeam() {
            ShowTeam(null);
        }

        public void ShowTeam(UnitType directlyType)
        {
            // Mirrors ShowStore. During the collection tutorial, pressing Team completes the
            // current popup.
            if (userProgression.ftueProgression.InCollectionTutorial() && currentTutorial != null) {
                if (inCollectionTutorial == currentTutorial) {
                    inCollectionTutorial = null;
                } else if (inStoreTutorial == currentTutorial) {
                    inStoreTutorial = null;
                }
                CompleteCurrentTutorial();
            }

            var show = !userProgression.ftueProgression.BackToMap() && !userProgression.ftueProgression.InStoreTutorial() && 
                                                        !menuSystems.MainNavigationMenus.IsScrolling();
            if (show)
            {
                OnSwitchScreen(Screen.Team);
                menuSystems.MainNavigationMenus.ToTeam(directlyType);
                iTween.MoveTo(activeMarker, this.activeMarkerTargets[1].position, .5f);
            }
        }

        public void ShowPlay() {
            ShowPlay(false, false);
        }

        public void ShowPlay(bool force, bool instant)
        {
            // Play is blocked by the collection and store tutorials but allowed during
            // back-to-map, which this call then clears. force skips all checks.
            var show = !userProgression.ftueProgression.InCollectionTutorial() && !userProgression.ftueProgression.InStoreTutorial() && 
                                                        !menuSystems.MainNavigationMenus.IsScrolling();
            if (show || force) {
                OnSwitchScreen(Screen.Play);
                menuSystems.MainNavigationMenus.ToPlay(instant);
                iTween.MoveTo(activeMarker, this.activeMarkerTargets[2].position, .5f);
                if (userProgression.ftueProgression.BackToMap()) {
                    userProgression.ftueProgression.SetNavigateBackToMap(false);
                }
                // Returns to the map view only when the menus were entered from the map. After
                // BackToWorldMap this stays false, so inMenus stays true and the play menu keeps
                // its own mode.
                if (this.playGoesToMap) {
                    this.inMenus = false;
                }
                // Forced calls skip OnShowWorld, so callers such as Show call it themselves.
                if (!force) {
                    worldMap.OnShowWorld();
                }
            }
        }

        public void OnCheatButton()
        {
            worldMap.CheatLevel(true);
        }

        /// <summary>
        /// Calls Destroy on currentTutorial, so it must be set. Every alias that points to it is
        /// cleared, so no reference to the destroyed popup remains.
        /// </summary>
        void DestroyCurrentTutorial()
        {
            nextLocationTutorial = null;
            if (currentTutorial == inStoreTutorial) {
                inStoreTutorial = null;
            }
            if (currentTutorial == inCollectionTutorial) {
                inCollectionTutorial = null;
            }
            currentTutorial.Destroy();
            currentTutorial = null;
            tutorialState = TutorialState.NotShowing;
        }

        /// <summary>
        /// Cheating past a level counts as finishing the tutorial in view. The matching progress
        /// flag is set so the tutorial does not start again, then the popup is removed.
        /// </summary>
        public void OnCheatLevel()
        {
            if (tutorialState == TutorialState.ShowingPlayHeroicLevelTutorial)
            {
                userProgression.ftueProgression.SetFtueProgressFlag(FtueProgressionData.Flags.HeroicLevelPlayed);
            }
            else if (tutorialState == TutorialState.ShowingDwarvenDwellingsTutorial)
            {
                userProgression.ftueProgression.SetFtueProgressFlag(FtueProgressionData.Flags.CrystalCavernsReached);
            }
            else if (tutorialState == TutorialState.ShowingRaidTutorial)
            {
                userProgression.ftueProgression.SetFtueProgressFlag(FtueProgressionData.Flags.RaidTutorialShown);
            }

            if (currentTutorial != null)
            {
                DestroyCurrentTutorial();
            }
        }

        public void BackToWorldMap()
        {
            // Inside a dungeon, this leaves the dungeon. Otherwise it opens the play menu in its
            // own mode rather than as an overlay, and keeps inMenus set.
            if (inDungeon)
            {
                worldMap.BackToWorldFromDungeon();
                inDungeon = false;
            }
            else
            {
                inMenus = true;
                playGoesToMap = false;
                menuSystems.MainNavigationMenus.playMenu.SetDisplayMode(PlayMenu.DisplayMode.PlayMenu);
                ShowPlay();           
            }
        }

        public void ResetDungeon()
        {
            // Resets the dungeon stored by the last UpdateWorld call, but only after the player
            // confirms with OK.
            menuSystems.MessagePopup.Show("Do you want to reset the dungeon?", true, () => {
                userProgression.locationProgression.ResetDungeon(dungeonLocation);
                BackToWorldMap();
            }, null, true, "OK", "CANCEL");
        }

        /// <summary>
        /// With a location, the map focuses it and, when asked, starts the level. With no location,
        /// it only shows the map.
        /// </summary>
        public void ToMap(Location location = null, bool openPreGameMenu = false)
        {
            inMenus = false;
            menuSystems.MainNavigationMenus.ToMap();

            if (location)
            {
                worldMap.FocusLocation(location.id);

                if (openPreGameMenu)
                {
                    worldMap.StartLevel(location);
                }
            }

            worldMap.OnShowWorld();
        }

        /// <summary>
        /// The map is revealed and inMenus cleared only when showMap is true. Otherwise the level
        /// is started behind the current screen.
        /// </summary>
        public void ToPreGameMenu(Location location, Difficulty difficulty, bool showMap)
        {
            if (location)
            {
                worldMap.FocusLocation(location.id);
                worldMap.StartLevel(location, difficulty);
            }

            if (showMap)
            {
                inMenus = false;
                menuSystems.MainNavigationMenus.ToMap();               
                worldMap.OnShowWorld();
            }
        }

        public void OnForceNavigate() {
            // The collection menu and the unit profile both lead to the team screen, and the unit
            // profile passes its unit type. The navigation is cleared in every case, so it runs
            // only once.
            if (ForceNavigation.menu == typeof(CollectionMenu)) {
                this.ShowTeam();
            } else if (ForceNavigation.menu == typeof(UnitProfileMenu)) {
                this.ShowTeam(ForceNavigation.unitType);
            } else if (ForceNavigation.menu == typeof(CrafterMenu)) {

            } else if (ForceNavigation.menu == typeof(HeroProfileMenu)) {
                
            }
            ForceNavigation.Clear();
        }

        public bool IsShowingNextLocationTutorial()
        {
            return tutorialState == TutorialState.ShowingNextLocationTutorial;
        }
    }
}
