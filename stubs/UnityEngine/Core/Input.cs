// Stand-in for the Unity engine (UnityEngine.Input, Touch, TouchPhase): the input state of the current frame. The
// host sets it (EngineHost.PressKey, SetMousePosition, ...); "Down"/"Up" hold for the one frame after the change.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TouchPhase
    {
        Began = 0,
        Moved = 1,
        Stationary = 2,
        Ended = 3,
        Canceled = 4
    }

    public struct Touch
    {
        private int m_FingerId;
        private Vector2 m_Position;
        private TouchPhase m_Phase;
        private float m_Pressure;

        // A touch as the host reports it; a screen without pressure sensing reports 1.
        public Touch(int fingerId, Vector2 position, TouchPhase phase, float pressure = 1f)
        {
            m_FingerId = fingerId;
            m_Position = position;
            m_Phase = phase;
            m_Pressure = pressure;
        }

        public int fingerId { get { return m_FingerId; } set { m_FingerId = value; } }
        public Vector2 position { get { return m_Position; } set { m_Position = value; } }
        public TouchPhase phase { get { return m_Phase; } set { m_Phase = value; } }
        public float pressure { get { return m_Pressure; } set { m_Pressure = value; } }
    }

    public static class Input
    {
        private static readonly HashSet<KeyCode> s_Held = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> s_Down = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> s_Up = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> s_PendingDown = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> s_PendingUp = new HashSet<KeyCode>();
        private static readonly List<Touch> s_Touches = new List<Touch>();
        private static Vector3 s_MousePosition;

        internal static void Reset()
        {
            s_Held.Clear();
            s_Down.Clear();
            s_Up.Clear();
            s_PendingDown.Clear();
            s_PendingUp.Clear();
            s_Touches.Clear();
            s_MousePosition = Vector3.zero;
        }

        internal static void Press(KeyCode key)
        {
            if (s_Held.Add(key)) s_PendingDown.Add(key);
        }

        internal static void Release(KeyCode key)
        {
            if (s_Held.Remove(key)) s_PendingUp.Add(key);
        }

        internal static void SetMousePosition(Vector3 position) { s_MousePosition = position; }


        internal static void SetTouches(Touch[] touches)
        {
            s_Touches.Clear();
            if (touches != null) s_Touches.AddRange(touches);
        }

        // Presses and releases made between frames show as Down/Up during the next frame.
        internal static void BeginFrame()
        {
            s_Down.Clear();
            s_Up.Clear();
            s_Down.UnionWith(s_PendingDown);
            s_Up.UnionWith(s_PendingUp);
            s_PendingDown.Clear();
            s_PendingUp.Clear();
        }

        internal static void EndFrame()
        {
            s_Down.Clear();
            s_Up.Clear();
        }

        public static bool GetKey(KeyCode key) { return s_Held.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return s_Down.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return s_Up.Contains(key); }

        public static bool GetMouseButton(int button) { return s_Held.Contains(KeyCode.Mouse0 + button); }
        public static bool GetMouseButtonDown(int button) { return s_Down.Contains(KeyCode.Mouse0 + button); }
        public static bool GetMouseButtonUp(int button) { return s_Up.Contains(KeyCode.Mouse0 + button); }

        public static Vector3 mousePosition { get { return s_MousePosition; } }

        // The host moves no axis: each one reads 0.
        public static float GetAxis(string axisName)
        {
            return 0f;
        }

        // Unity's default input settings: "Fire1" is the left mouse button or left control.
        public static bool GetButtonDown(string buttonName)
        {
            if (buttonName == "Fire1") return GetMouseButtonDown(0) || GetKeyDown(KeyCode.LeftControl);
            return false;
        }

        public static int touchCount { get { return s_Touches.Count; } }

        public static Touch GetTouch(int index)
        {
            if (index < 0 || index >= s_Touches.Count) throw new UnityException("Index out of bounds.");
            return s_Touches[index];
        }
    }
}
