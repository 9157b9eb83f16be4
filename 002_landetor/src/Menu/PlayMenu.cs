/*
 * A menu with two display modes: the full play menu, with entries for campaign, crystal caverns,
 * bounties and the frost dragon, or a world-menu overlay. Init finds the LocationMarkerHolder
 * inside each of the two marker objects, sets them up once and starts in overlay mode. While in
 * PlayMenu mode, Update re-runs marker setup every frame and enables each button only when its
 * location is unlocked. The navigation methods hand off to the WorldMenu or the bounty menu.
 */
using UnityEngine;
using UnityEngine.UI;
using landetor.Common;
using landetor.Game;
using static landetor.Client.Services.PlayerProfileService;
using System.Collections.Generic;

namespace landetor.Menu
{
    public class PlayMenu : MainNavigationMenu
    {
        /// <summary>
        /// Exactly one of playMenuContent and worldMenuOverlay is active, matching the current
        /// mode.
        /// </summary>
        public enum DisplayMode
        {
            PlayMenu,
            WorldMenuOverlay
        }

        public GameObject crystalCavernsMarker;
        public GameObject bountiesMarker;
        public Location frostDragonLocation;
        public Button crystalCavernsButton;
        public Button bountiesButton;
        public Button frostDragonButton;
        public Transform playMenuContent;
        public Transform worldMenuOverlay;

        private WorldMenu worldMenu;
        private LocationMarkerHolder ccMarker;
        private LocationMarkerHolder bMarker;
        private landetor.UserProgress.UserProgression userProgression;
        private Universe universe;
        private DisplayMode displayMode;
        private Settings settings;
        private MenuSystems menuSystems;

        public void Init(WorldMenu worldMenu, landetor.UserProgress.UserProgression userProgression, Universe universe, Settings settings, MenuSystems menuSystems)
        {
            this.worldMenu = worldMenu;
            this.userProgression = userProgression;
            this.universe = universe;
            this.settings = settings;
            this.menuSystems = menuSystems;

            // The true argument includes inactive children, so the holders are found even if the
            // markers are hidden during Init.
            ccMarker = crystalCavernsMarker.GetComponentInChildren<LocationMarkerHolder>(true);
            bMarker = bountiesMarker.GetComponentInChildren<LocationMarkerHolder>(true);
            // Needs the fields assigned above, because marker setup reads userProgression,
            // universe and settings.
            UpdateMarkers();
            SetDisplayMode(DisplayMode.WorldMenuOverlay);
        }

        public void SetDisplayMode(DisplayMode displayMode)
        {
            this.displayMode = displayMode;
            playMenuContent.gameObject.SetActive(displayMode == DisplayMode.PlayMenu);
            worldMenuOverlay.gameObject.SetActive(displayMode == DisplayMode.WorldMenuOverlay);
        }

        public DisplayMode GetDisplayMode()
        {
            return displayMode;
        }

        public void Update()
        {
            if (displayMode == DisplayMode.PlayMenu)
            {
                // Markers and buttons refresh only in PlayMenu mode; in overlay mode they keep
                // their last state.
                UpdateMarkers();
                crystalCavernsButton.interactable = userProgression.locationProgression.IsLocationUnlocked(ccMarker.location);
                bountiesButton.interactable = userProgression.locationProgression.IsLocationUnlocked(bMarker.location);
                // The frost dragon button uses the serialized location, while the other two use
                // their marker's location.
                frostDragonButton.interactable = userProgression.locationProgression.IsLocationUnlocked(frostDragonLocation);
            }
        }

        private void UpdateMarkers()
        {
            // Read once, so both markers are set up with the same hero level, server time and
            // store-tutorial flag.
            var currentHeroLevel = userProgression.heroProgression.GetPlayerLevel();
            var serverTimeUtc = TeltaRex.Core.TimeManager.ServerTimeUtc();
            var inStoreTut = userProgression.ftueProgression.InStoreTutorial();

            // Both markers get identical arguments, each time a fresh default LocationColors and
            // an empty player profile list; only the holder differs.
            ccMarker.Setup(
                    true, 
                    new LocationColors(),
                    userProgression, 
                    userProgression.questProgression.GetActiveQuests(), 
                    new List<PlayerProfile>(), 
                    universe, 
                    settings.IsCheatMode(), 
                    true,
                    false,
                    currentHeroLevel,
                    serverTimeUtc,
                    inStoreTut,
                    false
            );
            // Reapplied after every Setup so that every object under the marker ends up on the
            // layer named UI.
            RenderUtil.SetLayerRecursive(crystalCavernsMarker, LayerMask.NameToLayer("UI"));

            bMarker.Setup(
                    true,
                    new LocationColors(),
                    userProgression,
                    userProgression.questProgression.GetActiveQuests(),
                    new List<PlayerProfile>(),
                    universe,
                    settings.IsCheatMode(),
                    true,
                    false,
                    currentHeroLevel,
                    serverTimeUtc,
                    inStoreTut,
                    false
            );
            RenderUtil.SetLayerRecursive(bountiesMarker, LayerMask.NameToLayer("UI"));
        }

        public void BackToWorldMap()
        {
            worldMenu.BackToWorldMap();
        }

        public void ToCampaign()
        {
            // Opens the map without a target location, then focuses the world map on the next
            // location.
            worldMenu.ToMap(null, false);
            worldMenu.worldMap.FocusNextLocation();
        }

        public void ToCrystalCaverns()
        {
            // Crystal caverns always start on Easy difficulty.
            worldMenu.ToPreGameMenu(ccMarker.location, Difficulty.Easy, false);
        }

        public void ToBounties()
        {
            menuSystems.BountyMenu.Show();
        }

        public void ToFrostDragon()
        {
            worldMenu.ToMap(frostDragonLocation, false);
        }

        /// <summary>
        /// Gaining and losing focus need no handling here.
        /// </summary>
        public override void OnFocus()
        {
        }

        public override void OnLoseFocus()
        {
        }

        /// <summary>
        /// The menu is activated just before a scroll passes over it and deactivated once it has
        /// been passed.
        /// </summary>
        public override void OnWillScrollPast()
        {
            gameObject.SetActive(true);
        }

        public override void OnScrolledPast()
        {
            gameObject.SetActive(false);
        }
    }
}
