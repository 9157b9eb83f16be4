/*
 * Wraps a GameCameraMover with game-level camera moves, taking durations and easing curves from
 * TweakValues. The owner calls Update once per frame to drive the mover and Destroy to drop the
 * event subscription taken in the constructor. The other methods each start a new Focus on the
 * mover. A zoom of 0 with Vector3.zero as the target sends the camera back to its neutral spot.
 */
using landetor.Game;
using landetor.Game.Events;
using landetor.GameLogic.Board;
using UnityEngine;

namespace landetor
{
    public class GameCameraController
    {
        private readonly GameEvents gameEvents;
        private readonly TweakValues tweakValues;
        private readonly GameCameraMover cameraMover;

        public GameCameraController(GameCameraMover cameraMover, GameEvents gameEvents, TweakValues tweakValues)
        {
            this.gameEvents = gameEvents;
            this.tweakValues = tweakValues;
            this.cameraMover = cameraMover;

            // Destroy must be called before this object is discarded, or gameEvents keeps it alive
            // through this handler.
            gameEvents.onBaselineDestroyed += OnBaselineDestroyed;

        }

        private void OnBaselineDestroyed(Board board)
        {
        }

        public void Destroy()
        {
            gameEvents.onBaselineDestroyed -= OnBaselineDestroyed;

        }

        public void Update()
        {
            cameraMover.Update();
        }

        /// <summary>
        /// Snaps the camera to the target at zoomDistance and then eases back to the origin with
        /// introEase. Resting distance is set first because the mover only reads it when its
        /// targets are calculated. A null target snaps to the origin.
        /// </summary>
        public void Intro(GameObject target = null, float zoomDistance = 100.0f, float restingDistance = 0.0f)
        {
            cameraMover.SetRestingDistance(restingDistance);
            cameraMover.InstaFocus(target ? target.transform.position : Vector3.zero, zoomDistance);
            cameraMover.Focus(Vector3.zero, 00.0f, tweakValues.introEase);
        }

        public void FocusOnObject(GameObject target, float zoomDistance = 100.0f)
        {
            cameraMover.Focus(target ? target.transform.position : Vector3.zero, zoomDistance, null);
        }

        public void FocusOnPosition(Vector3 target, float zoomDistance = 100.0f)
        {
            cameraMover.Focus(target, zoomDistance, null);
        }

        /// <summary>
        /// Scales the hit point toward the origin before focusing. With a fraction of 0.5, a hit at
        /// (10, 0, 20) gives a look-at point of (5, 0, 10). The Y fraction is applied to z.
        /// </summary>
        public void FocusOnFinalHit(Vector3 target)
        {
            target.x = target.x * tweakValues.finalHitLookAtFractionX;
            target.z = target.z * tweakValues.finalHitLookAtFractionY;
            cameraMover.Focus(target, tweakValues.finalHitZoomInDistance, tweakValues.finalHitZoomInEase);
        }

        public void StopFocusingOnFinalHit()
        {
            cameraMover.Focus(Vector3.zero, 0.0f, tweakValues.finalHitZoomOutEase);
        }

        /// <summary>
        /// A null ease makes the mover fall back to its default moveEase.
        /// </summary>
        public void ResetFocus()
        {
            cameraMover.Focus(Vector3.zero, 0.0f, null);
        }

    }
}
