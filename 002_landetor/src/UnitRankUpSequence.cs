/*
 * Plays a unit rank-up effect by firing the animator's "Start" trigger and the configured rank-up
 * sound event.
 */
using UnityEngine;
using landetor.Sound;
using landetor.Scripts;

namespace landetor
{
	public class UnitRankUpSequence : MonoBehaviour
	{
		public Animator animator;

		public void StartSequence(Game.UnitType unitType, UnitViewDefinition unitView, SoundManager soundManager)
		{
			animator.SetTrigger("Start");
			soundManager.PlaySoundEvent(Globals.Get().soundSetup.unitRankUp);
		}

		// Do not remove, aniamtion event
		public void Reset()
		{
		}
	}
}
