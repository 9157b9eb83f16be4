// The start's part of the Unity player: what each scene the code loads holds. Scenes are not written out; each one
// holds the entry component that the game's code expects there, and the Unity stand-in fills its unset prefab and
// scene references with blank placeholders.
using System;
using System.Linq;
using landetor.Game;
using landetor.GameLogic;
using landetor.Menu;
using UnityEngine;

namespace landetor.Player
{
    public static class Scenes
    {
        /// <summary>
        /// Registers every scene name the code loads. A name that no scene below has is either a MonoBehaviour type of
        /// the game (that component alone, as opening such a scene in the editor would give) or a level scene (Main).
        /// </summary>
        public static void Register()
        {
            EngineHost.RegisterScene("Loader", () =>
            {
                CreateGlobalDataHolder();
                new GameObject("Loader").AddComponent<Loader>();
            });
            EngineHost.RegisterScene("Empty", () => { });
            EngineHost.RegisterScene("World", CreateWorld);
            foreach (string area in Loader.worldScenes)
            {
                EngineHost.RegisterScene(area, () => { });
            }
            EngineHost.RegisterScene("Intro_01", CreateIntro);
            EngineHost.RegisterScene("Intro_02", CreateIntro2);
            EngineHost.RegisterScene("Intro_03", CreateIntro2);
            // The unit playground scene holds a battle ("Main") for its sequences to play on, and the units and location
            // its inspector names.
            EngineHost.RegisterScene("UnitPlayground", () =>
            {
                new GameObject("Main").AddComponent<Main>();
                var playground = new GameObject("UnitPlayground").AddComponent<UnitPlayground>();
                Universe universe = Data().universe;
                playground.defaultUnit = universe.units.Find(unit => unit.data.id == "unit_red");
                playground.enemySmall = universe.units.Find(unit => unit.data.id == "unit_small");
                playground.enemyIndestructible = universe.units.Find(unit => unit.data.id == "unit_indestructible");
                playground.location = universe.standardLocations.firstLocation;
            });
            EngineHost.SetSceneFallback(SceneOf);
        }

        /// <summary>
        /// Opens the first scene as the player does: the boot scene "Loader" unless another is named. Every first
        /// scene holds the "GlobalDataHolder" that Globals reads.
        /// </summary>
        public static void Start(string firstScene)
        {
            if (firstScene != "Loader")
            {
                // Made before the scene loads, so kept through that load.
                UnityEngine.Object.DontDestroyOnLoad(CreateGlobalDataHolder());
            }
            EngineHost.LoadScene(firstScene);
        }

        private static GameObject CreateGlobalDataHolder()
        {
            GameObject holder = GameObject.Find("GlobalDataHolder");
            if (holder == null)
            {
                holder = new GameObject("GlobalDataHolder");
                holder.AddComponent<GlobalDataHolder>().globalData = GlobalData.Load();
            }
            return holder;
        }

        private static GlobalData Data()
        {
            return Globals.GetDontCreate() ? Globals.GetDontCreate().globalData : GlobalDataHolder.GetGlobalData();
        }

        /// <summary>
        /// The story intro: the intro setup's dialogs, and the battle (Main, an object of its own, as IntroMain switches
        /// its own object off when it enables the battle) switched off until the summons are done.
        /// </summary>
        private static void CreateIntro()
        {
            var intro = new GameObject("IntroMain").AddComponent<IntroMain>();
            // The placeholder its unset main got would be a second, running battle: the scene's own Main replaces it.
            UnityEngine.Object.DestroyImmediate(intro.main.gameObject);
            foreach (IntroSetup.Dialog dialog in Data().universe.introSetup.dialogs)
            {
                intro.dialogs.Add(new IntroMain.Dialog { metaTutorial = dialog.metaTutorial, delay = dialog.delay });
            }
            var main = new GameObject("Main");
            main.SetActive(false);
            intro.main = main.AddComponent<Main>();
        }

        /// <summary>
        /// The replayed intro battle; the dialog over the chest opening is an asset of its own.
        /// </summary>
        private static void CreateIntro2()
        {
            var intro = new GameObject("IntroMain2").AddComponent<IntroMain2>();
            intro.chestOpeningDialog.metaTutorial = Resources.Load<MetaTutorial>("IntroChestOpeningDialog");
        }

        /// <summary>
        /// The world map with the assets its scene refers to, and a location marker for each location that has one,
        /// under the world's or the dungeons' marker container.
        /// </summary>
        private static void CreateWorld()
        {
            GlobalData globalData = Data();
            var worldMap = new GameObject("WorldMap").AddComponent<WorldMap>();
            worldMap.universe = globalData.universe;
            worldMap.menuSetup = globalData.menuSetup;
            worldMap.raycastableLayers = globalData.raycastableLayers;
            foreach (Location location in globalData.universe.locations)
            {
                if (string.IsNullOrEmpty(location.locationMarkerId))
                {
                    continue;
                }
                var marker = new GameObject(location.locationMarkerId).AddComponent<LocationMarkerHolder>();
                marker.id = location.locationMarkerId;
                GameObject container = location.IsLocationInDungeon() ? worldMap.dungeonLocations : worldMap.worldLocations;
                marker.transform.SetParent(container.transform, false);
            }
        }

        private static Action SceneOf(string sceneName)
        {
            Type type = typeof(Globals).Assembly.GetTypes()
                .FirstOrDefault(t => t.Name == sceneName && typeof(MonoBehaviour).IsAssignableFrom(t) && !t.IsAbstract);
            if (type != null)
            {
                return () => new GameObject(sceneName).AddComponent(type);
            }
            return () => new GameObject("Main").AddComponent<Main>();
        }
    }
}
