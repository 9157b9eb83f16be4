/*
 * Polls the sync status from GameServices each frame and shows the matching spinner, ok or error
 * icon. In dev builds it also shows indicators for disabled sync and for the size of the pending
 * game event queue. Init must run before the first Update.
 */
using TeltaRex.Client.API;
using landetor.Client.Services;
using UnityEngine;
using UnityEngine.UI;

namespace landetor.Menu {
	public class ConnectionStatusWidget : MonoBehaviour {

		public GameObject background;
		public GameObject spinner;
		public GameObject ok;
		public GameObject error;
		public Text queueSize;
		public GameObject dontSyncIndicator;

		private GameServices gameServices;
		private Settings settings;

		private SyncStatus oldStatus = SyncStatus.OK;
		/// <summary>
		/// Seconds the current status has gone unchanged. Starting at 3, which is past the 2 second
		/// window, keeps the background hidden at start while the status is OK.
		/// </summary>
		private float duration = 3f;
		private bool visible = true;

		public void Init(GameServices gameServices, Settings settings) {
			this.gameServices = gameServices;
			this.settings = settings;
		}

		public void Update() {
			var status = gameServices.GetSyncStatus();
			if (status == oldStatus) {
				duration += Time.deltaTime;
			} else {
				oldStatus = status;
				duration = 0;
			}
			var dontSync = settings.DontSync();
			spinner.SetActive(status == SyncStatus.Pending);
			ok.SetActive(status == SyncStatus.OK);
			error.SetActive(status == SyncStatus.Error);
			if (dontSyncIndicator) {
				dontSyncIndicator.SetActive(dontSync && settings.buildSettings.devBuild);
			}
			// The background shows while pending, or for 2 seconds after any status change. For
			// example, after Pending turns to OK it stays up until duration reaches 2.
			background.SetActive(visible && !dontSync && (status == SyncStatus.Pending || duration < 2f));
			queueSize.gameObject.SetActive(gameServices.GetGameEventQueueSize() > 0 && settings.buildSettings.devBuild);
			if (queueSize.gameObject.activeSelf) {
				queueSize.text = gameServices.GetGameEventQueueSize().ToString();
			}
		}

		public void SetVisible(bool visible) {
			this.visible = visible;
		}
	}
}
