using System.Collections;
using landetor.GameLogic.Board.Unit;
using UnityEngine;
using UnityEngine.UI;

namespace landetor.Menu
{
	/// <summary>
	/// Bar with a "current/needed" label, used for shards towards the next summon or upgrade, for
	/// training time and for hero xp. The fill takes the unit element's colour material.
	/// </summary>
	public class UnitProgressBar : MonoBehaviour
	{
		public Image fill;
		public Text text;

		private string suffix = string.Empty;

		public void Init(string suffix)
		{
			this.suffix = suffix;
		}

		public void Init(MenuSetup menuSetup, UnitElement element, string suffix = "")
		{
			this.suffix = suffix;
			fill.material = menuSetup.GetUnitColorMaterial(element);
		}

		/// <summary>
		/// A needed amount of zero or less shows the bar full.
		/// </summary>
		public void SetProgress(long current, long needed)
		{
			fill.fillAmount = needed > 0 ? Mathf.Clamp((float)current / needed, 0f, 1f) : 1f;
			text.text = current + "/" + needed + suffix;
		}

		/// <summary>
		/// Counts the bar from one amount to another over duration seconds after delay.
		/// onCompleted runs once when the count reaches the needed amount (at once if it starts
		/// there), onSequenceDone when counting ends. A fast-forward jumps to the end.
		/// </summary>
		public void IncreaseShardCount(int from, int to, int needed, float duration, float delay, FastForwardController fastForwardController, VoidFunction onCompleted, VoidFunction onSequenceDone)
		{
			StartCoroutine(IncreaseShardCountSequence(from, to, needed, duration, delay, fastForwardController, onCompleted, onSequenceDone));
		}

		private IEnumerator IncreaseShardCountSequence(int from, int to, int needed, float duration, float delay, FastForwardController fastForwardController, VoidFunction onCompleted, VoidFunction onSequenceDone)
		{
			SetProgress(from, needed);
			bool completed = from >= needed;
			if (completed)
			{
				onCompleted();
			}

			float time = -delay;
			while (time < duration && !fastForwardController.ShouldFastForward())
			{
				int current = time <= 0 ? from : (int)Mathf.Lerp(from, to, time / duration);
				SetProgress(current, needed);
				if (!completed && current >= needed)
				{
					completed = true;
					onCompleted();
				}
				yield return null;
				time += Time.deltaTime;
			}

			SetProgress(to, needed);
			if (!completed && to >= needed)
			{
				onCompleted();
			}
			onSequenceDone();
		}
	}
}
