/*
 * Scales a ParticleSystem's start size and start speed by the object's world X scale times a
 * chosen factor. Start records the original values once. Update reapplies them whenever the
 * product changes.
 */
using UnityEngine;

namespace landetor
{
    public class ParticleSystemScaler : MonoBehaviour
    {
        float previousScale;
        [Range(0.0f, 200.0f)]
        public float scale = 1f;

        private float originalStartSize;
        private float originalStartSpeed;

        private ParticleSystem particleSystem;

        // Use this for initialization
        void Start()
        {
            previousScale = transform.lossyScale.x;
            particleSystem = gameObject.GetComponent<ParticleSystem>();
            originalStartSize = particleSystem.startSize;
            originalStartSpeed = particleSystem.startSpeed;

            // Values always come from the originals saved in Start, so reapplying does not
            // compound. With lossyScale.x 2 and scale 1.5, size and speed both become 3 times the
            // originals.
            ApplyScale();
        }

        void ApplyScale()
        {
            float newScale = transform.lossyScale.x * scale;
            particleSystem.startSize = originalStartSize * newScale;
            particleSystem.startSpeed = originalStartSpeed * newScale;
        }

        // Update is called once per frame
        void Update()
        {
            // Compares the full product with the last value applied, so changing either the
            // transform or the scale field triggers a reapply.
            if (transform.lossyScale.x * scale != previousScale)
            {
                previousScale = transform.lossyScale.x * scale;
                ApplyScale();
            }
        }
    }
}
