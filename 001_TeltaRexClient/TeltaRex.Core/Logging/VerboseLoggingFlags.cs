using System;

namespace TeltaRex.Core.Logging
{
    /// <summary>
    /// Categories of verbose debug logs that the settings can switch on one by one. None is
    /// always logged. The client library writes Network and Analytic, the game's settings use
    /// NETWORK and TRACKING: each pair names the same flag.
    /// </summary>
    [Flags]
    public enum VerboseLoggingFlags
    {
        None = 0,
        NETWORK = 1,
        TRACKING = 2,
        Network = NETWORK,
        Analytic = TRACKING
    }
}
