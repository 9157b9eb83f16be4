/*
 * Starts and stops an AudioSource each fixed step depending on whether it lies within maxDistance
 * of the assigned AudioListener. A missing source or listener is logged at start, and the
 * component then does nothing.
 */
using UnityEngine;
using landetor;

namespace landetor.Sound
{
	public class AmbienceComponent : MonoBehaviour {


		AudioSource source;
		public AudioListener audioListener;
		public float maxDistance;

		// Use this for initialization
		void Start () {
			source = gameObject.GetComponent<AudioSource>();
			if (source == null)
			{
				Debug.LogError("Could not find audio source in ambience component!");
			}


			if (audioListener == null)
			{
				Debug.LogError("AudioListener must be assigned on ambience component!");
			}
		}

		/// <summary>
		/// A distance of exactly maxDistance counts as in range. Play and Stop are only called on a
		/// change of state, so a playing source is not restarted: with maxDistance 20, moving from
		/// 19 to 25 stops it once.
		/// </summary>
		void FixedUpdate () {
			if (source != null && audioListener != null)
			{
				var distance = (source.transform.position - audioListener.transform.position).magnitude;
				if (distance > maxDistance && source.isPlaying)
				{
					source.Stop();
				}
				else if (distance <= maxDistance && !source.isPlaying)
				{
					source.Play();
				}
			}
		}

	}
}
