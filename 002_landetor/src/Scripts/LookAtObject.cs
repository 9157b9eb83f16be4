/*
 * Turns this object's forward axis toward the target every physics step.
 */
using UnityEngine;

namespace landetor.Scripts
{
    public class LookAtObject : MonoBehaviour
    {
        public Transform target;

        void FixedUpdate()
        {
            transform.LookAt(target);
        }
    }
}
