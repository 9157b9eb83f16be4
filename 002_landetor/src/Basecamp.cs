/*
 * Shows and hides a basecamp view together with its camera, and flags the player unit's animator
 * as being in the basecamp when shown.
 */
using landetor.Game;
using landetor.Menu;
using landetor.Content;
using landetor.UserProgress;
using landetor.Client.Services;
using UnityEngine;

namespace landetor
{
	public class Basecamp : MonoBehaviour
	{
		public GameObject basecampCamera;
		public GameObject playerUnit;
		Animator animator;

		public void Start()
		{
			Hide ();
			animator = playerUnit.GetComponent<Animator> ();
		}

		/// <summary>
		/// Relies on Start having cached the animator; the flag is set only if the unit is active
		/// in the hierarchy.
		/// </summary>
		public void Show()
		{
			basecampCamera.SetActive(true);
			gameObject.SetActive(true);
			if (animator.gameObject.activeInHierarchy)
				animator.SetBool ("InBasecamp", true);
		}

		public void Hide()
		{
			basecampCamera.SetActive(false);
			gameObject.SetActive(false);
		}
	}

}
