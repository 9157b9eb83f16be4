/*
 * Varies a light's intensity between min and max by sampling Perlin noise along time, with each
 * light on a random row so flickers differ.
 */
using UnityEngine;

namespace landetor.Scripts
{
	[RequireComponent(typeof(Light))]
	public class LightFlicker : MonoBehaviour
	{
		private float random;

		public float minIntensity = 0.25f;

		public float maxIntensity = 0.5f;

		public float frequency = 1f;

		private void Start()
		{
			random = Random.Range(0f, 65535f);
		}

		private void Update()
		{
			float value = Mathf.PerlinNoise(random, Time.time * frequency);
			GetComponent<Light>().intensity = Mathf.Lerp(minIntensity, maxIntensity, value);
		}
	}
}
