using System;
using System.IO;
using landetor.Client.Util;
using TeltaRex.Core.Logging;
using UnityEngine;

namespace landetor.GameLogic.Services
{
    /// <summary>
    /// The game's logger. SPLogger writes through it to the Unity log, and every line that reaches
    /// the Unity log, the game's, the SDK's and Unity's own, comes back through
    /// Application_logMessageReceived. When the build saves logs to disk, those lines go to a file
    /// in FilePaths.LogsPath(), the folder the log uploads send. Exceptions are also kept as crash
    /// logs for CrashManager to upload.
    /// </summary>
    public class LogManager : UnityLogger
    {
        private const string logFilename = "log.txt";

        private readonly Settings settings;
        private readonly string logFile;

        public LogManager(Settings settings)
        {
            this.settings = settings;
            if (settings.SaveLogsToDiskEnabled())
            {
                string logsPath = FilePaths.LogsPath();
                Directory.CreateDirectory(logsPath);
                logFile = Path.Combine(logsPath, logFilename);
            }
        }

        /// <summary>
        /// Handler for Application.logMessageReceived. Stack traces are written for errors,
        /// asserts and exceptions only. The file is not held open, so an upload can read it at
        /// any time.
        /// </summary>
        public void Application_logMessageReceived(string condition, string stackTrace, LogType type)
        {
            string entry = DateTime.Now.ToString("HH:mm:ss.fff") + " [" + type + "] " + condition;
            bool withStackTrace = type == LogType.Error || type == LogType.Assert || type == LogType.Exception;
            if (withStackTrace && !string.IsNullOrEmpty(stackTrace))
            {
                entry += Environment.NewLine + stackTrace.TrimEnd();
            }

            if (logFile != null)
            {
                File.AppendAllText(logFile, entry + Environment.NewLine);
            }

            if (type == LogType.Exception && settings.buildSettings.crashReporting)
            {
                CrashManager.SaveCrashLog(entry);
            }
        }
    }
}
