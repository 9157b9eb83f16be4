/*
 * Eases a float between two values by sampling an AnimationCurve at accumulated frame time. Start
 * resets the clock and endpoints, each Update advances one frame, and GetCurrent reads the value
 * without advancing.
 */
using UnityEngine;

namespace landetor.Client.Util
{
    public class FloatEaser
    {
        private readonly AnimationCurve curve;
        private readonly float endTime;

        private float time;
        private float from;
        private float to;
        private float current;

        public FloatEaser(AnimationCurve curve)
        {
            this.curve = curve;
            // The ease lasts until the last key's time, so the curve needs at least one key.
            this.endTime = curve[curve.length - 1].time;
        }

        public void Start(float from, float to)
        {
            time = 0;
            this.from = from;
            this.to = to;

            current = from;
        }

        public float Update()
        {
            if (time < endTime)
            {
                time += Time.deltaTime;
                var factor = curve.Evaluate(time);
                // Mathf.Lerp clamps the factor to 0..1; e.g. from 0 to 10 with factor 0.25 gives
                // 2.5.
                current = Mathf.Lerp(from, to, factor);
            }

            return current;
        }

        public float GetCurrent()
        {
            return current;
        }
    }
}
