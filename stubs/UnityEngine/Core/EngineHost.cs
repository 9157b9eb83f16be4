// Stand-in for the Unity engine: the host side, which the Unity player itself would do. The start program and the
// tests call it to run frames, to press keys and move the mouse for Input, to register what each scene holds, and
// to start every test on a clean engine. Project code never calls it.
using System;

namespace UnityEngine
{
    public static class EngineHost
    {
        private static float s_FrameTime = 1f / 60f;

        // Unscaled seconds one frame advances Time by (default 1/60 s; Time.fixedDeltaTime starts at 0.02 s).
        public static float FrameTime
        {
            get { return s_FrameTime; }
            set { s_FrameTime = value > 0f ? value : 1f / 60f; }
        }

        // One frame: pending scene loads, Start, FixedUpdate steps (with WaitForFixedUpdate), Update, Invoke,
        // coroutines, LateUpdate, WaitForEndOfFrame, then the destroys and scene loads asked for during the frame.
        public static void RunFrame()
        {
            if (Engine.s_InFrame) throw new InvalidOperationException("EngineHost.RunFrame called from inside a frame.");
            Engine.RunFrame(s_FrameTime);
        }

        public static void RunFrames(int count)
        {
            for (int i = 0; i < count; i++) RunFrame();
        }

        // Runs frames until the condition holds (checked before each frame) or maxFrames ran; true if it holds.
        // realTimePerFrame > 0 sleeps that long between frames, for work that waits on the network.
        public static bool RunUntil(Func<bool> condition, int maxFrames, int realTimePerFrameMs = 0)
        {
            for (int i = 0; i < maxFrames; i++)
            {
                if (condition()) return true;
                RunFrame();
                if (realTimePerFrameMs > 0) System.Threading.Thread.Sleep(realTimePerFrameMs);
            }
            return condition();
        }

        // Input for the next frame: GetKeyDown/GetKeyUp hold for the one frame after the press/release.
        public static void PressKey(KeyCode key) { Input.Press(key); }
        public static void ReleaseKey(KeyCode key) { Input.Release(key); }
        public static void PressMouseButton(int button) { Input.Press(KeyCode.Mouse0 + button); }
        public static void ReleaseMouseButton(int button) { Input.Release(KeyCode.Mouse0 + button); }
        public static void SetMousePosition(Vector3 position) { Input.SetMousePosition(position); }
        public static void SetTouches(params Touch[] touches) { Input.SetTouches(touches); }

        // What a scene holds: the action creates its objects (new GameObject(...).AddComponent<...>()) when the scene
        // loads. The fallback is asked for names no one registered (return null if it has none either).
        public static void RegisterScene(string sceneName, Action content) { SceneManagement.SceneManager.Register(sceneName, content); }
        public static void SetSceneFallback(Func<string, Action> fallback) { SceneManagement.SceneManager.SetFallback(fallback); }

        // Loads a scene at once, as SceneManager.LoadScene would at the end of the frame.
        public static void LoadScene(string sceneName)
        {
            SceneManagement.SceneManager.LoadScene(sceneName);
            SceneManagement.SceneManager.ProcessLoads();
        }

        // The name of the scene last loaded in Single mode.
        public static string ActiveSceneName { get { return SceneManagement.SceneManager.ActiveSceneName; } }

        // The player gaining/losing focus or being paused/resumed: OnApplicationFocus / OnApplicationPause.
        public static void SetApplicationFocus(bool hasFocus) { Engine.SendApplicationMessage("OnApplicationFocus", hasFocus); }
        public static void SetApplicationPause(bool paused) { Engine.SendApplicationMessage("OnApplicationPause", paused); }

        // True once project code called Application.Quit.
        public static bool QuitRequested { get { return Application.s_QuitRequested; } }

        // A clean engine: every object destroyed (OnDisable/OnDestroy run), coroutines and invokes dropped, time, input,
        // scene registry and log listeners reset.
        public static void Reset()
        {
            Engine.Reset();
            Time.Reset();
            Input.Reset();
            SceneManagement.SceneManager.Reset();
            Application.Reset();
            Screen.Reset();
        }
    }
}
