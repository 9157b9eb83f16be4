// Stand-in for the Unity engine (UnityEngine.Application and its enums): facts about the running player, the data
// folders (under the folder the LANDETOR_DATA environment variable names, default ./userdata), the log event.
using System;
using System.IO;

namespace UnityEngine
{
    public enum NetworkReachability
    {
        NotReachable = 0,
        ReachableViaCarrierDataNetwork = 1,
        ReachableViaLocalAreaNetwork = 2
    }

    public enum SystemLanguage
    {
        English = 10,
        Unknown = 42
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;

        internal static bool s_QuitRequested;
        private static int s_TargetFrameRate = -1;

        internal static void RaiseLogMessage(string condition, string stackTrace, LogType type)
        {
            LogCallback handler = logMessageReceived;
            if (handler != null) handler(condition, stackTrace, type);
        }

        internal static void Reset()
        {
            logMessageReceived = null;
            s_QuitRequested = false;
            s_TargetFrameRate = -1;
        }

        /// <summary>
        /// These values are fixed in the stub, whereas Unity reports the running player's own
        /// settings and device.
        /// </summary>
        public static bool isEditor { get { return false; } }
        public static bool isPlaying { get { return true; } }
        public static string version { get { return "1.0"; } }
        public static string unityVersion { get { return "5.6.0f3"; } }
        public static string productName { get { return "landetor"; } }
        public static string companyName { get { return "landetor"; } }
        public static string bundleIdentifier { get { return "com.landetor.game"; } }
        public static SystemLanguage systemLanguage { get { return SystemLanguage.English; } }
        public static NetworkReachability internetReachability { get { return NetworkReachability.ReachableViaLocalAreaNetwork; } }

        public static int targetFrameRate
        {
            get { return s_TargetFrameRate; }
            set { s_TargetFrameRate = value; }
        }

        private static string DataRoot
        {
            get
            {
                string root = Environment.GetEnvironmentVariable("LANDETOR_DATA");
                if (string.IsNullOrEmpty(root)) root = Path.Combine(Directory.GetCurrentDirectory(), "userdata");
                return Path.GetFullPath(root);
            }
        }

        public static string persistentDataPath
        {
            get
            {
                string path = Path.Combine(DataRoot, "persistent");
                Directory.CreateDirectory(path);
                return path;
            }
        }

        public static string temporaryCachePath
        {
            get
            {
                string path = Path.Combine(DataRoot, "cache");
                Directory.CreateDirectory(path);
                return path;
            }
        }

        // Opening a browser is the player's part: the stand-in logs the address.
        public static void OpenURL(string url)
        {
            Debug.Log("Application.OpenURL: " + url);
        }

        /// <summary>
        /// Nothing exits here: the first call only sends OnApplicationQuit and later calls do
        /// nothing, whereas Unity closes the player.
        /// </summary>
        public static void Quit()
        {
            if (s_QuitRequested) return;
            s_QuitRequested = true;
            Engine.SendApplicationMessage("OnApplicationQuit", false);
        }
    }
}
