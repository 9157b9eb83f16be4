using UnityEngine;

namespace landetor.Client.Util
{
    /// <summary>
    /// Eases a Vector3 between two points by sampling an AnimationCurve at accumulated frame time.
    /// Start resets the clock and endpoints, Update advances one frame per call, and GetCurrent
    /// reads without advancing.
    /// </summary>
    public class Vector3Easer
    {
        private readonly AnimationCurve curve;
        private readonly float endTime;

        private float time;
        private Vector3 from;
        private Vector3 to;
        private Vector3 current;

        public Vector3Easer(AnimationCurve curve)
        {
            this.curve = curve;
            this.endTime = curve[curve.length - 1].time;
        }

        public void Start(Vector3 from, Vector3 to)
        {
            time = 0;
            this.from = from;
            this.to = to;

            current = from;
        }

        public Vector3 Update()
        {
            if (time < endTime)
            {
                // Time advances before sampling, so the first Update samples the curve at one
                // frame's deltaTime, not zero. Until then GetCurrent returns from.
                time += Time.deltaTime;
                var factor = curve.Evaluate(time);
                // Vector3.Lerp clamps the factor to 0..1, so curve values outside that range do
                // not overshoot.
                current = Vector3.Lerp(from, to, factor);
            }

            return current;
        }

        public Vector3 GetCurrent()
        {
            return current;
        }
    }
}
