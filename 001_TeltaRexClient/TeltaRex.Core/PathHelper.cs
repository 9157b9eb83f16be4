using UnityEngine;

namespace TeltaRex.Core
{
    /// <summary>
    /// Folders the client writes to: persistent data survives app updates, cache data may be
    /// cleared by the system.
    /// </summary>
    public static class PathHelper
    {
        public static string GetPersistantDataPath()
        {
            return Application.persistentDataPath;
        }

        public static string GetCacheDataPath()
        {
            return Application.temporaryCachePath;
        }
    }
}
