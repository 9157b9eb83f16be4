/*
 * Sends analytics events through a TrackingService, each as a keyed string-parameter event and
 * again as a typed Sytebex event passed to TrackKsdk. Most public methods build a step id and
 * route it through TrackFtue, which measures the real time since the previous step, counts
 * locations completed on Easy and reports both on an sp_ftue event. The remaining public methods
 * send their own named events with extra parameters. lastEventTime is the only state kept between
 * calls, so step durations depend on the order in which the tracking methods are called.
 */
using King.PublishedSytebex;
using landetor.Game;
using landetor.UserProgress.Data;
using UnityEngine;

namespace landetor.Client.Services
{
    public class FtueTrackingService
    {
        private readonly TrackingService trackingService;
        private readonly UserProgressionData userProgressionData;

        /// <summary>
        /// Seconds from Time.realtimeSinceStartup at the last FTUE step; it stays zero until
        /// TrackFtue first runs, which marks that call as the first event.
        /// </summary>
        private float lastEventTime;

        public FtueTrackingService(TrackingService trackingService, UserProgressionData userProgressionData)
        {
            this.trackingService = trackingService;
            this.userProgressionData = userProgressionData;
        }

        public void TrackFirstAppStartLoading()
        {
            // The appStarted flag is saved with the progression data, so loading_completed is sent
            // only while that saved flag is false; the flag is set and saved after the event is
            // sent.
            if (!this.userProgressionData.appStarted)
            {
                TrackFtue("loading_completed");
                this.userProgressionData.appStarted = true;
                this.userProgressionData.Save();
            }
        }

        public void TrackTutorialComplete(string tutorialDialogId)
        {
            TrackFtue("tut_" + tutorialDialogId);
        }

        public void TrackTutorialSkipped(string tutorialDialogId)
        {
            TrackFtue("skip_tut_" + tutorialDialogId);
        }

        public void TrackStartLocation(string locationId, int difficulty)
        {
            // The difficulty suffix is appended directly after the id, e.g. locationId "L1" with
            // difficulty 2 gives "location_start_L1_2".
            TrackFtue("location_start_" + locationId + DifficultyToTrackingString(difficulty));
        }

        public void TrackCompleteLocation(string locationId, int difficulty)
        {
            TrackFtue("location_complete_" + locationId + DifficultyToTrackingString(difficulty));
        }

        public void TrackPostGame(string locationId)
        {
            TrackFtue("loot_" + locationId);
        }

        public void TrackUnitSummoned(string unitId)
        {
            TrackFtue("summon_" + unitId);
        }

        public void TrackViewWebPage()
        {
            TrackFtue("view_forum_page");
        }

        public void TrackViewFacebookPage()
        {
            TrackFtue("view_facebook_page");
        }

        public void TrackRegisterNotification(bool wantsNotifications)
        {
            // The choice is sent as "True" or "False" on the keyed event and as a bool on the
            // typed event.
            var standardParams = trackingService.GetStandardParameters();
            standardParams["register"] = wantsNotifications.ToString();
            trackingService.Track("sp_register_for_notifications", standardParams);
            TrackKsdk(new SytebexRegisterForNotifications(
                trackingService.GetDeviceId(),
                trackingService.GetTimeStamp(),
                GetSessionId(),
                GetUserId(),
                wantsNotifications));
        }

        public void TrackFps(int fps, string context)
        {
            var standardParams = trackingService.GetStandardParameters();
            standardParams["fps"] = fps.ToString();
            standardParams["context"] = context;
            trackingService.Track("sp_frame_rate", standardParams);
            TrackKsdk(new SytebexFrameRate(
                trackingService.GetDeviceId(),
                trackingService.GetTimeStamp(),
                GetSessionId(),
                GetUserId(),
                fps,
                context));
        }

