/*
 * Moves its object from a start point to an end point along an eased path with a sideways and
 * vertical arc added, each part driven by its own curve and varied by random factors. Init starts
 * the motion; until it is called, Update leaves the transform alone.
 */
using landetor.Client.Util;
using UnityEngine;

namespace landetor.Game.Board
{
    public class UnitTrailEffect : MonoBehaviour
    {
        public float randomfactor;
        public AnimationCurve positionCurve;
        public AnimationCurve xOffsetCurve;
        public float xOffsetAmplitude;
        public AnimationCurve yOffsetCurve;
        public float yOffsetAmplitude;
        public float yOffsetEdgeDampingFactor;
        private Vector3Easer positionEaser;
        private FloatEaser xEaser;
        private FloatEaser yEaser;

        public void Init(Vector3 from, Vector3 to)
        {
            // Each axis is scaled independently within 1 ± randomfactor, so repeated trails from
            // the same point differ.
            var randomX = Random.Range(1.0F - randomfactor, 1.0F + randomfactor);
            var randomY = Random.Range(1.0F - randomfactor, 1.0F + randomfactor);

            this.positionEaser = new Vector3Easer(positionCurve);
            this.xEaser = new FloatEaser(xOffsetCurve);
            this.yEaser = new FloatEaser(yOffsetCurve);

            this.positionEaser.Start(from, to);

            // The arc bends toward the start's side by the amplitude minus the start's distance
            // from center; for example, amplitude 3 and from.x -1 give -2.
            float xOffset = Mathf.Sign(from.x) * (xOffsetAmplitude - Mathf.Abs(from.x));
            // The vertical lift shrinks for starts far from center, and because the denominator is
            // clamped at 1 it never exceeds 1; for example, a factor of 0.5 with from.x 4 gives
            // 1/2.
            float yDampingFactor = 1.0F / Mathf.Max(yOffsetEdgeDampingFactor * Mathf.Abs(from.x), 1);

            this.xEaser.Start(0.0F, xOffset * randomX);
            this.yEaser.Start(0.0F, yOffsetAmplitude * yDampingFactor * randomY);
        }
        public void Update()
        {
            if (positionEaser != null)
            {
                var pos = positionEaser.Update();

                // The easers' offsets are added on top of the eased base position every frame, so
                // the arc rises and falls along their curves without changing the endpoints those
                // curves return to.
                pos.x += xEaser.Update();
                pos.y += yEaser.Update();

                transform.position = pos;
            }
        }
    }
}
