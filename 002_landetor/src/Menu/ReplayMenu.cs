using landetor.GameLogic.Replay;
using UnityEngine;
using UnityEngine.UI;

namespace landetor.Menu
{
	/// <summary>
	/// Status of the replay being played back in a level, shown while it plays unless hidden
	/// (for example for the intro's scripted replay). A failed snapshot validation is reported.
	/// </summary>
	public class ReplayMenu : MonoBehaviour
	{
		public Text statusText;

		private ReplayManager replayManager;
		private bool hidden;

		public void Init(ReplayManager replayManager)
		{
			this.replayManager = replayManager;
			hidden = false;
			UpdateStatus();
		}

		public void Hide()
		{
			hidden = true;
			gameObject.SetActive(false);
		}

		/// <summary>
		/// Called every fixed update, also before Init and after the level is left.
		/// </summary>
		public void UpdateStatus()
		{
			bool show = !hidden && replayManager && replayManager.IsPlaying();
			if (gameObject.activeSelf != show)
			{
				gameObject.SetActive(show);
			}
			if (show)
			{
				statusText.text = replayManager.DidSnapshotsFail() ? "REPLAY - VALIDATION FAILED" : "REPLAY";
			}
		}
	}
}
