/*
 * Holds one writable, process-wide static unscaled-time value, which starts at zero.
 */
using UnityEngine;

namespace landetor
{
    public static class PGTime
    {
        public static float unscaledTimeSinceStartup = 0;
    }
}
