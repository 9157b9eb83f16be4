/*
 * Destroys its own game object once the attached particle system has been seen playing and is then
 * no longer alive, checked after each frame's updates.
 */
using UnityEngine;

namespace landetor.Scripts
{
    public class SelfDestructingParticles : MonoBehaviour
    {
        private ParticleSystem particleSystemComponent;
        private bool played;

        private void Start()
        {
            particleSystemComponent = gameObject.GetComponent<ParticleSystem>();
        }

        private void LateUpdate()
        {
            // The played flag keeps a system that has not started yet from being destroyed on its
            // first frame.
            if (!played)
            {
                if (particleSystemComponent.isPlaying)
                {
                    played = true;
                }
            }
            if (played)
            {
                if (!particleSystemComponent.IsAlive())
                {
                    Object.Destroy(gameObject);
                }
            }
        }
    }
}
