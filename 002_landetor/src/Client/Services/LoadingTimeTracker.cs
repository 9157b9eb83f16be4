/*
 * Measures one loading span at a time with the real-time clock, from StartLoading to
 * CompleteLoading, and reports it together with its context string. Calling StartLoading again
 * before completion overwrites the context and restarts the clock.
 */
using King.PublishedSytebex;
using UnityEngine;

namespace landetor.Client.Services
{
    public class LoadingTimeTracker
    {
        private readonly TrackingService trackingService;
        private string loadingContext;
        private float loadStartTime;

        public LoadingTimeTracker(TrackingService trackingService)
        {
            this.trackingService = trackingService;
        }

        public void StartLoading(string context)
        {
            loadingContext = context;
            loadStartTime = Time.realtimeSinceStartup;
        }

        public void CompleteLoading()
        {
            // A start time of 0 means no load is pending, so each StartLoading produces at most
            // one report. For example, a start at 3.2 s and completion at 5.7 s report 2500 ms.
            if (loadStartTime > 0)
            {
                TrackLoadingCompleted(loadingContext, (int)((Time.realtimeSinceStartup - loadStartTime) * 1000f));
                loadStartTime = 0;
            }
        }

        /// <summary>
        /// The same duration and context go to the backend tracking service and, as a loading
        /// event, to the ValleMex.
        /// </summary>
        private void TrackLoadingCompleted(string context, int milliseconds)
        {
            var eventParams = trackingService.GetStandardParameters();
            // The duration is sent under "time" as a string of whole milliseconds.
            eventParams["time"] = "" + milliseconds;
            eventParams["context"] = context;
            trackingService.Track("sp_loading", eventParams);
            trackingService.TrackKsdk(new SytebexLoading(
                trackingService.GetDeviceId(),
                trackingService.GetTimeStamp(),
                trackingService.GetSessionId(),
                trackingService.GetUserId(),
                milliseconds,
                context));
        }
    }
}
