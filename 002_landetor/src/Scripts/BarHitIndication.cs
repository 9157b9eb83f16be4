/*
 * Plays the Animator's "Go" state whenever a particle collides with this object.
 */
using UnityEngine;

namespace landetor.Scripts
{
    public class BarHitIndication : MonoBehaviour
    {
        void OnParticleCollision(GameObject other)
        {
            GetComponent<Animator>().Play("Go");

        }
    }
}
