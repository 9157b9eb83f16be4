/*
 * Each frame, puts the audio listener on the camera's view ray: it finds where the forward ray,
 * with its z part scaled, reaches height zero, then pulls back toward the camera by the height
 * above cameraMinY times cameraScaleY.
 */
using UnityEngine;


namespace landetor.Scripts
{
    public class AudioListenerCameraFollower : MonoBehaviour
    {
        public AudioListener audioListener;
        public Camera worldCamera;


        public float zScale;
        public float cameraMinY;
        public float cameraScaleY;

        // Use this for initialization
        void Start()
        {

        }

        // Update is called once per frame
        void Update()
        {

            float DISTANCE = worldCamera.transform.position.y;

            Vector3 camRayDir = worldCamera.transform.forward;
            camRayDir.z *= zScale;
            camRayDir.Normalize();
            // DISTANCE / -camRayDir.y is the ray length down to y = 0; e.g. camera y 10 and dir.y
            // -0.5 give 20.
            Vector3 aPoint = worldCamera.transform.position + camRayDir * (DISTANCE / -camRayDir.y);

            float TARGETHEIGHT = worldCamera.transform.position.y - cameraMinY;
            Vector3 adjustedbPoint = aPoint + TARGETHEIGHT * cameraScaleY * -worldCamera.transform.forward;
            audioListener.transform.position = new Vector3(adjustedbPoint.x, adjustedbPoint.y, adjustedbPoint.z);
        }
    }
}
