/*
 * Creates the three gameplay trackers over one shared TrackingService and offers a single call
 * that reports the end of loading to two of them.
 */
using UnityEngine;
using landetor.Client.Services;
using landetor.UserProgress.Data;
using landetor.Game;

namespace landetor.Assets.Source.Client.Services
{
    public class GameTrackingServices
    {
        public readonly FtueTrackingService ftueTrackingService;
        public readonly LoadingTimeTracker loadingTimeTracker;
        public readonly LevelMovesTracker levelMovesTracker;

        public GameTrackingServices(TrackingService trackingService, UserProgressionData userProgressionData, Universe universe)
        {
            ftueTrackingService = new FtueTrackingService(trackingService, userProgressionData);
            loadingTimeTracker = new LoadingTimeTracker(trackingService);
            levelMovesTracker = new LevelMovesTracker(trackingService, userProgressionData, universe);
        }

        /// <summary>
        /// Loading time is reported before the Ftue first-app-start event, and LoadingTimeTracker
        /// reports nothing unless StartLoading ran since its last completion.
        /// </summary>
        public void TrackLoadingCompleted()
        {
            loadingTimeTracker.CompleteLoading();
            ftueTrackingService.TrackFirstAppStartLoading();
        }
    }
}
