/*
 * Drives the scrollable world map screen: it gathers location markers from two scene containers at
 * startup, refreshes every marker's state each visible frame, and turns touches, mouse wheel,
 * pinches and keys into camera pans, zooms and taps on locations. The camera is kept inside the
 * world rectangle or, once EnterDungeon has set dungeonEntranceLocation, the dungeon rectangle,
 * and that same field decides which marker list is refreshed and hit-tested. A tap on a marker
 * leads through story quest, level-up and delayed loot popups to the pre-game menu and finally to
 * OnPlay, which loads the level. A first-time dragon sequence takes over the camera and hides the
 * menus until a movie overlay finishes, and dev builds add keyboard cheats that complete locations
 * and quests.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TeltaRex.Client.API.DataTypes;
using TeltaRex.Core;
using TeltaRex.Core.Logging;
using landetor.Assets.Source.Client.Response;
using landetor.Client.Response;
using landetor.Client.Services;
using landetor.Common;
using landetor.Content;
using landetor.Game;
using landetor.Game.Events;
using landetor.Game.Loot;
using landetor.Scripts;
using landetor.Sound;
using landetor.UserProgress;
using landetor.UserProgress.Data;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace landetor.Menu
{
    /// <summary>
    /// Awake reads every shared service from Globals.Get(), so those must exist before this
    /// component's Awake runs; later methods use the cached fields without null checks.
    /// </summary>
    public class WorldMap : MonoBehaviour
    {
        public EventSystem eventSystem;

        public Universe universe;
        public GameObject worldLocations;
        public GameObject dungeonLocations;
        public GameObject worldContainer;
        public GameObject dungeonContainer;
        public MenuSetup menuSetup;
        public Camera worldCamera;
        public LayerMask raycastableLayers;
        public LocationColors locationColors;
        /// <summary>
        /// Rect x and y are read as the minimum world x and z, with width and height extending
        /// along x and z. mapArea is used only in cheat mode, w1Area otherwise, and dungeonArea
        /// whenever a dungeon is entered.
        /// </summary>
        public Rect mapArea;
        public Rect dungeonArea;
        public Rect w1Area;
        
        public GameObject worldBossDragon;
        /// <summary>
        /// Added to the dragon's z before the camera is centred on that point, so the dragon sits
        /// off the view centre by this distance.
        /// </summary>
        public float worldBossDragonCameraOffsetZ;
        /// <summary>
        /// Seconds the camera follows the dragon; followedDragonTime counts up towards it from
        /// zero.
        /// </summary>
        public float followWorldBossDragonTime;
        float followedDragonTime;
        public Animator worldBossDragonIntroAnimator;
        /// <summary>
        /// Camera height saved when the dragon sequence begins and restored when the overlay fades
        /// away.
        /// </summary>
        float cameraStartY;

        MovieOverlay movieOverlay;

        /// <summary>
        /// Camera height used for the whole time the dragon is followed.
        /// </summary>
        public float dragonCamearaZoomY;

        /// <summary>
        /// Static, so the F11 toggle is shared by every WorldMap and outlives this instance; when
        /// false, ClampCamera does nothing and PinchToZoom never writes its corrected position.
        /// </summary>
        static bool lockScroll = true;

        public MenuSystems menuSystems { get; private set; }
        /// <summary>
        /// Maximum ray length when picking marker colliders in RayCastButtons.
        /// </summary>
        public float raycastDepth = 500;

        /// <summary>
        /// How far, in world units, the camera may sit outside the allowed band before a drag stops
        /// moving it on that axis; a drag is scaled by one minus the overshoot divided by this
        /// value.
        /// </summary>
        public float maxOutsideBoundsX = 15;
        public float maxOutsideBoundsZ = 7;
        /// <summary>
        /// Multiplier that turns an overshoot found after zooming into a scroll velocity pushing
        /// the camera back.
        /// </summary>
        public float bounceAmplitude = 25;
        public float inertiaDuration = 1;
        public float moveSensitivityX = 10;
        public float moveSensitivityY = 10;
        /// <summary>
        /// Upper and lower camera heights; the upper one is further capped by how deep the current
        /// area is.
        /// </summary>
        public float zoomOutY = 108.5f;
        public float zoomInY = 53.2f;
        public float scrollZoomSpeed = 5;
        public float pinchZoomSpeed = 1;
        public float zoomInSpeed = 5;

        // Private
        readonly List<LocationMarkerHolder> worldLocationMarkers = new List<LocationMarkerHolder>();
        readonly List<LocationMarkerHolder> dungeonLocationMarkers = new List<LocationMarkerHolder>();

        /// <summary>
        /// Filled by EnterDungeon and read only while dungeonEntranceLocation is set.
        /// </summary>
        IEnumerable<Location> allLocationsInDungeon;

        bool visible = true;

        /// <summary>
        /// Inertia in screen pixels per second left by the last drag, or a push from a zoom
        /// overshoot; SlideCamera decays it and moves the camera by it.
        /// </summary>
        Vector2 scrollVelocity = Vector2.zero;
        public VoidFunction onCheatLevel;
        UserProgression userProgression;
        /// <summary>
        /// Null on the world map. When set, the dungeon marker list, dungeonArea and the dungeon
        /// timer text are used instead of the world ones.
        /// </summary>
        Location dungeonEntranceLocation;
        UniverseDatabase universeDatabase;
        BuildSettings buildSettings;

        /// <summary>
        /// Camera height captured in Awake before any zoom, restored by ResetZoom.
        /// </summary>
        float defaultCameraZoom;

        /// <summary>
        /// Time.time of the last touch release; a new touch within doubleTapSpeed seconds of it
        /// counts as a double tap.
        /// </summary>
        float timeTouchPhaseEnded = 0;
        Settings settings;
        GameServices gameServices;
        SoundManager soundManager;
        SoundSetup soundSetup;
        /// <summary>
        /// Object under the finger when it went down; a release only counts as a tap when it hits
        /// this same object.
        /// </summary>
        GameObject touchDownGameObject;
        public float tapDistance = 50;
        readonly float doubleTapSpeed = 0.2f;

        /// <summary>
        /// Location to centre on at the next AutoFocus; set by Show.
        /// </summary>
        string focusLocationId;
        /// <summary>
        /// Cleared by Start so the first engine-driven Update runs AutoFocus exactly once.
        /// </summary>
        bool focused;

        /// <summary>
        /// Each of these popups is raised at most once per WorldMap instance.
        /// </summary>
        bool didIPopTheUniverseUpdatedPopupAlready = false;
        bool didIPopTheSyncWarningNotificationAlready = false;

        /// <summary>
        /// Used by ClampCamera, the drag code and PinchToZoom whenever no dungeon is entered.
        /// </summary>
        private Rect GetMapArea()
        {
            if (settings.IsCheatMode())
            {
                // Can return to other maps from w1, so allow the full area
                return mapArea;
            }
            
            // Can't return to other maps from w1, so only allow that area to be shown
            return w1Area;
        }

        /// <summary>
        /// Collects every LocationMarkerHolder under the container, including inactive ones, and
        /// appends them to the given list. An id already in the list is logged but the marker is
        /// still added, so lookups by id find whichever came first. The check also covers markers
        /// added earlier from another container, so when OnDrawGizmos fills one list from both
        /// containers an id used in both is reported.
        /// </summary>
        private void FindLocationMarkers(List<LocationMarkerHolder> worldLocationMarkers, GameObject locationsContainer)
        {
            var foundLocationMarkers = locationsContainer.GetComponentsInChildren<LocationMarkerHolder>(true);
            foreach (var locationMarker in foundLocationMarkers)
            {
                for (int i = 0; i < worldLocationMarkers.Count; i++)
                {
                    if (worldLocationMarkers[i].id == locationMarker.id)
                    {
                        SPLogger.LogError("Duplicate location marker id: " + locationMarker.id+" - object: "+ locationMarker.transform.parent.name);
                    }
                }
                worldLocationMarkers.Add(locationMarker);
            }
        }

        /// <summary>
        /// Caches the globals, finds the markers, reopens a dungeon whose timed state is still
        /// Started, then refreshes player profiles and marker states before drawing the path lines
        /// between world markers.
        /// </summary>
        public void Awake()
        {
            var globals = Globals.Get();
            
            settings = globals.settings;
            userProgression = globals.userProgression;
            gameServices = globals.gameServices;
            menuSystems = globals.menuSystems;
            universeDatabase = globals.universeDatabase;
            buildSettings = globals.buildSettings;
            soundManager = globals.soundManager;
            soundSetup = globals.soundSetup;
            
            // Read before any zoom so ResetZoom returns to the height set in the scene.
            defaultCameraZoom = worldCamera.transform.localPosition.y;

            if (worldLocations == null)
            {
                menuSystems.NotificationView.ShowDevErrorNotification("worldLocations IS NULL", 10);
            }

            if (dungeonLocations == null)
            {
                menuSystems.NotificationView.ShowDevErrorNotification("dungeonLocations IS NULL", 10);
            }

            if (worldLocationMarkers == null)
            {
                menuSystems.NotificationView.ShowDevErrorNotification("worldLocationMarkers IS NULL", 10);
            }

            if (dungeonLocationMarkers == null)
            {
                menuSystems.NotificationView.ShowDevErrorNotification("dungeonLocationMarkers IS NULL", 10);
            }

            FindLocationMarkers(worldLocationMarkers, worldLocations);
            FindLocationMarkers(dungeonLocationMarkers, dungeonLocations);

            Application.targetFrameRate = 60;

            // When ApplicationModel names a dungeon whose timed state at the current server time
            // is Started, the map opens inside that dungeon; any other state leaves the world map
            // showing.
            if (ApplicationModel.dungeonLocation != null)
            {
                LocationStateResolver.LocationState state =
                    userProgression.locationStateResolver.GetLocationState(ApplicationModel.dungeonLocation,
                        TimeManager.ServerTimeUtc());
                if (state.timedLocationState == LocationStateResolver.LocationState.TimedLocationState.Started)
                {
                    dungeonEntranceLocation = ApplicationModel.dungeonLocation;
                    EnterDungeon(dungeonEntranceLocation);
                }
            }

            // Profiles are updated first because UpdateLocations reads them and writes into the
            // first one.
            gameServices.playerProfileService.UpdatePlayers();
            UpdateLocations();
            // BuildPath only uses worldLocationMarkers, so the world lines are built even when a
            // dungeon was entered above.
            BuildPath();
            
            // When Loader has not started, each of its world scenes is loaded additively on top of
            // the current one.
            if (!Loader.Started())
            {
                foreach (string sceneName in Loader.worldScenes)
                {
                    UnityEngine.SceneManagement.SceneManager.LoadScene(sceneName, UnityEngine.SceneManagement.LoadSceneMode.Additive);
                }
            }
            
            // Always show these, but maybe not visible if this is not the active screen
            menuSystems.MainNavigationMenus.Show(this);
            menuSystems.TopBar.Show(this);
            menuSystems.WorldMenu.Show(this);

            GlobalEvents.RequestRedDotUpdate();
        }

        /// <summary>
        /// Sets focused before calling Update by hand so this extra pass refreshes markers and
        /// input without AutoFocus; resetting it afterwards makes the first engine-driven Update do
        /// the AutoFocus.
        /// </summary>
        public void Start()
        {
            focused = true;
            Update();
            focused = false;
            soundManager.PlayMusic(soundSetup.mapMusic);
            soundManager.SetMixerSnapshot(soundSetup.mapAudioMixerSnapshot);
        }

        /// <summary>
        /// For each world location that is not hidden, every location it requires to have been
        /// completed once gets AddLine with this location's marker. Locations without a marker in
        /// the world list are skipped. Example: if C requires A and B, the markers of A and B each
        /// receive a line to C's marker.
        /// </summary>
        private void BuildPath()
        {
            for (int i = 0; i < worldLocationMarkers.Count; i++)
            {
                LocationMarkerHolder locationMarkerHolder = worldLocationMarkers[i];

                Location location = universe.GetLocationForLocationMarker(locationMarkerHolder.id);
                if (!location || location.hidePathToThisLocation)
                {
                    continue;
                }

                foreach (Location connectedLocation in location.unlockCriteria.requiredCompletedOnceLocations)
                {
                    LocationMarkerHolder holder = GetLocationMarker(worldLocationMarkers, connectedLocation);
                    if (!holder) continue;
                    if (holder.locationMarker)
                    {
                        holder.locationMarker.AddLine(locationMarkerHolder.locationMarker);
                    }
                }
            }
        }

        /// <summary>
        /// Runs every frame while the object is active. The dev-build sync warning and the
        /// content-version popup are raised once each. SlideCamera runs before the visibility
        /// check, so inertia still settles; the marker refresh, dungeon timer, input and dragon
        /// sequence run only while visible.
        /// </summary>
        void Update()
        {
            if (!focused)
            {
                focused = true;
                AutoFocus();
            }

            // The dev notice needs a dev build and a non-empty warning string.
            var syncWarning = gameServices.SyncWarningReceived();
            if (!didIPopTheSyncWarningNotificationAlready && !string.IsNullOrEmpty(syncWarning) && buildSettings.devBuild)
            {
                didIPopTheSyncWarningNotificationAlready = true;
                menuSystems.NotificationView.ShowDevWarningNotification("A sync warning was received from the server. Let someone know. ErrorType: "+ syncWarning, 5);
            }

            if (!didIPopTheUniverseUpdatedPopupAlready && gameServices.UniverseUpdated())
            {
                didIPopTheUniverseUpdatedPopupAlready = true;
                menuSystems.MessagePopup.Show("A new content version exists on the server. To avoid syncing issues, please get the latest version of the client.", false, null, null, true, "OK", "CANCEL");
            }

            SlideCamera();

            if (visible)
            {
                HandleKeyboard();
                UpdateLocations();
                UpdateDungeon();
                menuSystems.WorldMenu.UpdateWorld(dungeonEntranceLocation);
                ProcessMouseInput();
                UpdateDragonFtue();
            }
        }

        /// <summary>
        /// Plays the first-time dragon sequence. On its first frame it hides the menus, spawns the
        /// movie overlay, saves the camera height, drops to dragonCamearaZoomY and fires the intro
        /// trigger. The camera follows the dragon until followWorldBossDragonTime; the overlay
        /// fades to black timeToBlack seconds before that, and half a second after the end, once
        /// black, it fades away while the camera returns to its old height and the next location.
        /// When the overlay reports done, the FTUE flag is stored and the menus come back.
        /// </summary>
        void UpdateDragonFtue()
        {
            if (FollowingDragon())
            {
                // True only on the frame the sequence starts, since the timer is advanced below;
                // the F key can zero it again.
                if (followedDragonTime <= 0.0001f)
                {
                    menuSystems.WorldMenu.gameObject.SetActive(false);                    
                    menuSystems.TopBar.gameObject.SetActive(false);
                    menuSystems.MainNavigationMenus.gameObject.SetActive(false);
                    movieOverlay = RenderUtil.InstantiatePrefab(menuSetup.movieOverlayPrefab, menuSystems.canvasTransform);
                    
                    var p = worldCamera.transform.localPosition;
                    cameraStartY = p.y;
                    p.y = dragonCamearaZoomY;
                    worldCamera.transform.localPosition = p;

                    worldBossDragonIntroAnimator.SetTrigger("Intro");
                }

                // The Introb bool stays true for the first second of following and turns false
                // afterwards.
                if (followedDragonTime > 1)
                {
                    worldBossDragonIntroAnimator.SetBool("Introb",false);
                }
                else
                {
                    worldBossDragonIntroAnimator.SetBool("Introb",true);
                }

                followedDragonTime += Time.deltaTime;
                // Example: with followWorldBossDragonTime 6, the camera tracks the dragon until 6
                // s; from then on the else-branch waits each frame for the overlay to report
                // IsDone.
                if (followedDragonTime < followWorldBossDragonTime)
                {
                    FocusThing(worldBossDragon, worldBossDragonCameraOffsetZ);
                }
                else if(movieOverlay.IsDone())
                {
                    // Clearing movieOverlay below makes FollowingDragon false, because the timer
                    // is already past the follow time, which re-enables map input.
                    userProgression.ftueProgression.SetFtueProgressFlag(FtueProgressionData.Flags.FollowedDragonOnMap);
                    Destroy(movieOverlay.gameObject);
                    menuSystems.WorldMenu.gameObject.SetActive(true);                    
                    menuSystems.TopBar.gameObject.SetActive(true);
                    menuSystems.MainNavigationMenus.gameObject.SetActive(true);
                    movieOverlay = null;
                }

                // Skipped on the frame the overlay was destroyed just above.
                if (movieOverlay != null)
                {
                    // Fade-away starts only once the overlay is fully black and half a second past
                    // the follow time, so the camera jump back to the normal height and the next
                    // location happens behind the black screen.
                    if (followedDragonTime >= followWorldBossDragonTime + 0.5f && movieOverlay.IsBlack())
                    {
                        movieOverlay.FadeAway();
                        var p = worldCamera.transform.localPosition;
                        p.y = cameraStartY;
                        worldCamera.transform.localPosition = p;
                        FocusNextLocation();
                    }
                    else if (followedDragonTime >= followWorldBossDragonTime - movieOverlay.timeToBlack && movieOverlay.Idling() && !movieOverlay.IsBlack())
                    {
                        // Starts the fade timeToBlack seconds before following ends so the screen
                        // reaches black around the moment following stops; the Idling and IsBlack
                        // checks limit this to an idle overlay that is not already black.
                        movieOverlay.FadeToBlack();
                    }
                }
                
            }
        }

        /// <summary>
        /// True while the FTUE asks for the dragon and the timer is short of the follow time, or
        /// for as long as the overlay exists. While it is true, map touches and zoom are ignored
        /// and Escape skips the sequence.
        /// </summary>
        public bool FollowingDragon()
        {
            return (userProgression.ftueProgression.FollowDragon() && followedDragonTime < followWorldBossDragonTime) || movieOverlay != null;
        }

        #region Focus

        /// <summary>
        /// Resolves the id through the universe and then matches on the location's marker id, not
        /// on the location id itself.
        /// </summary>
        LocationMarkerHolder GetLocationMarker(List<LocationMarkerHolder> worldLocationMarkers, string locationId)
        {
            return GetLocationMarker(worldLocationMarkers, universe.GetLocation(locationId));
        }

        /// <summary>
        /// Linear search returning the first holder whose id equals location.locationMarkerId, or
        /// null for a null location or no match.
        /// </summary>
        LocationMarkerHolder GetLocationMarker(List<LocationMarkerHolder> worldLocationMarkers, Location location)
        {
            if (location)
            {
                for (int i = 0; i < worldLocationMarkers.Count; i++)
                {
                    if (worldLocationMarkers[i].id == location.locationMarkerId)
                    {
                        return worldLocationMarkers[i];
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Called after a reset, after a cheat completion and when the dragon sequence ends or is
        /// skipped.
        /// </summary>
        public void FocusNextLocation()
        {
            if (!FocusLocation(GetNextLocationMarker()))
            {
                //we cant focus on next location, probably no next level? focus on last played!
                FocusLastPlayedLocation();
            }
        }

        /// <summary>
        /// Resolves the stored latest location. If it is a Bounty, the camera goes instead to the
        /// last Bounty location found in worldLocationMarkers order, which may not be the one
        /// played. With no latest location recorded, the universe's first standard location is
        /// used.
        /// </summary>
        public void FocusLastPlayedLocation()
        {
            Location latestPlayedLocation = universe.GetLocation(userProgression.userProgressionData.latestPlayedLocation);

            if (latestPlayedLocation != null && latestPlayedLocation.encounterType == Location.EncounterType.Bounty)
            {
                for (int i = 0; i < worldLocationMarkers.Count; i++)
                {
                    LocationMarkerHolder holder = worldLocationMarkers[i];

                    Location location = holder.location;

                    if (location && location.encounterType == Location.EncounterType.Bounty)
                    {
                        latestPlayedLocation = location;
                    }
                }
            }

            FocusLocation(latestPlayedLocation != null ? latestPlayedLocation.id : universe.standardLocations.firstLocation.id);
        }

        /// <summary>
        /// Does nothing when the id has no marker in worldLocationMarkers, which includes dungeon
        /// locations.
        /// </summary>
        public void FocusLocation(string locationId)
        {
            FocusLocation(GetLocationMarker(worldLocationMarkers, locationId));
        }

        /// <summary>
        /// Public lookup in the world marker list only; null for a null location.
        /// </summary>
        public LocationMarkerHolder GetLocationMarker(Location location)
        {
            if (location == null) return null;
            return GetLocationMarker(worldLocationMarkers, location.id);
        }

        /// <summary>
        /// Returns whether a holder was given; a holder whose locationMarker is null still returns
        /// true but moves nothing.
        /// </summary>
        private bool FocusLocation(LocationMarkerHolder locationMarkerHolder)
        {
            if (locationMarkerHolder)
            {
                FocusLocation(locationMarkerHolder.locationMarker);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Centres the camera's view on the marker rather than placing the camera above it:
        /// stepping back along the forward ray by height / forward.y finds where the centre ray
        /// meets the ground. Example: forward (0, -0.8, 0.6) at height 80 gives 0.6 × (80 / -0.8) =
        /// -60, so the camera z is the marker's z minus 60 and its centre ray reaches the marker
        /// after dropping 80. The result is clamped and inertia is cleared so the view does not
        /// drift away.
        /// </summary>
        void FocusLocation(LocationMarker locationMarker)
        {
            if (locationMarker)
            {
                Vector3 cameraLocalPosition = worldCamera.transform.localPosition;
                cameraLocalPosition.x = locationMarker.gameObject.transform.position.x;
                cameraLocalPosition.z = locationMarker.gameObject.transform.position.z + worldCamera.transform.forward.z * (worldCamera.transform.position.y / worldCamera.transform.forward.y);
                worldCamera.transform.localPosition = cameraLocalPosition;
                ClampCamera();
                scrollVelocity = Vector3.zero;
            }
        }

        /// <summary>
        /// Same centring as FocusLocation but on any object shifted by offsetZ, and it leaves
        /// scrollVelocity untouched; called every frame while the dragon is followed.
        /// </summary>
        void FocusThing(GameObject followObject, float offsetZ)
        {
            if (followObject)
            {
                Vector3 followPosition = followObject.transform.position;
                followPosition.z += offsetZ;
                Vector3 cameraLocalPosition = worldCamera.transform.localPosition;
                cameraLocalPosition.x = followPosition.x;
                cameraLocalPosition.z = followPosition.z + worldCamera.transform.forward.z * (worldCamera.transform.position.y / worldCamera.transform.forward.y);
                worldCamera.transform.localPosition = cameraLocalPosition;
                ClampCamera();
            }
        }

        #endregion

        /// <summary>
        /// Hard-clamps the camera into the current area at its current height. Planes 2 and 3 from
        /// CalculateFrustumPlanes are the bottom and top planes; -normal.y / normal.z is how far
        /// each edge runs in z per unit of height, and their difference is the depth the view
        /// covers per unit of height. Example: slopes 1.2 and 0.3 with an area 60 deep give 60 /
        /// 0.9 ≈ 66.7, below zoomOutY 108.5, so maxY is 66.7.
        /// </summary>
        void ClampCamera()
        {
            if (!lockScroll) return;

            Rect mapArea = dungeonEntranceLocation ? dungeonArea : GetMapArea();

            float minimumX = mapArea.x;
            float minimumZ = mapArea.y;
            float maximumX = mapArea.x + mapArea.width;
            float maximumZ = mapArea.y + mapArea.height;
            Plane[] frustumPlanes = GeometryUtility.CalculateFrustumPlanes(worldCamera);
            float cameraFrustumMaxUnitsPerUnitStepY = -frustumPlanes[2].normal.y / frustumPlanes[2].normal.z;
            float cameraFrustumMinUnitsPerUnitStepY = -frustumPlanes[3].normal.y / frustumPlanes[3].normal.z;
            float maxY = Mathf.Min(zoomOutY, (maximumZ - minimumZ) / (cameraFrustumMaxUnitsPerUnitStepY - cameraFrustumMinUnitsPerUnitStepY));

            float cameraLocalPositionY = worldCamera.transform.localPosition.y;
            float cameraHalfHeight = cameraLocalPositionY * Mathf.Tan(worldCamera.fieldOfView * 0.5f * Mathf.Deg2Rad);
            float cameraHalfWidth = cameraHalfHeight * worldCamera.aspect;

            Vector3 cameraPosition = worldCamera.transform.position;

            // When the view is narrower than the area, x is clamped so both side edges stay
            // inside; otherwise the camera is centred. Example: area x 0 to 100 with half-width 20
            // clamps x to 20..80; half-width 60 puts x at 50.
            if (minimumX + cameraHalfWidth < maximumX - cameraHalfWidth)
            {
                cameraPosition.x = Mathf.Clamp(cameraPosition.x, minimumX + cameraHalfWidth, maximumX - cameraHalfWidth);
            }
            else
            {
                cameraPosition.x = minimumX + (maximumX - minimumX) / 2;
            }

            // Each z bound is an area edge shifted by height times one frustum edge slope: the
            // lower bound pairs minimumZ with the bottom plane, the upper bound pairs maximumZ
            // with the top plane.
            float viewFrustumMinUnitsPerUnitStepZ = minimumZ + cameraLocalPositionY * (-frustumPlanes[2].normal.y / frustumPlanes[2].normal.z);
            float viewFrustumMaxUnitsPerUnitStepZ = maximumZ + cameraLocalPositionY * (-frustumPlanes[3].normal.y / frustumPlanes[3].normal.z);
            cameraPosition.z = Mathf.Clamp(cameraPosition.z, viewFrustumMinUnitsPerUnitStepZ, viewFrustumMaxUnitsPerUnitStepZ); 
            cameraPosition.y = Mathf.Clamp(cameraPosition.y, zoomInY, maxY);

            worldCamera.transform.position = cameraPosition;
        }

        /// <summary>
        /// Recalculates all location states, then calls Setup on every holder in the list with
        /// values gathered once for the whole pass. In a dungeon, markers for locations outside the
        /// current dungeon are set up as inactive. The resolver's next location is written into the
        /// first player profile's lastPlayedLocation, so GetPlayers must return at least one
        /// profile when a next location exists.
        /// </summary>
        void UpdateLocations(List<LocationMarkerHolder> locationMarkerHolders, bool inDungeon)
        {
            List<PlayerProfileService.PlayerProfile> players = gameServices.playerProfileService.GetPlayers();

            userProgression.locationStateResolver.RecalculateAllLocationStates();
            Location nextLocation = userProgression.locationStateResolver.GetNextLocation();
            if (nextLocation)
            {
                players[0].lastPlayedLocation = nextLocation.id;
            }

            bool inCheatMode = settings.IsCheatMode();
            bool devLocationsEnabled = settings.IsDevLocationsEnabled();
            bool showPlaningLocationNames = settings.GetShowWorldLocationNames();
            List<Quest> quests = userProgression.questProgression.GetActiveQuests();
            int playerLevel = userProgression.heroProgression.GetPlayerLevel();
            DateTime serverTimeUtc = TimeManager.ServerTimeUtc();
            bool inStoreTutorial = userProgression.ftueProgression.InStoreTutorial();

            for (int i = 0; i < locationMarkerHolders.Count; i++)
            {
                LocationMarkerHolder locationMarkerHolder = locationMarkerHolders[i];
                Location location = locationMarkerHolder.location;

                bool active = true;
                if (inDungeon)
                {
                    active = IsInCurrentDungeon(location);
                }

                locationMarkerHolder.Setup(active, locationColors, userProgression, quests, players, universe, inCheatMode, devLocationsEnabled, showPlaningLocationNames, playerLevel, serverTimeUtc, inStoreTutorial, inDungeon);
            }
        }

        /// <summary>
        /// Matches by id against allLocationsInDungeon, which EnterDungeon fills.
        /// </summary>
        bool IsInCurrentDungeon(Location location)
        {
            return allLocationsInDungeon.Any(x => x.id == location.id);
        }

        /// <summary>
        /// Sets the dungeon timer text: Completed once every dungeon location is done, otherwise
        /// the state's time while unlocked or Closed while locked; any other lock status leaves the
        /// previous text in place.
        /// </summary>
        void UpdateDungeon()
        {
            if (dungeonEntranceLocation != null)
            {
                LocationStateResolver.LocationState state = userProgression.locationStateResolver.GetLocationState(dungeonEntranceLocation, TimeManager.ServerTimeUtc());
                if (userProgression.locationStateResolver.AllLocationsCompleted(allLocationsInDungeon))
                {
                    menuSystems.WorldMenu.dungeonTime.text = "Completed";
                }
                else if (state.lockStatus == UserProgressionData.LockInformation.LockStatus.Unlocked)
                {
                    menuSystems.WorldMenu.dungeonTime.text = state.time;
                }
                else if (state.lockStatus == UserProgressionData.LockInformation.LockStatus.Locked)
                {
                    menuSystems.WorldMenu.dungeonTime.text = "Closed";
                }
            }
        }

        /// <summary>
        /// Picks the marker list from dungeonEntranceLocation; only one list is refreshed per call.
        /// </summary>
        void UpdateLocations()
        {
            if (dungeonEntranceLocation != null)
            {
                UpdateLocations(dungeonLocationMarkers, true);
            }
            else
            {
                UpdateLocations(worldLocationMarkers, false);
            }
        }

        /// <summary>
        /// Reads keys once per visible frame. S and the keys after the dev-build return are
        /// dev-build only; Escape works in every build.
        /// </summary>
        void HandleKeyboard()
        {
            // Prevent the player name popup from skipping the level start if the player is using Enter to type his name
            if (menuSystems.PlayerTemplatesMenu.IsOpen() || menuSystems.PublicReplaysMenu.IsOpen())
            {
                return;
            }

            if (buildSettings.devBuild && Input.GetKeyDown(KeyCode.S))
            {
                userProgression.locationProgression.ResetCrusadeStamina();
            }

            // Escape skips the dragon sequence with the same teardown UpdateDragonFtue performs at
            // its end, but focuses the next location first.
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                if (FollowingDragon())
                {
                    FocusNextLocation();
                    userProgression.ftueProgression.SetFtueProgressFlag(FtueProgressionData.Flags.FollowedDragonOnMap);
                    Destroy(movieOverlay.gameObject);
                    menuSystems.WorldMenu.gameObject.SetActive(true);
                    menuSystems.TopBar.gameObject.SetActive(true);
                    menuSystems.MainNavigationMenus.gameObject.SetActive(true);
                    movieOverlay = null;
                }
            }

            if (!buildSettings.devBuild)
            {
                return;
            }

            // F replays the dragon sequence: zeroing the timer makes FollowingDragon true again
            // when the FTUE still asks for it, and the old overlay is removed so the first-frame
            // setup runs fresh.
            if (Input.GetKeyDown(KeyCode.F))
            {
                followedDragonTime = 0;
                if (movieOverlay != null)
                {
                    Destroy(movieOverlay.gameObject);
                    movieOverlay = null;
                }
            }

            // C runs CheatAllLevels with Left Shift; otherwise CheatLevel, which skips unit
            // summoning while Right Shift is held.
            if (Input.GetKeyDown(KeyCode.C))
            {
                // Left Shift
                if (Input.GetKey(KeyCode.LeftShift))
                {
                    CheatAllLevels();
                }
                else
                {
                    CheatLevel(!Input.GetKey(KeyCode.RightShift));
                }
            }

            if (Input.GetKeyDown(KeyCode.E))
            {
                // Grants 35 energy through the progression's energy cheat.
                userProgression.energyProgression.Cheat_Energy(35);
            }

            if (Input.GetKeyDown(KeyCode.R))
            {
                SPLogger.LogDebug("Pressing \"R\" in WorldMap (Reset)");
                OnResetButton();
            }

            if (Input.GetKeyDown(KeyCode.L))
            {
                settings.SetShowWorldLocationNames(!settings.GetShowWorldLocationNames());
            }

            if (Input.GetKeyDown(KeyCode.D))
            {
                settings.SetDevLocationsEnabled(!settings.IsDevLocationsEnabled());
            }

            if (Input.GetKeyDown(KeyCode.T))
            {
                menuSystems.PlayerTemplatesMenu.Show(null);
            }

            if (Input.GetKeyDown(KeyCode.F1))
            {
                menuSystems.PublicReplaysMenu.Show(null);
            }

            // F11 flips the static lockScroll, switching off clamping in ClampCamera and the
            // camera write in PinchToZoom.
            if (Input.GetKeyDown(KeyCode.F11))
            {
                lockScroll = !lockScroll;
            }
        }

        /// <summary>
        /// Casts a physics ray from the camera through the screen point, up to raycastDepth and
        /// only against raycastableLayers, and returns the hit collider's object or null.
        /// </summary>
        GameObject RayCastButtons(Vector3 screenPostion)
        {
            Ray cameraRay = worldCamera.ScreenPointToRay(screenPostion);

            RaycastHit hit;
            if (Physics.Raycast(cameraRay, out hit, raycastDepth, raycastableLayers))
            {
                GameObject gameObject = hit.collider.gameObject;

                if (gameObject)
                {
                    return gameObject;
                }
            }
            return null;
        }

        /// <summary>
        /// Applies inertia only while no finger is down. Each frame the velocity is scaled by 1 -
        /// dt × 1.3 / inertiaDuration, each component is moved 2 towards zero, and the camera moves
        /// by velocity × 0.05 × dt. Example: (200, 100) at dt 0.02 with inertiaDuration 1 becomes
        /// about (192.8, 95.4) and moves the camera about (0.19, 0.10). Below magnitude 10 it
        /// stops.
        /// </summary>
        void SlideCamera()
        {
            if (scrollVelocity != Vector2.zero && SPInput.touchCount == 0)
            {
                scrollVelocity *= 1 - Time.deltaTime * (1.3f / inertiaDuration);
                scrollVelocity.x -= Mathf.Sign(scrollVelocity.x) * 2;
                scrollVelocity.y -= Mathf.Sign(scrollVelocity.y) * 2;
                worldCamera.transform.localPosition += new Vector3(scrollVelocity.x, 0, scrollVelocity.y) * 0.05f * Time.deltaTime;
                if (scrollVelocity.magnitude < 10)
                {
                    scrollVelocity = Vector2.zero;
                }
            }
        }

        /// <summary>
        /// Set when a pinch drops to one finger; panning stays off until that finger moves more
        /// than 100 pixels from where the pinch ended.
        /// </summary>
        bool moveDeadZone = false;
        Vector2 moveDeadZonePosition;

        // Mouse
        int zoomInOut = 0;
        /// <summary>
        /// zoomInOut is +1 when the double tap happened at or above zoomOutY and -1 otherwise, 0
        /// when idle; it is cleared when the height reaches either limit. zoomInPosition is the
        /// screen point the zoom heads towards.
        /// </summary>
        Vector2 zoomInPosition;

        /// <summary>
        /// Tracks the pinch dead zone, then, unless the pre-game or lock menu is open or the dragon
        /// is followed, passes every current touch to ReactToTouch and, when no menu blocks game
        /// input, runs zooming.
        /// </summary>
        void ProcessMouseInput()
        {
            //No touch, make sure to no longer dead zone
            if (SPInput.touchCount == 0)
            {
                moveDeadZone = false;
            }
            //Single touch
            else if (SPInput.touchCount == 1)
            {
                //Unzoom (from double touch)
                //Max "distance" for a retouch to be considered a single touch
                //Might need adjustment/determine on device resolution?
                if (SPInput.oldTouchCount == 2)
                {
                    moveDeadZone = true;
                    moveDeadZonePosition = SPInput.touches[0].position;
                }
                if (moveDeadZone)
                {
                    float deadZone = 100;
                    if ((moveDeadZonePosition - SPInput.touches[0].position).magnitude > deadZone)
                        moveDeadZone = false;
                }
            }

            if (!menuSystems.PreGameMenu.IsOpen() && !menuSystems.ActiveLockMenu.IsOpen() && !FollowingDragon()) {
                // Pan with touch and swipe if no button hit
                // @NOTE: Contains the "mouse" down detection for for buttons
                for (int i = 0; i < SPInput.touchCount; i++) {
                    ReactToTouch(SPInput.touches[i]);
                }

                // Zoom with scroll wheel or pinch if no button hit
                if ( ! menuSystems.IsBlockingGameInput()) {
                    PinchToZoom ();
                }
            }
        }

        /// <summary>
        /// Raycasts the UI at the touch position through the current EventSystem; only hits on
        /// objects with an Image or Touchable component count, so other UI objects let the touch
        /// reach the map.
        /// </summary>
        bool IsPointerOverUIObject(SPTouch touch)
        {
            PointerEventData eventDataCurrentPosition = new PointerEventData(EventSystem.current);
            eventDataCurrentPosition.position = new Vector2(touch.position.x, touch.position.y);
            List<RaycastResult> results = new List<RaycastResult>();
            EventSystem.current.RaycastAll(eventDataCurrentPosition, results);
            foreach (var r in results)
            {
                //Only count level markers as a "UI" we want to touch, not just any UI.
                if (r.gameObject.GetComponent<Image>() || r.gameObject.GetComponent<Touchable>())
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Handles one finger only, and only when the previous frame also had at most one, so the
        /// frames of a pinch never pan or tap.
        /// </summary>
        void ReactToTouch(SPTouch touch)
        {
            bool allowGameInput = !menuSystems.IsBlockingGameInput();

            // Touch down/start
            //Only one touch to begin with, try and ignore multi-touches (zooming etc)
            if (SPInput.touchCount == 1 && SPInput.oldTouchCount <= 1) {
                // A touch over a counted UI object is ignored entirely, in every phase.
                if (IsPointerOverUIObject(touch))
                {
                    //Cancel other actions, we clicked a button (exit game etc.)
                    return;
                }
                //New touch start
                if (touch.phase == TouchPhase.Began)
                {
                    //Tap is success until dragging has been detected
                    touchDownGameObject = null;

                    // Check for double tap
                    if (allowGameInput && timeTouchPhaseEnded + doubleTapSpeed > Time.time)
                    {
                        // Zoom out or in if we tap twice
                        if (worldCamera.transform.localPosition.y >= zoomOutY)
                        {
                            // Double tap within doubleTapSpeed (0.2 s) of the last release: at or
                            // above zoomOutY it starts zooming in, otherwise out, towards the
                            // tapped point. touchDownGameObject stays null, so the following
                            // release only matches a miss, which Touch ignores.
                            zoomInOut = 1;
                        }
                        else
                        {
                            zoomInOut = -1;
                        }
                        zoomInPosition = touch.position;
                    }
                    else {
                        //Save position for tap
                        touchDownGameObject = RayCastButtons (touch.position);
                    }

                    // Any new touch stops inertia.
                    scrollVelocity = Vector2.zero;
                }
                //Touch end
                else if (touch.phase == TouchPhase.Ended)
                {
                    // Recorded for every release, drags included, so a touch starting right after
                    // a drag also counts as a double tap.
                    timeTouchPhaseEnded = Time.time;

                    //At the moment this is the only touch-up-ended case we want (tap)
                    float touchDistance = (touch.position - touch.startPosition).magnitude / Screen.dpi;
                    // The finger's travel in pixels divided by Screen.dpi must stay below
                    // tapDistance, and the release must hit the same collider as the press.
                    if (touchDistance < tapDistance)
                    {
                        GameObject gameObject = RayCastButtons (touch.position);
                        //Is this tap the same object as the mouse down (for releasing buttons)
                        if (gameObject == touchDownGameObject) {
                            OnMouseUp(gameObject);
                        }
                    }
                }
                //Moving
                else if (touch.phase == TouchPhase.Moved && !menuSystems.WorldMenu.IsShowingNextLocationTutorial() && allowGameInput)
                {
                    Vector2 move = touch.delta;
                    // Pan in world units scales with camera height. Example: a 30-pixel move at
                    // height 80 with sensitivity 10 and screen height 1080 pans by -30 × 80 × 10 /
                    // 1080 ≈ -22.2.
                    float worldPanX = -move.x * worldCamera.transform.position.y * moveSensitivityX / (Screen.height);
                    float worldPanY = -move.y * worldCamera.transform.position.y * moveSensitivityY / (Screen.height);

                    // Inside the pinch dead zone the move is ignored and scrollVelocity keeps its
                    // last value.
                    if (!moveDeadZone)
                    {
                        Rect mapArea = dungeonEntranceLocation ? dungeonArea : GetMapArea();

                        float minimumX = mapArea.x;
                        float minimumZ = mapArea.y;
                        float maximumX = mapArea.x + mapArea.width;
                        float maximumZ = mapArea.y + mapArea.height;

                        float cameraLocalPositionY = worldCamera.transform.localPosition.y;
                        float cameraHalfHeight = cameraLocalPositionY * Mathf.Tan(worldCamera.fieldOfView * 0.5f * Mathf.Deg2Rad);
                        float cameraHalfWidth = cameraHalfHeight * worldCamera.aspect;

                        // Outside the bounds the pan on that axis is scaled down rather than
                        // clamped: an overshoot of 7.5 with maxOutsideBoundsX 15 halves the pan,
                        // and 15 or more stops it. The scaling applies to moves in either
                        // direction while the camera is out.
                        float xOut = 0;
                        if (worldCamera.transform.localPosition.x - (minimumX + cameraHalfWidth) < 0)
                        {
                            xOut = worldCamera.transform.localPosition.x - (minimumX + cameraHalfWidth);
                        }
                        else if (worldCamera.transform.localPosition.x - (maximumX - cameraHalfWidth) > 0)
                        {
                            xOut = worldCamera.transform.localPosition.x - (maximumX - cameraHalfWidth);
                        }
                        float xPullBack = 0;
                        if (xOut != 0)
                        {
                            xPullBack = Mathf.Clamp(Mathf.Abs(xOut) / maxOutsideBoundsX, 0, 1);
                        }

                        Plane[] frustumPlanes = GeometryUtility.CalculateFrustumPlanes(worldCamera);
                        float cameraFrustumMinUnitsPerUnitStepZ = minimumZ + cameraLocalPositionY * (-frustumPlanes[2].normal.y / frustumPlanes[2].normal.z);
                        float cameraFrustumMaxUnitsPerUnitStepZ = maximumZ + cameraLocalPositionY * (-frustumPlanes[3].normal.y / frustumPlanes[3].normal.z);

                        float zOut = 0;
                        if (worldCamera.transform.localPosition.z < cameraFrustumMinUnitsPerUnitStepZ)
                        {
                            zOut = worldCamera.transform.localPosition.z - cameraFrustumMinUnitsPerUnitStepZ;
                        }
                        else if (worldCamera.transform.localPosition.z > cameraFrustumMaxUnitsPerUnitStepZ)
                        {
                            zOut = worldCamera.transform.localPosition.z - cameraFrustumMaxUnitsPerUnitStepZ;
                        }

                        float zPullBack = 0;
                        if (zOut != 0)
                        {
                            zPullBack = Mathf.Clamp(Mathf.Abs(zOut) / maxOutsideBoundsZ, 0, 1);
                        }

                        worldCamera.transform.localPosition += new Vector3(worldPanX * (1 - xPullBack), 0, worldPanY * (1 - zPullBack));
                        // Stored in screen pixels per second for SlideCamera, with the sign
                        // flipped to match the pan; a 10-pixel move over 0.016 s gives 625.
                        scrollVelocity = -move / Time.deltaTime;
                    }
                }
            }
        }

        /// <summary>
        /// Chooses one zoom source per frame: the scroll wheel by default, a two-finger pinch when
        /// both fingers were also down last frame and are over 100 pixels apart, and the double-tap
        /// auto zoom over both. After zooming it measures how far the camera sits outside the area
        /// on x and z; an overshoot adds a push to scrollVelocity for SlideCamera, and during a
        /// pinch the overshoot is also removed at once.
        /// </summary>
        void PinchToZoom()
        {
            // Pinch or scroll wheel
            // Scroll wheel event
            float zoomDelta = Input.GetAxis ("Mouse ScrollWheel");
            float zoomDeltaInverted = -zoomDelta * scrollZoomSpeed;
            Vector2 zoomTarget = Input.mousePosition;

            // Pinch
            bool pinch = false;
            if (SPInput.touchCount == 2 && SPInput.oldTouchCount == 2) {
                SPTouch touch0 = SPInput.touches [0];
                SPTouch touch1 = SPInput.touches [1];
                Vector2 lastPos0 = touch0.position - touch0.delta;
                Vector2 lastPos1 = touch1.position - touch1.delta;
                // Despite its name this is the fingers' distance last frame, rebuilt from each
                // touch's delta.
                float velocity = (lastPos0 - lastPos1).magnitude;
                float pinchDistance = (touch0.position - touch1.position).magnitude;
                float pinchDead = 100;
                if (pinchDistance > pinchDead && velocity > pinchDead) {
                    pinch = true;
                    // Previous distance minus current: spreading fingers from 300 to 400 pixels
                    // gives -100, then × pinchZoomSpeed / Screen.height gives about -0.093 at 1080
                    // pixels; negative values zoom the same way as rolling the wheel forward.
                    zoomDeltaInverted = velocity - pinchDistance;
                    zoomDeltaInverted *= pinchZoomSpeed / Screen.height;
                    // The pinch zooms towards the midpoint of the two fingers.
                    zoomTarget = touch0.position + (touch1.position - touch0.position) / 2;
                }
            }

            // Auto zoom
            if (zoomInOut != 0) {
                // zoomInSpeed × dt per frame, with its sign taken from zoomInOut, aimed at the
                // double-tapped point.
                zoomDeltaInverted = -zoomInSpeed * Time.deltaTime * zoomInOut;
                zoomTarget = zoomInPosition;
            }

            // Zoom
            Rect mapArea = dungeonEntranceLocation ? dungeonArea : GetMapArea();

            float minimumX = mapArea.x;
            float minimumZ = mapArea.y;
            float maximumX = mapArea.x + mapArea.width;
            float maximumZ = mapArea.y + mapArea.height;
            Plane [] frustumPlanes = GeometryUtility.CalculateFrustumPlanes (worldCamera);
            float cameraFrustumMaxUnitsPerUnitStepY = -frustumPlanes [2].normal.y / frustumPlanes [2].normal.z;
            float cameraFrustumMinUnitsPerUnitStepY = -frustumPlanes [3].normal.y / frustumPlanes [3].normal.z;
            // Same height cap as ClampCamera, so the view never covers more depth than the area
            // has.
            float maxY = Mathf.Min(zoomOutY, (maximumZ - minimumZ) / (cameraFrustumMaxUnitsPerUnitStepY - cameraFrustumMinUnitsPerUnitStepY));

            Zoom (zoomTarget, zoomDeltaInverted, zoomInY, maxY);
            // Auto zoom ends once either height limit is reached.
            if (worldCamera.transform.localPosition.y <= zoomInY || worldCamera.transform.localPosition.y >= maxY) {
                zoomInOut = 0;
            }

            //Camera local positions after zooming
            float cameraLocalPositionY = worldCamera.transform.localPosition.y;
            float cameraHalfHeight = cameraLocalPositionY * Mathf.Tan (worldCamera.fieldOfView * 0.5f * Mathf.Deg2Rad);
            float cameraHalfWidth = cameraHalfHeight * worldCamera.aspect;

            Vector3 cameraPosition = worldCamera.transform.position;

            //Verify X-position
            float xOut = 0;
            // When the view fits, an x overshoot subtracts bounceAmplitude × overshoot from the
            // velocity, then damps it by 0.8. Example: 2 units past the right edge gives -50 × 0.8
            // = -40 pixels per second. When the view does not fit, x is centred.
            if (minimumX + cameraHalfWidth < maximumX - cameraHalfWidth) {
                if (cameraPosition.x - (minimumX + cameraHalfWidth) < 0)
                {
                    xOut = cameraPosition.x - (minimumX + cameraHalfWidth);
                }
                else if (cameraPosition.x - (maximumX - cameraHalfWidth) > 0)
                {
                    xOut = cameraPosition.x - (maximumX - cameraHalfWidth);
                }
                
                if(xOut != 0)
                {
                    scrollVelocity.x -= bounceAmplitude * xOut;
                    scrollVelocity.x *= 0.8f;   // Damping to remain visually appealing
                }
            }
            else {
                cameraPosition.x = minimumX + (maximumX - minimumX) / 2;
            }

            //Verify Z-position
            float cameraMinUnitsPerUnitStepZ = minimumZ + cameraLocalPositionY * (-frustumPlanes[2].normal.y / frustumPlanes[2].normal.z);
            float cameraMaxUnitsPerUnitStepZ = maximumZ + cameraLocalPositionY * (-frustumPlanes[3].normal.y / frustumPlanes[3].normal.z);

            float zOut = 0;
            if (cameraPosition.z < cameraMinUnitsPerUnitStepZ)
			{
                zOut = cameraPosition.z - cameraMinUnitsPerUnitStepZ;
            }
			else if (cameraPosition.z > cameraMaxUnitsPerUnitStepZ)
			{
                zOut = cameraPosition.z - cameraMaxUnitsPerUnitStepZ;
            }

            // Same push on z, kept in the y component of scrollVelocity because SlideCamera
            // applies that component to the camera's z.
            if (zOut != 0)
			{
                scrollVelocity.y -= bounceAmplitude * zOut;
                scrollVelocity.y *= 0.8f;   // Damping to remain visually appealing
            }

            // Verify Y-position
            cameraPosition.y = Mathf.Clamp (cameraPosition.y, zoomInY, maxY);

            // A pinch also snaps the camera straight back inside on both axes; wheel and auto zoom
            // leave the return to SlideCamera.
            if (pinch) {
                cameraPosition.x -= xOut;
                cameraPosition.z -= zOut;
            }

            // With lockScroll off, the corrected position, height clamp included, is discarded.
            if (lockScroll) {
                worldCamera.transform.position = cameraPosition;
            }
        }

        /// <summary>
        /// Moves the camera along the ray through the target screen point, so that point stays on
        /// the same spot on screen. A negative zoomDelta moves along the ray direction. The step is
        /// scaled so the height stops exactly at minY or maxY. Example: at height 60 with minY 53.2
        /// and a step of -10 in y, the whole vector is scaled by 6.8 / 10 = 0.68. Nothing moves
        /// while the camera viewport rect x is below -0.9 or at least 0.9.
        /// </summary>
        void Zoom(Vector2 zoomTarget2, float zoomDelta, float minY, float maxY)
        {
            if (!(worldCamera.rect.x < -0.9f || worldCamera.rect.x >= 0.9f))
            {
                Ray cameraRay = worldCamera.ScreenPointToRay(zoomTarget2);

                Vector3 delta = cameraRay.direction * -zoomDelta;

                if (delta.y < 0)
                {
                    float maxDelta = worldCamera.transform.localPosition.y - minY;
                    if (maxDelta < -delta.y)
                    {
                        float limitZoom = maxDelta / -delta.y;
                        delta *= limitZoom;
                    }                
                }
                else if (delta.y > 0)
                {
                    float maxDelta = maxY - worldCamera.transform.localPosition.y;
                    if (maxDelta < delta.y)
                    {
                        float limitZoom = maxDelta / delta.y;
                        delta *= limitZoom;
                    }
                }

                worldCamera.transform.localPosition += delta;
            }
        }

        /// <summary>
        /// Sets only the local height; x and z are kept and nothing is clamped.
        /// </summary>
        void SetZoom(float zoom)
        {
            Vector3 p = worldCamera.transform.localPosition;
            p.y = zoom;
            worldCamera.transform.localPosition = p;
        }

        // Raycast actions
        void Touch(GameObject gameObject, List<LocationMarkerHolder> worldLocationMarkers)
        {
            // Finds the holder whose collider object was hit and acts on its location: one with an
            // experiment level opens the start flow, a Bounty opens the bounty menu, an active
            // lock opens the lock menu. Only the first matching holder is used.
            if (!gameObject) return;

            for (int i = 0; i < worldLocationMarkers.Count; i++)
            {
                LocationMarkerHolder holder = worldLocationMarkers[i];
                LocationMarker locationMarker = holder.locationMarker;

                // Each holder in the list must have a locationMarker with a locationCollider,
                // since both are read here.
                if (gameObject == locationMarker.locationCollider.gameObject)
                {
                    soundManager.PlaySoundEvent(soundSetup.smallButtonSoundEvent);

                    Location location = holder.location;

                    if (location)
                    {
                        if (location.GetExperimentLevel())
                        {
                            StartLevel(location);

                            //@NOTE: this is only set true when initializing the level -> StartLevel()
                            LocationMarkerHolder nextLocationMarker = GetNextLocationMarker ();
                            // Marks whether the tapped location is the current next one; AutoFocus
                            // reads this flag to choose between the next and the last played
                            // location.
                            ApplicationModel.startedLatestLocation = nextLocationMarker != null && location == nextLocationMarker.location;
                        }
                        else if (location.encounterType == Location.EncounterType.Bounty) {
                            menuSystems.BountyMenu.Show ();
                        } else if (location.unlockCriteria.IsActiveLock())
                        {
                            ShowActiveUnlockMenu(location);
                        }
                    }
                    else
                    {
                        SPLogger.LogWarning("Missing location on location marker");
                    }

                    return;
                }
            }
        }

        /// <summary>
        /// Routes the tap to the dungeon markers while a dungeon is entered, otherwise to the world
        /// markers.
        /// </summary>
        void OnMouseUp(GameObject gameObject)
        {
            if (dungeonEntranceLocation == null)
            {
                Touch(gameObject, worldLocationMarkers);
            }
            else
            {
                Touch(gameObject, dungeonLocationMarkers);
            }
        }

        /// <summary>
        /// Resets progression to its start state, then focuses the next location after a 0.1 s
        /// coroutine delay rather than in the same frame.
        /// </summary>
        public void OnResetButton()
        {
            userProgression.Debug_SetStartState();
            StartCoroutine(StartIn(FocusNextLocation, 0.1f));
        }

        /// <summary>
        /// Waits the given seconds of scaled time, then calls the function once; Unity stops the
        /// coroutine if this object is deactivated first.
        /// </summary>
        IEnumerator StartIn(VoidFunction function, float time)
        {
            yield return new WaitForSeconds(time);

            function();
        }

        /// <summary>
        /// Makes 50 passes over every location. Each pass completes the locations unlocked at that
        /// moment, so locations unlocked by earlier completions are picked up in later passes. Only
        /// locations with a marker in worldLocationMarkers qualify.
        /// </summary>
        void CheatAllLevels()
        {
            SPLogger.LogDebug("Cheating all levels");

            for (int i = 0; i < 50; i++)
            {
                foreach (Location location in universe.locations)
                {
                    CheatLocation(location, worldLocationMarkers);
                }
            }
            UpdateLocations();
        }

        /// <summary>
        /// Completes a single location for testing. It first assigns the experiment group and
        /// summons the units of the start inventory's summoning stones, which happens on every call
        /// even when nothing gets completed. The location must be unlocked, not completed, have a
        /// marker in the given list and an experiment level; dev locations also need dev locations
        /// enabled. Returns true only when completion was requested.
        /// </summary>
        bool CheatLocation(Location location, List<LocationMarkerHolder> worldLocationMarkers)
        {
            //Run this to make sure "A2 cheat test" is added so repeatedly verifying here
            userProgression.experimentsProgression.AssignToGroupIfExperimentContainsLootMappings();

            //Unlock all summoning stone units in inventory
            foreach(ItemAmount itemAmount in universe.playerStartState.inventory)
            {
                // Only creature stones are used; each unlocks the unit in its experiment item's
                // summoning stone data, summoned only if not already unlocked.
                if(itemAmount.item.category == ItemCategory.CreatureStone)
                {
                    UnitType unlockableUnit = itemAmount.item.GetExperimentItem().GetSummoningStoneData().unlocks;

                    if(!userProgression.unitProgression.HasUnlockedUnit(unlockableUnit))
                    {
                        userProgression.unitProgression.Cheat_SummonUnit(unlockableUnit.data.id);
                    }
                }
            }

            if (userProgression.locationProgression.IsLocationUnlocked(location) && !userProgression.locationProgression.IsLocationCompleted(location.id) && GetLocationMarker(worldLocationMarkers, location.id) != null && location.GetExperimentLevel() != null)
            {
                if (settings.IsDevLocationsEnabled() || !location.dev)
                {
                    SPLogger.LogDebug("Cheat complete location: " + location.name + " (" + location.id + ")");

                    // Start and completion report through callbacks: a start failure shows a dev
                    // notification, and a successful completion also claims quests and requests a
                    // red-dot refresh.
                    userProgression.locationProgression.Cheat_SetLocationStartedAndCompleted(location, Difficulty.Easy,
                        (startLocationResponse, failure) => {
                                if (failure != null)
                                    menuSystems.NotificationView.ShowDevErrorNotification("Failed to cheat start location\n" + failure.failureType, 10);
                        },
                        (locationCompletedResponse, failure) => {
                                if (failure == null)
                                {
                                    if (location.GetExperimentLevel() != null)
                                    {
                                        CheatClaimClaimableAndStartNonLocationQuests();
                                    }

                                    GlobalEvents.RequestRedDotUpdate();
                                }
                        });

                    // Markers are refreshed and refocused in this same call, whether or not the
                    // callbacks above have run yet.
                    UpdateLocations();
                    FocusNextLocation();
                    if (location.GetExperimentLevel() != null)
                    {
                        return true;
                    }
                }
            }
            return false;
        }
        
        /// <summary>
        /// Does at most one quest action: walking the active quests in order, each is claimed if
        /// possible, otherwise started if it is new at this location, and the walk stops at the
        /// first quest acted on. Returns false for a missing, locked or filtered dev location.
        /// </summary>
        bool CheatCompleteOrStartAnActiveQuestAtLocation(Location location)
        {
            if (location && userProgression.locationProgression.IsLocationUnlocked(location))
            {
                if (settings.IsDevLocationsEnabled() || !location.dev)
                {
                    List<Quest> activeQuests = userProgression.questProgression.GetActiveQuests();
                    foreach (Quest quest2 in activeQuests)
                    {
                        // && binds tighter than ||, so the no-claim-location test applies only to
                        // the started-and-objectives-completed alternative.
                        if (userProgression.questProgression.CanClaimAtLocation(quest2, location) || quest2.GetClaimLocation() == null && userProgression.questProgression.IsQuestStartedAndObjectivesCompleted(quest2))
                        {
                            userProgression.questProgression.ClaimQuest(quest2, false, null, true);
                            return true;
                        }
                        else if (userProgression.questProgression.IsNewQuestAtLocation(quest2, location))
                        {
                            userProgression.questProgression.StartQuest(quest2, true);
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Advances progress by one step: in a dungeon over that dungeon's locations, otherwise
        /// over world locations that are neither in a dungeon nor entrances. It performs the first
        /// quest action it finds, then completes the first location that qualifies, then optionally
        /// summons units, refreshes markers and calls onCheatLevel when it is a valid callback.
        /// </summary>
        public void CheatLevel(bool unlockUnits = true)
        {
            bool inDungeon = dungeonEntranceLocation != null;

            if (inDungeon)
            {
                // The same list is walked twice, first for one quest action, then for one
                // completion.
                var locations = universeDatabase.locationDatabase.GetDungeonLocations(dungeonEntranceLocation);

                foreach (Location location in locations)
                {
                    if (CheatCompleteOrStartAnActiveQuestAtLocation(location))
                    {
                        break;
                    }
                }

                foreach (Location location in locations)
                {
                    if (CheatLocation(location, dungeonLocationMarkers))
                    {
                        break;
                    }
                }
            }
            else
            {
                foreach (Location location in universe.locations)
                {
                    if (!location.IsLocationInDungeon() && !location.isDungeonEntrance)
                    {
                        if (CheatCompleteOrStartAnActiveQuestAtLocation(location))
                        {
                            break;
                        }
                    }
                }

                foreach (Location location in universe.locations)
                {
                    if (!location.IsLocationInDungeon() && !location.isDungeonEntrance)
                    {
                        if (CheatLocation(location, worldLocationMarkers))
                        {
                            break;
                        }
                    }
                }
            }


            // Every unit the progression allows to summon is summoned.
            if (unlockUnits)
            {
                foreach (UnitType unit in universe.units)
                {
                    if (userProgression.unitProgression.CanSummonUnit(unit))
                    {
                        userProgression.unitProgression.SummonUnit(unit.data.id);
                    }
                }
            }

            UpdateLocations();
            
            if (DelegateHelper.IsValidCallback(onCheatLevel))
            {
                onCheatLevel();
            }
        }

        /// <summary>
        /// Should only be used to debug/cheat
        /// </summary>
        public void CheatClaimClaimableAndStartNonLocationQuests()
        {
            List<Quest> claimableQuests = userProgression.questProgression.GetCompletableQuestsWithNoEndLocationSet();
            for(int i = 0; i < claimableQuests.Count; i++)
            {
                Quest claimableQuest = claimableQuests[i];
                userProgression.questProgression.ClaimQuest(claimableQuest, false, null, true);
            }

            List<Quest> activeQuests = userProgression.questProgression.GetActiveQuestsInBuffer();
            for (int i = 0; i < activeQuests.Count; i++)
            {
                Quest activeQuest = activeQuests[i];
                if (userProgression.questProgression.CanStartQuest(activeQuest) && activeQuest.startCriteria.location == null)
                {
                    userProgression.questProgression.StartQuest(activeQuest, true);
                }
            }
        }

        /// <summary>
        /// Shows at most one thing: nothing while a modal is up, otherwise delayed loot and XP,
        /// then, only when online, the daily reward; if none applies it tries to register local
        /// notifications.
        /// </summary>
        public void OnShowWorld()
        {
            if (menuSystems.modalManager.IsModalVisible())
                return;

            if (WorldLootPresenter.TryShowDelayedLootAndXp(menuSystems, userProgression))
                return;

            if (!gameServices.gameEventService.IsOnline())
                return;

            if (menuSystems.DailyRewardMenu.TryShow(0))
                return;

            Globals.Get().localNotificationManager.TryRegisterForNotifications();
        }

        public void ShowActiveUnlockMenu(Location dungeonLocation) {
            menuSystems.ActiveLockMenu.Show(dungeonLocation, this);
        }

        public void BackToWorldFromDungeon()
        {
            dungeonContainer.SetActive(false);
            worldContainer.SetActive(true);

            // The entrance is kept in a local so dungeonEntranceLocation can be cleared before
            // focusing, letting the world bounds apply to the clamp.
            Location entrance = dungeonEntranceLocation;
            dungeonEntranceLocation = null;
            // Without a stored entrance the camera goes to the next location instead; OnShowWorld
            // then runs its popup chain.
            if (entrance != null)
            {
                FocusLocation(entrance.id);
            }
            else
            {
                FocusNextLocation();
            }
            OnShowWorld();
        }

        /// <summary>
        /// dungeonEntranceLocation and allLocationsInDungeon are set first because UpdateDungeon,
        /// the focus clamp and later marker refreshes all read them. The camera goes to the first
        /// location the database lists for this dungeon, clamped to dungeonArea.
        /// </summary>
        public void EnterDungeon(Location dungeonEntrance)
        {
            dungeonEntranceLocation = dungeonEntrance;
            allLocationsInDungeon = universeDatabase.locationDatabase.GetDungeonLocations(dungeonEntrance);

            dungeonContainer.SetActive(true);
            worldContainer.SetActive(false);
            UpdateDungeon();
            FocusLocation(GetLocationMarker(dungeonLocationMarkers, FindFirstLocationInDungeon(dungeonEntrance).id));
            OnShowWorld();
        }

        /// <summary>
        /// Returns the first entry of the database list, or null when the list is null or empty.
        /// </summary>
        Location FindFirstLocationInDungeon(Location dungeonEntranceLocation)
        {
            List<Location> locations = universeDatabase.locationDatabase.GetDungeonLocations(dungeonEntranceLocation);
            if (locations != null && locations.Count > 0)
            {
                return locations[0];
            }
            return null;
        }

        /// <summary>
        /// Start of the level flow. If a story quest popup is shown, the pre-game menu waits until
        /// the quest is claimed and the level-up and loot steps have run, which call back into this
        /// method; otherwise the pre-game menu opens at once with OnPlay as its play callback.
        /// </summary>
        public void StartLevel(Location location)
        {
            bool wasDisplayed = menuSystems.StoryQuestPopup.TryShow(location, () =>
            {
                OnQuestClaimed(location);
            });

            if (!wasDisplayed)
            {
                menuSystems.PreGameMenu.Show (location, dungeonEntranceLocation != null, OnPlay);
            }
        }

        /// <summary>
        /// When a level-up screen is shown, the map, world menu and top bar are hidden and
        /// OnLevelUpComplete runs from its callback; otherwise it continues straight away.
        /// </summary>
        void OnQuestClaimed(Location location)
        {
            bool wasDisplayed = menuSystems.LevelUpMenu.ShowFromWorldMap(0, () =>
            {
                OnLevelUpComplete(location);
            });

            if (wasDisplayed)
            {
                this.gameObject.SetActive(false);
                menuSystems.WorldMenu.gameObject.SetActive(false);
                menuSystems.TopBar.gameObject.SetActive(false);
            }
            else
            {
                OnLevelUpComplete(location);
            }
        }

        /// <summary>
        /// Shows at most one delayed loot reward per call with the map hidden. Closing it re-shows
        /// the map, offers a navigation prompt for the loot and re-enters StartLevel, so the story
        /// popup check runs again before the pre-game menu.
        /// </summary>
        void OnLevelUpComplete(Location location)
        {
            LootRewardResult lootRewardResult = userProgression.rewardInboxProgression.PopNextDelayedLoot();

            if (lootRewardResult != null)
            {
                base.gameObject.SetActive(false);

                WorldLootPresenter.Show(menuSystems, lootRewardResult, () => {
                    WorldLootPresenter.Hide(menuSystems);
                    base.gameObject.SetActive(true);
                    menuSystems.NavigationPrompt.Show(menuSetup.lootRewardNavigationPromptTutorial, lootRewardResult.everything, menuSystems.WorldMenu.OnForceNavigate);
                    StartLevel(location);
                });
            }
            else
            {
                StartLevel(location);
            }
        }

        /// <summary>
        /// Variant with a preset difficulty: the quest popup's pre-game check runs first and the
        /// pre-game menu opens from its callback with that difficulty.
        /// </summary>
        public void StartLevel(Location location, Difficulty difficulty)
        {
            menuSystems.QuestPopup.TryShowPreGame(location, () =>
            {
                menuSystems.PreGameMenu.Show(location, dungeonEntranceLocation != null, OnPlay, null, false, difficulty);
            });
        }
        
        public void ResetZoom()
        {
            SetZoom(defaultCameraZoom);
        }

        /// <summary>
        /// Makes the map visible, optionally restores the Awake height, then centres on locationId
        /// or, when it is null or empty, on what AutoFocus picks.
        /// </summary>
        public void Show(string locationId = null, bool resetZoom = false)
        {
            SetVisible(true);

            menuSystems.WorldMenu.Show (this);
            
            if (resetZoom)
            {
                ResetZoom();
            }
            focusLocationId = locationId;
            AutoFocus();

        }

        /// <summary>
        /// Order of choice: an explicit focusLocationId, then the next location when the last
        /// started location was the latest one, then the last played location.
        /// </summary>
        void AutoFocus()
        {
            if (!string.IsNullOrEmpty(focusLocationId))
            {
                FocusLocation(focusLocationId);
            }
            else if(ApplicationModel.startedLatestLocation)
            {
                FocusNextLocation();
            }
            else
            {
                FocusLastPlayedLocation();
            }
        }

        public void Hide()
        {
            SetVisible(false);
        }

        /// <summary>
        /// Toggles both the camera and this object; the visible flag gates the per-frame refresh
        /// and input in Update.
        /// </summary>
        public void SetVisible(bool visible)
        {
            this.visible = visible;
            worldCamera.gameObject.SetActive(visible);
            this.gameObject.SetActive(visible);
        }

        /// <summary>
        /// Stops music, hides the shared menus and loads the level; dungeonEntranceLocation is
        /// passed along and is null when the level starts from the world map.
        /// </summary>
        public void OnPlay(landetor.Game.Location location, Difficulty difficulty, List<landetor.Game.UnitType> playerUnits, string gameRoundId,  StartGameSeeds startLocationSeeds, Bounty bounty = null)
        {
            //Stop possible music fade out ends here
            soundManager.StopPlaying(SoundCategory.Music);

            menuSystems.WorldMenu.Hide();
            menuSystems.MainNavigationMenus.Hide();
            menuSystems.TopBar.Hide();

            Main.LoadLevel(location, dungeonEntranceLocation, difficulty, playerUnits, gameRoundId, startLocationSeeds.gameplaySeed, startLocationSeeds.unitLootSeed, null);
        }

        #region Debugging

        /// <summary>
        /// Gizmo arrow in the XZ plane. Both ends are pulled in 1.2 units, both are shifted by
        /// offset on x and z, and the head is a triangle one unit back from the tip, 0.5 units to
        /// each side. Example: from (0,0,0) to (10,0,0) gives a shaft from x 1.2 to 7.8 and a head
        /// from a base at x 7.8, z ±0.5, to the tip at 8.8.
        /// </summary>
        void DrawArrow(Vector3 from, Vector3 to, Color color, float offset = 0)
        {
            Vector3 normal = (to - from).normalized;

            from += normal * 1.2f;
            to -= normal * 1.2f;

            from.x += offset;
            from.z += offset;

            to.x += offset;
            to.z += offset;

            Vector3 point = to - normal;
            Vector3 right = point + new Vector3(-normal.z, 0, normal.x) * 0.5f;
            Vector3 left = point + new Vector3(normal.z, 0, -normal.x) * 0.5f;

            Gizmos.color = color;

            Gizmos.DrawLine(from, point);
            Gizmos.DrawLine(right, to);
            Gizmos.DrawLine(left, to);
            Gizmos.DrawLine(right, left);
        }

        /// <summary>
        /// Draws only when both holders and their markers exist, using the markers' marker
        /// transforms as endpoints.
        /// </summary>
        void DrawArrow(LocationMarkerHolder fromLocationMarkerHolder, LocationMarkerHolder toLocationMarkerHolder, Color color, float offset = 0)
        {
            if (fromLocationMarkerHolder && fromLocationMarkerHolder.locationMarker && toLocationMarkerHolder && toLocationMarkerHolder.locationMarker)
            {
                DrawArrow(fromLocationMarkerHolder.locationMarker.marker.transform.position, toLocationMarkerHolder.locationMarker.marker.transform.position, color, offset);
            }
        }

        /// <summary>
        /// Colour code: red from each prerequisite location to the location it unlocks, white from
        /// the start location of the quest whose activity unlocks it, green from the end location
        /// of the quest whose completion unlocks it, and blue from each quest's start location to
        /// its end. The coloured arrows are offset 0.2 so they do not sit on top of red ones
        /// between the same markers.
        /// </summary>
        void DrawWorldLocationArrows(Universe universe, List<LocationMarkerHolder> worldLocationMarkers)
        {
            float offset = 0.2f;
            
            for (int i = 0; i < worldLocationMarkers.Count; i++)
            {
                LocationMarkerHolder holder = worldLocationMarkers[i];

                Location location = universe.GetLocationForLocationMarker(holder.id);
                if (!location)
                {
                    continue;
                }
                
                foreach (Location unlockedLocation in location.unlockCriteria.requiredCompletedOnceLocations)
                {
                    DrawArrow(GetLocationMarker(worldLocationMarkers, unlockedLocation), holder, Color.red, 0.0f);
                }

                if (location.unlockCriteria.unlockedWhenQuestIsActive)
                {
                    DrawArrow(GetLocationMarker(worldLocationMarkers, location.unlockCriteria.unlockedWhenQuestIsActive.startCriteria.location), holder, Color.white, offset);
                }

                if (location.unlockCriteria.unlockedByQuestCompleted)
                {
                    DrawArrow(GetLocationMarker(worldLocationMarkers, location.unlockCriteria.unlockedByQuestCompleted.end.location), holder, Color.green, offset);
                }
            }

            foreach(Quest quest in universe.quests)
            {
                if(quest.startCriteria.location && quest.end.location)
                    DrawArrow(GetLocationMarker(worldLocationMarkers, quest.startCriteria.location), GetLocationMarker(worldLocationMarkers, quest.end.location), Color.blue, offset);
            }
            
        }

        /// <summary>
        /// Builds a fresh marker list from both containers on every gizmo draw, so duplicate ids
        /// across world and dungeon are logged here too.
        /// </summary>
        public void OnDrawGizmos()
        {
            List<LocationMarkerHolder> worldLocationMarkers = new List<LocationMarkerHolder>();
            FindLocationMarkers(worldLocationMarkers, worldLocations);
            FindLocationMarkers(worldLocationMarkers, dungeonLocations);
            DrawWorldLocationArrows(universe, worldLocationMarkers);
        }

        #endregion

        /// <summary>
        /// Scans world markers in order and keeps the last one whose stored state is reached,
        /// startable and not completed; null when none qualifies. It reads the state held on each
        /// marker rather than asking the resolver.
        /// </summary>
        public LocationMarkerHolder GetNextLocationMarker()
        {
            LocationMarkerHolder nextLocationMarkerHolder = null;

            // Must be started but not completed to show path
            for (int i = 0; i < worldLocationMarkers.Count; i++)
            {
                LocationMarkerHolder locationMarkerHolder = worldLocationMarkers[i];

                if (locationMarkerHolder.location != null && locationMarkerHolder.locationMarker)
                {
                    LocationStateResolver.LocationState locationState = locationMarkerHolder.locationMarker.locationState;

                    if (locationState != null && locationState.reached && locationState.canStart && !locationState.completed)
                    {
                        nextLocationMarkerHolder = locationMarkerHolder;
                    }
                }
            }

            return nextLocationMarkerHolder;
        } // Assume only one next location.

    }
}
