/*
 * Turns this object every physics step to share the main camera's rotation, cached in Awake, so it
 * faces the view plane.
 */
using UnityEngine;

namespace landetor.Scripts
{
    public class CameraFacingBillboard : MonoBehaviour
    {
        private Camera referenceCamera;
        void Awake()
        {
            referenceCamera = Camera.main;
        }
        void FixedUpdate()
        {
            transform.LookAt(transform.position + referenceCamera.transform.rotation * Vector3.forward, 
                            referenceCamera.transform.rotation * Vector3.up);
        }
    }
}
