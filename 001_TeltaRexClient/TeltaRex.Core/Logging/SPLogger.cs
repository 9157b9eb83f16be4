using System;

namespace TeltaRex.Core.Logging
{
    /// <summary>
    /// Static log entry point for the client library and the game. Until Init is called it
    /// writes to the Unity log and leaves out every verbose category.
    /// </summary>
    public static class SPLogger
    {
        private static ILoggingSettings loggingSettings;
        private static ILogger logger = new UnityLogger();

        public static void Init(ILoggingSettings loggingSettings, ILogger logger)
        {
            SPLogger.loggingSettings = loggingSettings;
            SPLogger.logger = logger;
        }

        /// <summary>
        /// A message with a verbose category is written only when the settings switch that
        /// category on.
        /// </summary>
        public static void LogDebug(string message, VerboseLoggingFlags verboseLoggingFlags = VerboseLoggingFlags.None)
        {
            bool shouldLog = loggingSettings == null
                ? verboseLoggingFlags == VerboseLoggingFlags.None
                : loggingSettings.ShouldLogForCategory(verboseLoggingFlags);
            if (shouldLog)
            {
                logger.LogDebug(message);
            }
        }

        public static void LogWarning(string message)
        {
            logger.LogWarning(message);
        }

        public static void LogError(string message)
        {
            logger.LogError(message);
        }

        public static void LogException(Exception exception)
        {
            logger.LogException(exception);
        }
    }
}