        public void InspectProfile(bool isOwnProfile, string inspectedUserId, string inspectedUserAvatar, string context)
        {
            var standardParams = trackingService.GetStandardParameters();
            standardParams["isOwnProfile"] = isOwnProfile.ToString();
            standardParams["inspectedUserId"] = inspectedUserId;
            standardParams["inspectedUserAvatar"] = inspectedUserAvatar;
            standardParams["context"] = context;
            trackingService.Track("sp_inspect_player_profile", standardParams);
            TrackKsdk(new SytebexInspectPlayerProfile(
                trackingService.GetDeviceId(),
                trackingService.GetTimeStamp(),
                GetSessionId(),
                GetUserId(),
                isOwnProfile,
                inspectedUserId,
                inspectedUserAvatar,
                context));
        }

        private void TrackKsdk(IEventType ksdkEvent)
        {
            trackingService.TrackKsdk(ksdkEvent);
        }

        /// <summary>
        /// Difficulty 0 or below adds no suffix, 1 maps to "_heroic", and higher values append the
        /// number, e.g. 3 gives "_3".
        /// </summary>
        private string DifficultyToTrackingString(int difficulty)
        {
            if (difficulty <= 0)
            {
                return string.Empty;
            }
            if (difficulty == 1)
            {
                return "_heroic";
            }
            return "_" + difficulty;
        }

        private void TrackFtue(string stepId)
        {
            // In the editor each step id is also appended through StupidRecorder before tracking.
            if (Application.isEditor)
            {
                StupidRecorder.AppendLineToData(stepId);
            }

            var now = Time.realtimeSinceStartup;
            var sinceLastEvent = now - lastEventTime;
            // Elapsed seconds become whole milliseconds, truncated by the cast; e.g. now 12.5 and
            // last 10.25 gives 2250.
            var stepDuration = (long)(sinceLastEvent * 1000d);
            // Clamped so a negative difference is reported as a duration of zero.
            if (stepDuration < 0)
            {
                stepDuration = 0;
            }
            // Read before lastEventTime is overwritten below; on the first call the duration
            // covers the whole time since startup.
            var isFirstEvent = lastEventTime <= 0;
            var numCompletedLocations = GetNumCompletedLocations();

            // Updated before the event is sent, so the next step measures from this one.
            lastEventTime = now;

            // The keyed parameters use this timestamp, device id and session id; the typed event
            // below gets the same device id and timestamp plus the user id, but no session id.
            var timestamp = trackingService.GetTimeStamp();
            var deviceId = trackingService.GetDeviceId();
            var sessionId = GetSessionId();
            var standardParameters = trackingService.GetStandardParameters(deviceId, timestamp, sessionId);
            standardParameters["step_id"] = stepId;
            standardParameters["step_duration"] = stepDuration.ToString();
            standardParameters["num_completed_locations"] = numCompletedLocations.ToString();
            // first_event is added only when true; later events omit the key instead of sending
            // False.
            if (isFirstEvent)
            {
                standardParameters["first_event"] = isFirstEvent.ToString();
            }
            trackingService.Track("sp_ftue", standardParameters);
            TrackKsdk(new SytebexFirstTimeUserExperience(
                deviceId,
                timestamp,
                GetUserId(),
                stepId,
                stepDuration,
                isFirstEvent ? 1 : 0,
                numCompletedLocations));
        }

        private string GetUserId()
        {
            return trackingService.GetUserId();
        }

        private string GetSessionId()
        {
            return trackingService.GetSessionId();
        }

        private int GetNumCompletedLocations()
        {
            var numCompletedLocations = 0;
            // Counts entries that are non-null and for which HasCompletedOnce(Difficulty.Easy) is
            // true; an empty locations collection gives zero.
            foreach (var kvp in userProgressionData.locations)
            {
                var locationProgressionData = kvp.Value;
                if (locationProgressionData != null && locationProgressionData.HasCompletedOnce(Difficulty.Easy))
                {
                    numCompletedLocations++;
                }
            }

            return numCompletedLocations;
        }
    }
}
