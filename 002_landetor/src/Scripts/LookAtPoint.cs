/*
 * After all updates, in edit mode too, turns toward the target whenever one is assigned.
 */
using UnityEngine;

namespace landetor.Scripts
{
    [ExecuteInEditMode]
    public class LookAtPoint : MonoBehaviour
    {
        public Transform target;

        void LateUpdate()
        {
            if (target)
            {
                transform.LookAt(target);
            }
        }
    }
}
