/*
 * Uploads the log folder when the game services report a sync warning, if the build setting allows
 * it and a throttle permits. The throttle is kept in a JSON file, so it survives restarts. It
 * needs at least 45 seconds between uploads and caps uploads per calendar day, and each upload is
 * recorded before it is sent.
 */
using System;
using TeltaRex.Client.API.DataTypes;
using TeltaRex.Client.Config;
using TeltaRex.Client.Web.DTO.Request;
using TeltaRex.Core.Logging;
using TeltaRex.Core.SaveLoading;
using landetor.Client.Services;
using landetor.Client.Util;
using landetor.Common;
using landetor.Scripts;
using UnityEngine;

namespace landetor
{
    public class LogAutoUploadManager
    {
        private readonly UploadTimes uploadTimes;
        private readonly GameServices gameServices;
        private readonly BuildSettings buildSettings;
        private readonly DebugData debugData;
        
        private readonly TimeSpan smallestUploadInterval = new TimeSpan(0, 0, 0, 45);
        private readonly int maxUploadsForOneDay = 5;
        private readonly string uploadedAtFilename = "logs_uploaded_at.json";

        public LogAutoUploadManager(GameServices gameServices, BuildSettings buildSettings, DebugData debugData)
        {
            // Loads the saved throttle state, or creates one with no last upload time.
            uploadTimes = SaveLoad.LoadOrCreateJson<UploadTimes>(uploadedAtFilename);
            this.gameServices = gameServices;
            this.buildSettings = buildSettings;
            this.debugData = debugData;
            
            // The only route to an upload is this handler, which runs when the game services raise
            // a sync warning.
            gameServices.onSyncWarningReceived += OnGameEventSyncWarningReceived;
        }
        
        public void Dummy()
        {
        }

        private bool ShouldUpload()
        {
            if (uploadTimes.lastUploadTime != null)
            {
                if (TooSoonToUploadAgain() || AlreadyUploadedMaxTimesToday())
                {
                    return false;
                }
            }

            return true;
        }

        private bool TooSoonToUploadAgain()
        {
            return uploadTimes.lastUploadTime.Value.Add(smallestUploadInterval) > DateTime.Now;
        }

        private bool AlreadyUploadedMaxTimesToday()
        {
            // The count blocks only while the last upload was today; on a new day the cap lifts
            // until OnUpload resets the count.
            return uploadTimes.timesToday >= maxUploadsForOneDay && uploadTimes.lastUploadTime.Value.Date == DateTime.Today;
        }

        private void OnUpload()
        {
            // With a new file, the first upload leaves timesToday at 0, so that day allows six
            // uploads before it reaches 5. Each later day starts at 1 and allows five.
            if (uploadTimes.lastUploadTime != null)
            {
                if (uploadTimes.lastUploadTime.Value.Date == DateTime.Today)
                {
                    uploadTimes.timesToday++;
                }
                else
                {
                    uploadTimes.timesToday = 1;
                }
            }

            uploadTimes.lastUploadTime = DateTime.Now;
            SaveLoad.SaveJson(uploadedAtFilename, uploadTimes);
        }
        
        private void OnGameEventSyncWarningReceived(string errorMessage)
        {
            if (buildSettings.autoUploadLogs)
            {
                if (ShouldUpload())
                {
                    // Recorded before sending, so an upload that fails still counts against both
                    // limits.
                    OnUpload();
                    
                    SPLogger.LogWarning("Auto-uploading logs!");
                    
                    LogMetadata logMetadata = new LogMetadata(DeviceData.GetDeviceName(), DeviceData.GetModel(), gameServices.GetLoginUser().userId, gameServices.GetUniverseVersion(), LogCategory.Direct, UploadType.Automatic, errorMessage, Application.isEditor ? InputSource.Editor : InputSource.Player, debugData.GetDebugString());
                    gameServices.Debug_UploadAllFilesInDirectory(FilePaths.LogsPath(), logMetadata);
                }
            }
        }

        private class UploadTimes
        {
            /// <summary>
            /// Null means no upload has happened yet. Both fields are saved to and loaded from the
            /// JSON file.
            /// </summary>
            public DateTime? lastUploadTime;
            public int timesToday = 0;
        }
    }
}
