/*
 * Positions the object in the editor outside play mode, as a preview of the game camera for a grid
 * of totalGridLength columns. It starts from the default position in TweakValues and pulls back
 * along the line to the origin when the grid is longer than 8. It then rotates to look at the
 * origin.
 */
using landetor.Game;
using UnityEngine;

namespace landetor
{
    [ExecuteInEditMode]
    public class GameCameraHelper : MonoBehaviour
    {
        public TweakValues tweakValues;
        [Range(7,12)]
        public int totalGridLength = 7;

        public void Update()
        {
            if (tweakValues != null && Application.isEditor && !Application.isPlaying)
            {
                // For a length of 10 this gives (10 - 8) * -9 = -18. The offset is multiplied
                // against a unit vector pointing toward the origin, so the camera moves 18 units
                // away from the origin. Lengths 7 and 8 leave it at the default.
                var offsetX = totalGridLength > 8 ? (totalGridLength - 8) * -9 : 0;
                Vector3 defaultPosition = tweakValues.defaultCameraPosition;
                Vector3 normalizedOffset = (Vector3.zero - defaultPosition).normalized;
                defaultPosition += normalizedOffset * offsetX;
                transform.position = defaultPosition;

                Vector3 target = Vector3.zero - defaultPosition;
                transform.rotation = Quaternion.LookRotation(target);
            }
        }

    }
}
