using System;
using UnityEngine;

namespace TeltaRex.Core.Logging
{
    /// <summary>
    /// Writes to the Unity log, which also raises Application.logMessageReceived.
    /// </summary>
    public class UnityLogger : ILogger
    {
        public virtual void LogDebug(string message)
        {
            Debug.Log(message);
        }

        public virtual void LogWarning(string message)
        {
            Debug.LogWarning(message);
        }

        public virtual void LogError(string message)
        {
            Debug.LogError(message);
        }

        public virtual void LogException(Exception exception)
        {
            Debug.LogException(exception);
        }
    }
}
