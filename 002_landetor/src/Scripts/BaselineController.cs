/*
 * Drives a pulsing fade on the first material of this object's renderers that uses the
 * "Bifrost/Baseline/Enemy" shader, and feeds fog to a GlobalMaterialControl found by object name.
 * Each frame, fade moves toward targetFade at fadeSpeed per second, and _FadeFactor is set from it
 * plus a sine pulse and random jitter. OnFinalDeath swaps the alive wall for a spawned dead wall.
 */
using UnityEngine;
using System.Collections;

namespace landetor.Scripts
{
	public class BaselineController : MonoBehaviour
	{

		public float minFactor = 0.88f;
		public float maxFactor = 1.10f;
		public float dieFactor = 1.30f;
		public float fadeSpeed = 0.1f;
		public float targetFade = 1.0f;
		public float pulseAmount = 0.01f;
		public float pulseSpeed = 2.0f;
		public float pulseRandom = 0.001f;
		public float fadeUpDuration = 1.0f;
		public float fadeUpSpeed = 5.0f;
		public GameObject aliveWall;
		public GameObject deadWall;
		public bool haveDeadWall = true;
		public GameObject hitEffectPrefab;
		public GameObject hitEffectDeadPrefab;
		// ------------------------------
		private float fade = 0f;
		private Material fadeMaterial;
		private GlobalMaterialControl globalMaterialController;

		// Use this for initialization
		void Start ()
		{
			// Only renderers on this object are searched, not those on its children.
			Renderer[] renderers = GetComponents <Renderer> ();

			// A little dirty hack for finding the global material controller :D
			GameObject g = GameObject.Find ("GlobalMaterialController");
			if (g) {
				globalMaterialController = g.GetComponent<GlobalMaterialControl> ();
			}

			for (int i = 0; i < renderers.Length; ++i) {
				Material mat = renderers [i].material;			
				if (mat.shader.name == "Bifrost/Baseline/Enemy") {
					fadeMaterial = mat;
					break;
				}
			}

			StartCoroutine (FadeUp ());
		}

		private IEnumerator FadeUp ()
		{
			yield return new WaitForSeconds (fadeUpDuration);
		}
		// Update is called once per frame
		void Update ()
		{
			if (fadeMaterial != null) {
				// A non-positive target is raised to dieFactor, so fade then climbs past 1 toward
				// 1.30.
				if (targetFade <= 0.0f) {
					targetFade = dieFactor;
				}
				if (fade < targetFade) {
					fade += Time.deltaTime * fadeSpeed;
					fade = Mathf.Min (targetFade, fade);
				} else if (fade > targetFade) {
					fade -= Time.deltaTime * fadeSpeed;
					fade = Mathf.Max (targetFade, fade);
				}

				float randomValue = UnityEngine.Random.Range (-1.0f, 1.0f);
				// E.g. fade 0.5 with the defaults gives 0.88 + 0.22 * 0.5 = 0.99, plus up to ±0.01
				// of pulse and ±0.001 of jitter.
				fadeMaterial.SetFloat ("_FadeFactor", minFactor + ((maxFactor - minFactor) * fade) + (Mathf.Sin (Time.time * pulseSpeed) * pulseAmount) + randomValue * pulseRandom);
			}
			// Fog follows targetFade clamped to 0..1, not the eased fade value.
			if (globalMaterialController) {
				//換成明確的數值，以免受程式神秘力量影響Orz
				globalMaterialController.UpdateFog (Mathf.Min (Mathf.Max (targetFade, 0.0f), 1.0f));
			}
		}

		public void OnFinalDeath ()
		{
			if (haveDeadWall) {
				Destroy (aliveWall);
				Instantiate (deadWall, gameObject.transform.position, gameObject.transform.rotation);
			}
		}
	}
}
