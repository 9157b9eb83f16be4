using System;

namespace TeltaRex.Core
{
    /// <summary>
    /// Unique ids for install ids, client secrets, event ids and game round ids.
    /// </summary>
    public static class IdGenerator
    {
        /// <summary>
        /// 32 lowercase hex digits from a new random GUID.
        /// </summary>
        public static string GenerateId()
        {
            return Guid.NewGuid().ToString("N");
        }
    }
}
