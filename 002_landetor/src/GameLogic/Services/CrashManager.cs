using System;
using System.IO;
using landetor.Client.Services;
using landetor.Scripts;
using TeltaRex.Client.Config;
using TeltaRex.Client.Web.DTO.Request;
using TeltaRex.Core;
using UnityEngine;

namespace landetor.GameLogic.Services
{
    /// <summary>
    /// Crash reporting: every exception the log manager sees is saved as a crash log file in the
    /// persistent data folder, so it outlives a run that ends with it, and UploadCrashLogs sends
    /// the saved files through the client API's log upload and deletes them.
    /// </summary>
    public class CrashManager
    {
        private const string crashLogsFolder = "crash_logs";

        private readonly BuildSettings buildSettings;

        public CrashManager(BuildSettings buildSettings)
        {
            this.buildSettings = buildSettings;
        }

        private static string GetCrashLogsPath()
        {
            return Path.Combine(PathHelper.GetPersistantDataPath(), crashLogsFolder);
        }

        public static void SaveCrashLog(string crashLog)
        {
            string crashLogsPath = GetCrashLogsPath();
            Directory.CreateDirectory(crashLogsPath);
            string filename = "crash_" + DateTime.UtcNow.ToString("yyyyMMdd_HHmmss_fff") + ".txt";
            File.AppendAllText(Path.Combine(crashLogsPath, filename), crashLog + Environment.NewLine);
        }

        /// <summary>
        /// Does nothing when the build has crash reporting off. Needs Globals' game services, so
        /// it runs once they are set up. A file is deleted once its upload has been handed to the
        /// client API.
        /// </summary>
        public void UploadCrashLogs()
        {
            if (!buildSettings.crashReporting)
            {
                return;
            }

            string crashLogsPath = GetCrashLogsPath();
            if (!Directory.Exists(crashLogsPath))
            {
                return;
            }

            GameServices gameServices = Globals.Get().gameServices;
            foreach (string crashLogFile in Directory.GetFiles(crashLogsPath))
            {
                LogMetadata logMetadata = new LogMetadata(DeviceData.GetDeviceName(), DeviceData.GetModel(), gameServices.GetLoginUser().userId, gameServices.GetUniverseVersion(), LogCategory.Direct, UploadType.Automatic, "CRASH", Application.isEditor ? InputSource.Editor : InputSource.Player, Path.GetFileName(crashLogFile));
                gameServices.Debug_UploadStringToLogService(File.ReadAllText(crashLogFile), logMetadata);
                File.Delete(crashLogFile);
            }
        }
    }
}
