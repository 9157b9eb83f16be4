// Stand-in for the Unity engine (UnityEngine.SystemInfo): facts about the machine the player runs on.
using System;
using System.Runtime.InteropServices;

namespace UnityEngine
{
    public static class SystemInfo
    {
        public static string deviceModel { get { return "PC (" + Environment.MachineName + ")"; } }

        public static string operatingSystem { get { return RuntimeInformation.OSDescription; } }
    }
}
