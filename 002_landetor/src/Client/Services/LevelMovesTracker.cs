/*
 * Sends one sp_player_move tracking event per reported move, carrying the level, turn, move, extra
 * details and the milliseconds since the previous reported move.
 */
using System.Collections.Generic;
using landetor.UserProgress.Data;
using landetor.Game;

namespace landetor.Client.Services
{
    public class LevelMovesTracker
    {
        private readonly TrackingService trackingService;
        private readonly UserProgressionData userProgressionData;
        private readonly Universe universe;
        private float lastEventTime;

        public LevelMovesTracker(TrackingService trackingService, UserProgressionData userProgressionData, Universe universe)
        {
            this.trackingService = trackingService;
            this.userProgressionData = userProgressionData;
            this.universe = universe;
        }

        public void TrackPlayerMove(string levelId, int turn, int move, string extraDetails)
        {
            // Tracking stops permanently once the player has completed the universe's
            // lastTrackMovesLocation at least once, and skipped moves do not update lastEventTime.
            if (userProgressionData.IsLocationCompletedOnce(universe.standardLocations.lastTrackMovesLocation.id))
            {
                return;
            }

            // lastEventTime starts at 0, so the first move's duration is the time since startup.
            // For example, a previous move at 12.5 s and a current move at 14.25 s give 1750 ms; a
            // negative delta is clamped to 0.
            float now = UnityEngine.Time.realtimeSinceStartup;
            float delta = now - lastEventTime;
            long milliseconds = (long) (delta*1000.0);
            if (milliseconds < 0)
            {
                milliseconds = 0;
            }
            lastEventTime = now;

            Dictionary<string, string> eventParams = trackingService.GetStandardParameters();
            eventParams["level_id"] = levelId;
            eventParams["turn"] = "" + turn;
            eventParams["move"] = "" + move;
            eventParams["extra_details"] = extraDetails;
            eventParams["duration"] = "" + milliseconds;
            trackingService.Track("sp_player_move", eventParams);
        }
    }
}
