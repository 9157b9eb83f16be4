// Stand-in for the Unity engine (UnityEngine.GUI, GUILayout, Gizmos): immediate-mode drawing for debugging. The
// stand-in draws nothing and sends no GUI events, so no button is ever clicked.
namespace UnityEngine
{
    public static class GUI
    {
        public static bool Button(Rect position, string text) { return false; }
    }

    public static class GUILayout
    {
        public static void BeginHorizontal(params object[] options) { }
        public static void EndHorizontal() { }
        public static bool Button(string text, params object[] options) { return false; }
        public static void Label(string text, params object[] options) { }
    }

    public static class Gizmos
    {
        private static Color s_Color = Color.white;

        public static Color color { get { return s_Color; } set { s_Color = value; } }

        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
    }
}
