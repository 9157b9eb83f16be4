namespace landetor.Client.Services.Tracking
{
    /// <summary>
    /// Measures the frame rate of one level once: it waits startDelay seconds after the level
    /// loaded, so loading hitches are left out, counts the next framesToMeasure frames and sends
    /// their average rate with the context through the FTUE tracking.
    /// </summary>
    public class FpsTracker
    {
        private readonly FtueTrackingService ftueTrackingService;
        private readonly string context;
        private readonly float startDelay;
        private readonly int framesToMeasure;

        private int frames;
        private float startTime;
        private bool tracked;

        public FpsTracker(FtueTrackingService ftueTrackingService, string context, float startDelay, int framesToMeasure)
        {
            this.ftueTrackingService = ftueTrackingService;
            this.context = context;
            this.startDelay = startDelay;
            this.framesToMeasure = framesToMeasure;
        }

        /// <summary>
        /// Call once per frame with the time since the level loaded.
        /// </summary>
        public void Update(float timeSinceLevelLoad)
        {
            if (tracked || timeSinceLevelLoad < startDelay)
            {
                return;
            }

            if (frames == 0)
            {
                startTime = timeSinceLevelLoad;
            }
            else if (frames >= framesToMeasure && timeSinceLevelLoad > startTime)
            {
                int fps = UnityEngine.Mathf.RoundToInt(frames / (timeSinceLevelLoad - startTime));
                ftueTrackingService.TrackFps(fps, context);
                tracked = true;
                return;
            }
            frames++;
        }
    }
}
