/*
 * Implements ILogger by handing each call unchanged to the matching UnityEngine.Debug method, so
 * every message keeps its log level and nothing is filtered or prefixed.
 */
using System;
using UnityEngine;

namespace TeltaRex.Core.Logging
{
    /// <summary>
    /// Writes to the Unity log, which also raises Application.logMessageReceived.
    /// </summary>
    public class UnityLogger : ILogger
    {
        public void LogDebug(string message)
        {
            // Unity's log has no separate debug level, so debug messages appear as ordinary log
            // entries.
            Debug.Log(message);
        }

        public void LogWarning(string message)
        {
            Debug.LogWarning(message);
        }

        public void LogError(string message)
        {
            Debug.LogError(message);
        }

        public void LogException(Exception exception)
        {
            Debug.LogException(exception);
        }
    }
}
