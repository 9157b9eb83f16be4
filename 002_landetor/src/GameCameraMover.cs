/*
 * Moves a camera from a neutral position toward points of interest, blending both rotation and
 * position along AnimationCurves. The curves are evaluated at the time elapsed since the last
 * Focus. Focus records the camera's current pose as the start and calculates a target pose. Each
 * later Update interpolates between the two and then advances the timer. InstaFocus calculates the
 * same target pose but applies it at once. SetOffset, SetRestingDistance and SetEnabled adjust
 * this shared state between calls.
 */
using UnityEngine;

namespace landetor 
{
    public class GameCameraMover
    {
        public Camera camera;
        public Vector3 lookAt;
        public bool peekIn = true;
        public float zoomInDistance = 100.0f;
        public bool realTime;
        public AnimationCurve moveEase;
        public AnimationCurve switchTargetsMoveEase;

        private Vector3 previousLookAt;
        private Vector3 neutralPosition;
        private float currentTime;
        private float previousFrameRealTime;

        private Quaternion lookAtStart;
        private Quaternion lookAtTarget;

        private Vector3 moveStart;
        private Vector3 moveTarget;

        private Vector3 offset = new Vector3();
        private bool switchTargets;
        private AnimationCurve ease;

        private float restingDistance;

        private bool disabled;

        /// <summary>
        /// The starting pose is the neutral position looking at the origin, and the timer starts at
        /// 0.
        /// </summary>
        public GameCameraMover(Camera camera, AnimationCurve moveEase, AnimationCurve switchTargetsMoveEase, Vector3 startPos)
        {
            previousFrameRealTime = Time.unscaledTime;
            this.camera = camera;
            this.moveEase = moveEase;
            this.switchTargetsMoveEase = switchTargetsMoveEase;
            this.neutralPosition = startPos;
            this.moveStart = this.neutralPosition;
            this.lookAtStart = Quaternion.LookRotation(Vector3.zero - this.neutralPosition);
            ResetTargets();
        }

        /// <summary>
        /// The start pose is read from the live camera, so a Focus issued mid-move continues
        /// smoothly from wherever the camera is. The timer resets so the new curve starts from its
        /// beginning.
        /// </summary>
        public void Focus(Vector3 target, float zoomInDistance, AnimationCurve ease = null)
        {
			this.ease = ease;
            lookAt = target;
            this.zoomInDistance = zoomInDistance;
            currentTime = 0.0f;
            lookAtStart = camera.transform.rotation;
            moveStart = camera.transform.position;
            CalculateTargets();
            previousLookAt = this.lookAt;
        }

        public void Update()
        {
            if (camera && !disabled)
            {
                UpdateLookAt();
            }
        }

        /// <summary>
        /// Moves out from the neutral position, in the direction of the look-at point, by
        /// zoomInDistance plus restingDistance. With both at 0 the target is the neutral position
        /// itself, turned to face lookAt. A positive sum moves the camera that far toward the
        /// point.
        /// </summary>
        private void CalculateTargets()
        {
            Vector3 normalizedLookAt = this.lookAt;
            Vector3 towardsCamera = (normalizedLookAt - neutralPosition).normalized;

            Vector3 newMoveTarget = this.neutralPosition + towardsCamera * (zoomInDistance + restingDistance);
            moveTarget = newMoveTarget;

            Vector3 target = this.lookAt;
            Vector3 moveDir = target - moveTarget;
            lookAtTarget = Quaternion.LookRotation(moveDir);
        }

        private void ResetTargets()
        {
            this.moveTarget = this.neutralPosition;
            this.lookAtTarget = Quaternion.LookRotation(Vector3.zero - this.neutralPosition);
        }

        private void UpdateLookAt()
        {
			// A null ease set by Focus falls back to moveEase.
			AnimationCurve m_ease = ease != null ? ease : moveEase;
            float lerpFactor = m_ease.Evaluate(currentTime);
            camera.transform.rotation = Quaternion.Lerp(lookAtStart, lookAtTarget, lerpFactor);

            // Position uses switchTargetsMoveEase instead of the active curve when switchTargets
            // is set. Rotation always uses the active curve.
            lerpFactor = switchTargets ? switchTargetsMoveEase.Evaluate(currentTime) : m_ease.Evaluate(currentTime);
            camera.transform.position = Vector3.Lerp(moveStart, moveTarget, lerpFactor) + offset;

            // The timer advances after the pose is applied, so the first Update after Focus
            // evaluates the curves at time 0. In realTime mode the timer uses unscaled time and
            // ignores Time.timeScale.
            float deltaTimer = Time.unscaledTime - previousFrameRealTime;
            currentTime += realTime ? deltaTimer : Time.deltaTime;
            previousFrameRealTime = Time.unscaledTime;
        }

        public void InstaFocus(Vector3 target, float zoomDistance)
        {
            // Setting the timer to 500 makes later Update calls evaluate the curves far past their
            // start rather than replaying the move. moveStart and lookAtStart keep their old
            // values here.
            currentTime = 500.0f;
            switchTargets = false;
            previousLookAt = target;
            lookAt = target;
            zoomInDistance = zoomDistance;
            CalculateTargets();

            camera.transform.rotation = lookAtTarget;
            camera.transform.position = moveTarget + offset;
        }

        /// <summary>
        /// The offset is added after interpolation, so it shifts the camera without changing the
        /// start or target poses.
        /// </summary>
        public void SetOffset(Vector3 offset)
        {
            this.offset = offset;
        }

        /// <summary>
        /// Only takes effect at the next Focus or InstaFocus, because the distance is read in
        /// CalculateTargets.
        /// </summary>
        public void SetRestingDistance(float restingDistance)
        {
            this.restingDistance = restingDistance;
        }

        /// <summary>
        /// While disabled, previousFrameRealTime is not refreshed. In realTime mode, the first
        /// Update after re-enabling therefore adds the whole disabled span to the timer.
        /// </summary>
        public void SetEnabled(bool enabled) {
            this.disabled = !enabled;
        }
    }
}
