using System;

namespace TeltaRex.Core
{
    public static class DelegateHelper
    {
        /// <summary>
        /// True when the callback can be invoked, that is when it is not null.
        /// </summary>
        public static bool IsValidCallback(this Delegate callback)
        {
            return callback != null;
        }
    }
}
