using System.Runtime.InteropServices;

namespace King.Sdk
{
    /// <summary>
    /// One configuration value handed to ksdk_init. The native side sees an array of
    /// { int key; const char* value; } in the platform's natural layout.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct InitParameter
    {
        public ConfigKey Key;
        public string Value;
    }
}
