/*
 * Places the object on the ground once, in Awake, in the editor as well as in play mode: it moves
 * the object down to the first collider below it and can optionally tilt it to match the surface.
 */
using UnityEngine;

/** This script is for making props snap to the ground of a scene. Used an initialization step.
 */

namespace landetor.Scripts
{
    [ExecuteInEditMode]
    public class SnapToGround : MonoBehaviour
    {
        public bool alignToGround = false;

        private void Awake()
        {
            rayCast();
        }

        private void rayCast()
        {
            RaycastHit slopeHit;
            // The ray starts at world height 100, so only colliders below that height are found;
            // if nothing is hit, the transform stays as it was.
            Vector3 startPos = new Vector3(transform.position.x, 100f, transform.position.z);
            if (Physics.Raycast(startPos, Vector3.down, out slopeHit))
            {
                transform.position = new Vector3(transform.position.x, slopeHit.point.y, transform.position.z);
                if (alignToGround)
                {
                    Vector3 forward = transform.TransformDirection(Vector3.forward);
                    // Keeps the current facing and rolls the object so its up axis lies as close
                    // to the surface normal as possible.
                    transform.rotation = Quaternion.LookRotation(forward, slopeHit.normal);
                }
            }
        }
    }
}
