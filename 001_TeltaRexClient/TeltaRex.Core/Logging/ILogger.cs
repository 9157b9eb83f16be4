using System;

namespace TeltaRex.Core.Logging
{
    /// <summary>
    /// Where log lines go. SPLogger writes through one; UnityLogger is the plain one.
    /// </summary>
    public interface ILogger
    {
        void LogDebug(string message);
        void LogWarning(string message);
        void LogError(string message);
        void LogException(Exception exception);
    }
}
