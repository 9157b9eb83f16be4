// Stand-in for the Unity engine (UnityEngine.Screen, UnityEngine.ScreenOrientation): the display the player runs on.
// The stand-in's screen is a portrait phone screen of 1080 x 1920 pixels at 160 dpi; turning it to landscape swaps
// width and height.
namespace UnityEngine
{
    public enum ScreenOrientation
    {
        Unknown = 0,
        Portrait = 1,
        PortraitUpsideDown = 2,
        LandscapeLeft = 3,
        LandscapeRight = 4,
        AutoRotation = 5
    }

    public static class Screen
    {
        private const int ShortSide = 1080;
        private const int LongSide = 1920;
        private static ScreenOrientation s_Orientation = ScreenOrientation.Portrait;

        private static bool Landscape
        {
            get { return s_Orientation == ScreenOrientation.LandscapeLeft || s_Orientation == ScreenOrientation.LandscapeRight; }
        }

        public static int width { get { return Landscape ? LongSide : ShortSide; } }

        public static int height { get { return Landscape ? ShortSide : LongSide; } }

        public static float dpi { get { return 160f; } }

        public static ScreenOrientation orientation
        {
            get { return s_Orientation; }
            set { s_Orientation = value; }
        }

        internal static void Reset()
        {
            s_Orientation = ScreenOrientation.Portrait;
        }
    }
}
