/*
 * While cameraShakeOn is set, calls ShakeCamera every frame with 0.1 and shakeStrength on the Main
 * component of the object named Main, if one was found.
 */
using UnityEngine;

namespace landetor.Scripts
{
    public class TriggerCameraShake : MonoBehaviour
    {
        public bool cameraShakeOn;
        public float shakeStrength = 1f;

        public Main main;

        private void Start()
        {
            GameObject go = GameObject.Find("Main");
            if (go)
            {
                main = go.GetComponent<Main>();
            }
        }

        private void Update()
        {
            if (main && cameraShakeOn)
            {
                main.ShakeCamera(.1f, shakeStrength);
            }
        }
    }
}
