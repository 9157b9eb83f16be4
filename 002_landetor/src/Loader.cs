/*
 * Moves the game between scenes behind a fading loading screen and, on first start, picks the
 * first scene from the player's progression. LoadScene queues a scene name in the static
 * loadScenes list and sets shouldLoad. Update then fades the screen in, swaps to the Empty scene
 * and starts Load, which begins async loads held back from activation and shows a percentage. When
 * every operation is done, Update fades the screen out and clears both lists, and only then does
 * LoadScene accept a new request. The instance survives scene changes through DontDestroyOnLoad.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TeltaRex.Client;
using Source.Ui;
using landetor.Client.Services;
using landetor.Common;
using landetor.Content;
using landetor.Game;
using landetor.UserProgress;
using landetor.Assets.Source.Client.Response;
using TeltaRex.Client.API.DataTypes;
using TeltaRex.Core.Logging;
using UnityEngine;
using UnityEngine.SceneManagement;
using Random = System.Random;

namespace landetor
{
    public class Loader : MonoBehaviour
    {
        public GameObject root;
        public CanvasGroup canvasGroup;
        public List<GameObject> loadingScreensPrefabs;
        
        private bool isDone;
        /// <summary>
        /// These are static so LoadScene can queue a scene from any scene, even before a Loader
        /// exists; a new instance's Update then picks up the queued request.
        /// </summary>
        private static Loader loader;
        private static bool shouldLoad;
        private static bool emptySceneLoaded;
        private static readonly List<string> loadScenes = new List<string>();
        private readonly List<AsyncOperation> loadingOperations = new List<AsyncOperation>();
        private LoadingScreen loadingScreen;
        public static string[] worldScenes = {"World_Area_01", "World_Area_02", "World_Area_03"};

        /// <summary>
        /// Alpha of the loading canvas, from 0 to 1. It starts at 1, so a fresh Loader is fully
        /// covered and goes straight to the Empty scene.
        /// </summary>
        private float fade = 1f;

        public static bool Started()
        {
            // Unity's bool conversion on the static field: false until some Loader's Start has
            // run, or once that instance is destroyed.
            return loader; 
        }


        void Awake()
        {
            Screen.orientation = ScreenOrientation.LandscapeLeft;
            Screen.orientation = ScreenOrientation.Portrait;    
        }

        private void Start()
        {
            Application.targetFrameRate = 60;
            loader = this;
            StartNewLoad();

            // An empty queue means no LoadScene call led here, so progression picks the scene. The
            // intro loads until two units are summoned. After that, the first level loads, or
            // Intro_03 for experiment group 2, until it is completed. Otherwise the world loads.
            if (loadScenes.Count == 0)
            {
                Globals globals = Globals.Get();
                Universe universe = globals.universe;
                UserProgression userProgression = globals.userProgression;
                
                // startedLatestLocation is set while the tutorial stop location has not been
                // completed once on Easy.
                if(!userProgression.locationProgression.HasCompletedOnce(universe.standardLocations.locationMarkerTutorialStopLocation, Difficulty.Easy))
                {
                    ApplicationModel.startedLatestLocation = true;
                }

                if (!userProgression.ftueProgression.SummonedFirstUnit() || !userProgression.ftueProgression.SummonedSecondUnit())
                {
                    LoadIntro(userProgression);
                }
                else if (!userProgression.ftueProgression.FirstLocationCompleted())
                {
                    int intro = userProgression.experimentsProgression.GetAndAssignGroupForExperiment(ExperimentId.Intro);
                    if (intro == 2)
                    {
                        LoadScene("Intro_03");
                    }
                    else
                    {
                        LoadFirstLevel(userProgression, universe);
                    }
                }
                else
                {
                    LoadWorld();
                }
            }

            // Keeps this object, with its loading screen, alive across the Single-mode scene loads
            // it starts itself.
            DontDestroyOnLoad(gameObject);
        }

        private void StartNewLoad()
        {
            InstantiateLoadingScreen();
        }


        private void InstantiateLoadingScreen()
        {
            if (loadingScreen)
            {
                Destroy(loadingScreen.gameObject);
            }

            // Seeded with the current second, so launches within the same second pick the same
            // prefab. The prefab list must not be empty, because indexing an empty list throws.
            Random rand = new Random(DateTime.Now.Second);
            loadingScreen =
                landetor.Common.RenderUtil.InstantiatePrefab<LoadingScreen>(
                    loadingScreensPrefabs[rand.Next(loadingScreensPrefabs.Count)],
                    canvasGroup.transform,
                    -1);
        }

        private void Update()
        {
            // Each request has three stages: fade in until fade reaches 1, switch to Empty, and on
            // a later frame start Load and reset both flags. At 60 fps each frame adds about
            // 1/60/0.2 ≈ 0.083, so the fade takes about 12 frames.
            if (shouldLoad)
            {
                if (emptySceneLoaded)
                {
                    isDone = false;
                    StartCoroutine(Load());
                    shouldLoad = false;
                    emptySceneLoaded = false;
                }
                else
                {
                    // Fade In
                    if (fade >= 1f)
                    {
                        // Replaces the current scene with Empty before the real scenes begin
                        // loading; emptySceneLoaded lets the next Update start them.
                        SceneManager.LoadScene("Empty");
                        emptySceneLoaded = true;
                    }
                    else
                    {
                        root.SetActive(true);
                        const float duration = .2f;
                        fade += Time.deltaTime / duration;
                        canvasGroup.alpha = fade;
                    }
                }
            }

            if (IsLoadingDone())
            {
                if (fade > 0)
                {
                    // fade out
                    const float duration = .2f;
                    fade -= Time.deltaTime / duration;
                    canvasGroup.alpha = fade;
                    // This runs on every frame of the fade-out, not just once.
                    Globals.Get().gameServices.gameTrackingServices.TrackLoadingCompleted();
                }
                else
                {
                    // Clearing the lists makes IsLoadingDone false again and lets LoadScene take a
                    // new scene.
                    root.SetActive(false);
                    loadingOperations.Clear();
                    loadScenes.Clear();
                }
            }
        }

        private bool IsLoadingDone()
        {
            for (int i = 0; i < loadingOperations.Count; i++)
            {
                AsyncOperation loading = loadingOperations[i];
                if (!loading.isDone)
                {
                    return false;
                }
            }

            // False when there are no operations, so an idle Loader neither fades out nor clears
            // anything.
            return loadingOperations.Count > 0;
        }

        private float GetProgress()
        {
            float progress = 0;
            for (int i = 0; i < loadingOperations.Count; i++)
            {
                AsyncOperation loading = loadingOperations[i];
                // Each pass overwrites the value, so the result is the last operation's progress.
                progress = loading.progress;
            }

            return progress;
        }

        private void ActivateScenes()
        {
            for (int i = 0; i < loadingOperations.Count; i++)
            {
                AsyncOperation loading = loadingOperations[i];
                loading.allowSceneActivation = true;
            }
        }

        private IEnumerator Load()
        {
            int index = 0;
            foreach (string scene in loadScenes)
            {
                // The first scene replaces everything and the rest load additively. Priorities
                // count down from 20: World gets 20, then World_Area_01 to 03 get 19, 18 and 17.
                AsyncOperation loadingOperation = SceneManager.LoadSceneAsync(scene,
                    index == 0 ? LoadSceneMode.Single : LoadSceneMode.Additive);
                loadingOperation.priority = 20 - (index++);
                // While activation is held back, Unity stops each operation at progress 0.9. That
                // is why 0.8999 and up counts as complete below.
                loadingOperation.allowSceneActivation = false;
                loadingOperations.Add(loadingOperation);
            }

            while (!isDone)
            {
                float progress = GetProgress();

                //Loading completes a .9f, should show as loaded to the player
                if (progress >= 0.8999f)
                {
                    progress = 1;
                }

                if (loadingScreen && loadingScreen.loadingProgress)
                {
                    loadingScreen.loadingProgress.text = (progress * 100f).ToString("F0") + "%";
                }

                // All queued scenes are activated together, and isDone ends the loop.
                if (progress >= 1)
                {
                    ActivateScenes();
                    isDone = true;
                }

                yield return null;
            }

            yield return null;
        }

        public static void LoadWorld()
        {
            // LoadScene resets the queue to World alone; the area scenes are then appended behind
            // it so Load opens them additively.
            LoadScene("World");

            foreach (string name in worldScenes)
            {
                loadScenes.Add(name);
            }
        }

        public static void LoadIntro(UserProgression userProgression)
        {
            // Experiment group 1 gets Intro_02, group 2 gets Intro_03, and any other group gets
            // Intro_01.
            if (userProgression.experimentsProgression.GetAndAssignGroupForExperiment(ExperimentId.Intro) == 1)
            {
                LoadScene("Intro_02");
            }
            else if (userProgression.experimentsProgression.GetAndAssignGroupForExperiment(ExperimentId.Intro) == 2)
            {
                LoadScene("Intro_03");
            }
            else
            {
                LoadScene("Intro_01");
            }
        }

        public static void LoadFirstLevel(UserProgression userProgression, Universe universe)
        {
            ApplicationModel.startedLatestLocation = true;
            Location location = universe.standardLocations.firstLocation;
            List<UnitType> playerUnits = userProgression.unitProgression.GetUnitLineup(location.GetExperimentLevel().playerUnitColors);
            // The location starts asynchronously. On success the callback loads the level with the
            // round id and seeds from the response; on failure it falls back to the world.
            userProgression.locationProgression.StartLocation(location,
                playerUnits, Difficulty.Easy, (startLocationResponse, failure) =>
                {
                    if (failure == null)
                    {
                        Main.LoadLevel(location,
                            null, Difficulty.Easy, playerUnits,
                            startLocationResponse.gameRoundId,
                            startLocationResponse.startGameSeeds.gameplaySeed,
                            startLocationResponse.startGameSeeds.unitLootSeed);
                    }
                    else
                    {
                        LoadWorld();
                    }
                });
        }

        public static void LoadScene(string scene)
        {
            Globals.Get().gameServices.gameTrackingServices.loadingTimeTracker.StartLoading(scene);
            SPLogger.LogDebug("Loading scene: " + scene, VerboseLoggingFlags.None);
            // Only one request at a time: a call while scenes are still queued is logged and
            // ignored, and shouldLoad is left unchanged.
            if (loadScenes.Count > 0)
            {
                string loadScenesString = string.Empty;
                foreach (string loadScene in loadScenes)
                {
                    loadScenesString += loadScene + ", ";
                }

                Debug.LogError("Trying to load scene: " + scene + " while scenes are being loaded " + loadScenesString);
                return;
            }

            // Without a live Loader, the Loader scene is loaded. Its Start finds the queued scene
            // and skips choosing one from progression.
            if (loader)
            {
                loader.StartNewLoad();
            }
            else
            {
                SceneManager.LoadScene("Loader");
            }

            // The time scale is reset to 1 so the fades, which use Time.deltaTime, run at normal
            // speed.
            TimeScaler.Get().SetTimeScale(1);

            shouldLoad = true;
            loadScenes.Clear();
            loadScenes.Add(scene);
        }
    }
}
