// Stand-in for the Unity engine (UnityEngine.SceneManagement.SceneManager, LoadSceneMode, UnityEngine.AsyncOperation):
// scenes are not files here; the host registers, per scene name, what the scene holds (EngineHost.RegisterScene).
// Loading a scene in Single mode ends the objects of the loaded scenes (not the DontDestroyOnLoad ones), then creates
// what was registered. LoadScene takes effect at the end of the frame; LoadSceneAsync completes on a later frame.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
        internal float m_Progress;
        internal bool m_IsDone;
        private bool m_AllowSceneActivation = true;
        private int m_Priority;

        public bool isDone { get { return m_IsDone; } }

        public float progress { get { return m_Progress; } }

        /// <summary>
        /// The value is only stored: ProcessLoads activates async loads strictly in request order
        /// and never reads it, unlike Unity, where a higher priority changes the order in which
        /// queued async operations run.
        /// </summary>
        public int priority
        {
            get { return m_Priority; }
            set { m_Priority = value; }
        }

        public bool allowSceneActivation
        {
            get { return m_AllowSceneActivation; }
            set { m_AllowSceneActivation = value; }
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single = 0,
        Additive = 1
    }

    public static class SceneManager
    {
        private sealed class PendingLoad
        {
            public string name;
            public LoadSceneMode mode;
            public Action content;
            public AsyncOperation operation;
            public int requestFrame;
        }

        private static readonly Dictionary<string, Action> s_Registry = new Dictionary<string, Action>();
        private static readonly List<PendingLoad> s_Pending = new List<PendingLoad>();
        private static Func<string, Action> s_Fallback;
        private static int s_NextHandle = 1;
        private static int s_ActiveScene = 1;
        private static int s_LoadingScene;
        private static string s_ActiveSceneName = string.Empty;

        internal static int SceneForNewObjects { get { return s_LoadingScene != 0 ? s_LoadingScene : s_ActiveScene; } }

        internal static string ActiveSceneName { get { return s_ActiveSceneName; } }

        internal static void Reset()
        {
            s_Registry.Clear();
            s_Pending.Clear();
            s_Fallback = null;
            s_NextHandle = 1;
            s_ActiveScene = 1;
            s_LoadingScene = 0;
            s_ActiveSceneName = string.Empty;
        }

        internal static void Register(string sceneName, Action content) { s_Registry[sceneName] = content; }

        internal static void SetFallback(Func<string, Action> fallback) { s_Fallback = fallback; }

        private static Action Resolve(string sceneName)
        {
            Action content;
            if (sceneName != null && s_Registry.TryGetValue(sceneName, out content)) return content;
            if (sceneName != null && s_Fallback != null)
            {
                content = s_Fallback(sceneName);
                if (content != null) return content;
            }
            Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
            return null;
        }

        public static void LoadScene(string sceneName)
        {
            LoadScene(sceneName, LoadSceneMode.Single);
        }

        public static void LoadScene(string sceneName, LoadSceneMode mode)
        {
            Action content = Resolve(sceneName);
            if (content == null) return;
            s_Pending.Add(new PendingLoad { name = sceneName, mode = mode, content = content, requestFrame = Time.frameCount });
        }

        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            return LoadSceneAsync(sceneName, LoadSceneMode.Single);
        }

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            Action content = Resolve(sceneName);
            if (content == null) return null;
            var operation = new AsyncOperation();
            s_Pending.Add(new PendingLoad { name = sceneName, mode = mode, content = content, operation = operation, requestFrame = Time.frameCount });
            return operation;
        }

        // Called by the player loop at the start and the end of each frame.
        internal static void ProcessLoads()
        {
            if (s_Pending.Count == 0) return;
            bool asyncBlocked = false;
            foreach (PendingLoad load in s_Pending.ToArray())
            {
                if (load.operation == null)
                {
                    s_Pending.Remove(load);
                    Load(load);
                    continue;
                }
                // An async load waits until at least the frame after its request, and its progress
                // stays 0 until then and jumps straight to 0.9 on that frame, unlike Unity, which
                // raises progress step by step as the scene loads.
                if (Time.frameCount <= load.requestFrame) { asyncBlocked = true; continue; }
                // loaded in the background; it waits at 90% until activation is allowed, in request order
                if (load.operation.m_Progress < 0.9f) load.operation.m_Progress = 0.9f;
                if (asyncBlocked || !load.operation.allowSceneActivation)
                {
                    asyncBlocked = true;
                    continue;
                }
                s_Pending.Remove(load);
                Load(load);
                load.operation.m_Progress = 1f;
                load.operation.m_IsDone = true;
            }
        }

        private static void Load(PendingLoad load)
        {
            int handle = ++s_NextHandle;
            if (load.mode == LoadSceneMode.Single)
            {
                Engine.UnloadSceneObjects();
                s_ActiveScene = handle;
                s_ActiveSceneName = load.name;
                Time.s_TimeSinceLevelLoadStart = Time.s_Time;
            }
            s_LoadingScene = handle;
            try
            {
                Engine.RunSceneContent(load.content);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            finally
            {
                s_LoadingScene = 0;
            }
        }
    }
}
