// Stand-in for the Unity engine (UnityEngine.Time): simulated time that advances with the frames the host runs.
namespace UnityEngine
{
    public static class Time
    {
        internal static float s_Time;
        internal static float s_DeltaTime;
        internal static float s_UnscaledTime;
        internal static float s_UnscaledDeltaTime;
        internal static float s_FixedTime;
        internal static float s_TimeSinceLevelLoadStart;
        internal static bool s_InFixedStep;
        internal static int s_FrameCount;
        private static float s_TimeScale = 1f;
        private static float s_FixedDeltaTime = 0.02f;

        internal static void Reset()
        {
            s_Time = 0f;
            s_DeltaTime = 0f;
            s_UnscaledTime = 0f;
            s_UnscaledDeltaTime = 0f;
            s_FixedTime = 0f;
            s_TimeSinceLevelLoadStart = 0f;
            s_InFixedStep = false;
            s_FrameCount = 0;
            s_TimeScale = 1f;
            s_FixedDeltaTime = 0.02f;
        }

        // Inside FixedUpdate, time and deltaTime give the fixed-step values, as in Unity.
        public static float time { get { return s_InFixedStep ? s_FixedTime : s_Time; } }
        public static float deltaTime { get { return s_InFixedStep ? s_FixedDeltaTime : s_DeltaTime; } }
        public static float unscaledTime { get { return s_UnscaledTime; } }
        public static float unscaledDeltaTime { get { return s_UnscaledDeltaTime; } }
        /// <summary>
        /// Unity's realtimeSinceStartup reads the real clock and keeps rising within a frame. This
        /// stub returns the unscaled frame time instead, so the value stays the same until the host
        /// advances a frame.
        /// </summary>
        public static float realtimeSinceStartup { get { return s_UnscaledTime; } }
        public static float timeSinceLevelLoad { get { return s_Time - s_TimeSinceLevelLoadStart; } }
        public static int frameCount { get { return s_FrameCount; } }

        public static float fixedDeltaTime
        {
            get { return s_FixedDeltaTime; }
            set { s_FixedDeltaTime = value > 0.0001f ? value : 0.0001f; }
        }

        public static float timeScale
        {
            get { return s_TimeScale; }
            set { s_TimeScale = value < 0f ? 0f : value; }
        }
    }
}
