using System.Runtime.InteropServices;

namespace King.Sdk
{
    /// <summary>
    /// One extra of an app invocation handed to ksdk_on_app_invoked. The native side sees an array
    /// of { const char* key; const char* value; }.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct KeyValuePair
    {
        public string Key;
        public string Value;
    }
}
