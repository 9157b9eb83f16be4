using UnityEngine;

namespace landetor.Client.Util
{
    /// <summary>
    /// Eases a rotation between two quaternions by sampling an AnimationCurve at accumulated frame
    /// time. Start resets the clock and endpoints, Update advances one frame per call, and
    /// GetCurrent reads without advancing.
    /// </summary>
    public class QuaternionEaser
    {
        private readonly AnimationCurve curve;
        private readonly float endTime;

        private float time;
        private Quaternion from;
        private Quaternion to;
        /// <summary>
        /// Before Start is called this holds the all-zero default quaternion, not identity.
        /// </summary>
        private Quaternion current;

        public QuaternionEaser(AnimationCurve curve)
        {
            this.curve = curve;
            this.endTime = curve[curve.length - 1].time;
        }

        public void Start(Quaternion from, Quaternion to)
        {
            time = 0;
            this.from = from;
            this.to = to;

            current = from;
        }

        public Quaternion Update()
        {
            // Once time reaches the last key's time, current stops changing and Update keeps
            // returning the final rotation.
            if (time < endTime)
            {
                time += Time.deltaTime;
                var factor = curve.Evaluate(time);
                // Quaternion.Lerp clamps the factor to 0..1 and normalizes the result, so the
                // curve cannot push past either rotation.
                current = Quaternion.Lerp(from, to, factor);
            }

            return current;
        }

        public Quaternion GetCurrent()
        {
            return current;
        }
    }
}
