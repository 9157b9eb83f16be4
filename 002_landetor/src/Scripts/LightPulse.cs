/*
 * Sweeps a light's intensity back and forth between 0 and intensityRange minus minimumIntensity,
 * which is 0 to 3 with the defaults.
 */
using UnityEngine;

namespace landetor.Scripts
{
	[RequireComponent(typeof(Light))]
	public class LightPulse : MonoBehaviour
	{
		public float intensityRange = 4f;

		public float minimumIntensity = 1f;

		public float frequency = 1f;

		private void Start()
		{
		}

		private void Update()
		{
			GetComponent<Light>().intensity = Mathf.PingPong(Time.time * frequency, intensityRange - minimumIntensity);
		}
	}
}
