/*
 * Works out how much of the scene the camera must show to fit both boards of a game, and passes
 * that size to a CameraContentFitter found on the camera's GameObject. It uses grid sizes and
 * spacing from the global TweakValues.
 */
using landetor.Game;
using landetor.GameLogic;
using UnityEngine;

using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace landetor {

    public class GameCameraResizer {

        private readonly Camera camera;

        private Scripts.CameraContentFitter cameraContentFitter;

        public GameCameraResizer(Camera camera) {
            this.camera = camera;
        }

        /// <summary>
        /// Takes the larger of half the widest board and a third of the stacked board heights plus
        /// the gap between boards. For example, widths 5 and 7 with a column spacing of 2 give 0.5
        /// * 7 * 2 = 7. Heights 3 and 3 with a row spacing of 2 and a board spacing of 4 give 0.33
        /// * (12 + 4) = 5.28, so the result is 7.
        /// </summary>
        public float GetContentSize(GameLogic.GameLogic gameLogic) {
            float horizontalDimension = 1f / 2f * Mathf.Max(gameLogic.playerBoard.unitGrid.size.x, gameLogic.enemyBoard.unitGrid.size.x) * Globals.Get().tweakValues.gridSpacingX;
            float verticalDimension = 0.33f * ((gameLogic.playerBoard.unitGrid.size.y + gameLogic.enemyBoard.unitGrid.size.y) * Globals.Get().tweakValues.gridSpacingY + Globals.Get().tweakValues.boardSpacing);
            return Mathf.Max(horizontalDimension, verticalDimension);
        }

        public void SetupCamera(GameLogic.GameLogic gameLogic, bool scaleGrid) {
            // The fitter is looked up lazily. While the camera has none, every call looks again
            // and the setup is skipped.
            if (cameraContentFitter == null) {
                cameraContentFitter = camera.gameObject.GetComponent<Scripts.CameraContentFitter>();
            }

            if (cameraContentFitter && gameLogic != null && gameLogic.playerBoard != null && gameLogic.enemyBoard != null) {
                cameraContentFitter.SetContentSize(GetContentSize(gameLogic), scaleGrid);
            }
        }
    }
}
