/*
 * Fades the attached Light's intensity linearly to a target over a set duration, starting on its
 * own when the component awakes and finishing exactly on the target.
 */
using UnityEngine;
using System.Collections;

namespace landetor.Scripts
{

    [RequireComponent(typeof(Light))]
    public class LightFade : MonoBehaviour
    {
        public float fadeToIntensity;
        public float fadeDuration = 1.0f;

        private void Awake ()
        {
            if (GetComponent<Light>())
            {
                StartCoroutine(Fade(fadeToIntensity, fadeDuration));
            }
        }

        public IEnumerator Fade (float targetIntensity, float duration)
        {
            Light light = GetComponent<Light>();
            {
                // The gap is taken once from the starting intensity, so each frame adds
                // deltaTime/duration of it: fading 0 to 2 over 1 second, a 0.1 second frame adds
                // 0.2.
                float intensityDiff = targetIntensity - light.intensity;
                float counter = 0f;

                while (counter < duration)
                {
                    float intensityAmount = light.intensity + Time.deltaTime * intensityDiff / duration;
                    light.intensity = intensityAmount;
                    counter += Time.deltaTime;
                    yield return null;
                }
                // Make sure value will be set right at the end
                light.intensity = targetIntensity;
            }
        }
    }
}
