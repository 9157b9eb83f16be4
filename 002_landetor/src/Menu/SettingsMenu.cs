/*
 * Settings modal that mirrors the sound manager's sound and music switches, shows the version and
 * player profile, and opens configured web pages with tracking. Init must run first: it stores the
 * services, hides the panel and routes swipe-to-close into OnBackButton, which is also the path
 * Escape takes. Open records a close callback and toggles the panel through Show. Clicks on the
 * version text lead toward the debug settings menu.
 */
using UnityEngine;
using UnityEngine.UI;
using TeltaRex.Core;
using landetor.Common;
using landetor.Scripts;
using landetor.Client;
using landetor.Sound;
using landetor.Client.Services;
using static landetor.Client.Services.PlayerProfileService;

namespace landetor.Menu
{
	public class SettingsMenu : IModal
	{
		public Toggle soundToggle;
		public Toggle musicToggle;
		public GameObject soundOn;
		public GameObject soundOff;
		public GameObject musicOn;
		public GameObject musicOff;
		public Text playerNameText;
		private SoundManager soundManager;
		private MenuSystems menuSystems;
		private GameServices gameServices;
		private BuildSettings buildSettings;
		private ActiveBuildSettings activeBuildSettings;
		private int versionClickCount;
		public Text versionText;
		public SwipeToClose swipeToClose;
		private VoidFunction onClose;

		public void Init (MenuSystems menuSystems, ActiveBuildSettings activeBuildSettings, SoundManager soundManager, BuildSettings buildSettings, GameServices gameServices)
		{
			this.buildSettings = buildSettings;
			this.menuSystems = menuSystems;
			this.soundManager = soundManager;
			this.gameServices = gameServices;
			this.activeBuildSettings = activeBuildSettings;
			versionText.text = "v: " + activeBuildSettings.gameVersion;
			gameObject.SetActive(false);
			swipeToClose.onClose = OnBackButton;
		}

		public void Open (VoidFunction onClose = null)
		{
			this.onClose = onClose;
			Show ();
		}

		/// <summary>
		/// Acts as a toggle: when the panel is already active it hides instead, and it does so
		/// without running onClose. Because versionClickCount is reset here, the ten unlock clicks
		/// must all happen within one opening.
		/// </summary>
		private void Show ()
		{
			versionClickCount = 0;
			if (gameObject.activeSelf) {
				Hide ();
			} else {
				swipeToClose.Open (true, false);
				UIUtils.Show (this, false, true, false);
				Refresh ();
			}
		}

		public void Hide ()
		{
			if (gameObject.activeSelf) {
				swipeToClose.Hide ();
				UIUtils.Hide (this, false, false, true);
			}
		}

		void Start ()
		{
			Refresh ();
		}

		/// <summary>
		/// Re-reads state from the sound manager rather than from the toggles, so after a change
		/// the UI shows what the manager holds. Each On/Off object pair always shows opposite
		/// states.
		/// </summary>
		private void Refresh ()
		{
			soundToggle.isOn = soundManager.GetSoundEnabled ();
			musicToggle.isOn = soundManager.GetMusicEnabled ();
			musicOn.SetActive (musicToggle.isOn);
			musicOff.SetActive (!musicToggle.isOn);
			soundOn.SetActive (soundToggle.isOn);
			soundOff.SetActive (!soundToggle.isOn);

			PlayerProfile currentUser = gameServices.playerProfileService.GetMyPlayerProfile ();
			string currentUserStr = currentUser.displayName + " - " + currentUser.userId;
			playerNameText.text = currentUserStr;
		}

		public void OnToggleSound ()
		{
			soundManager.SetSoundEnabled (soundToggle.isOn);
			Refresh ();
		}

		public void OnToggleMusic ()
		{
			soundManager.SetMusicEnabled (musicToggle.isOn);
			Refresh ();
		}

		public void OnWeb ()
		{
			// An empty URL makes the button do nothing, and tracking is sent only when a page will
			// open.
			if (!string.IsNullOrEmpty (activeBuildSettings.webUrl)) {
				gameServices.gameTrackingServices.ftueTrackingService.TrackViewWebPage ();
				Application.OpenURL (activeBuildSettings.webUrl);
			}
		}

		public void OnFacebook ()
		{
			if (!string.IsNullOrEmpty (activeBuildSettings.facebookUrl)) {
				gameServices.gameTrackingServices.ftueTrackingService.TrackViewFacebookPage ();
				Application.OpenURL (activeBuildSettings.facebookUrl);
			}
		}

		public void OnBackButton ()
		{
			Hide ();
			if (DelegateHelper.IsValidCallback (onClose)) {
				onClose ();
			}
		}

		public void Update ()
		{
			PlayerProfile currentUser = gameServices.playerProfileService.GetMyPlayerProfile ();
			string currentUserStr = currentUser.displayName + " - "  + "[player id?]";
			playerNameText.text = currentUserStr;
			if (Input.GetKeyDown (KeyCode.Escape)) {
				OnBackButton ();
			}
		}

		public void OnVersionClicked ()
		{	
			// With debug settings on, the debug menu receives a callback that reopens this panel,
			// and then this panel hides. Otherwise, when allowCheats is set, every click from the
			// tenth one since the last Show calls UnlockDebugSettings.
			if (buildSettings.IsDebugSettingsEnabled ()) {
				menuSystems.DebugSettingsMenu.Show (
					delegate {
						Show ();
					}
				);
				Hide ();
			} else if (buildSettings.allowCheats) {
				versionClickCount++;
				if (versionClickCount >= 10) {
					buildSettings.UnlockDebugSettings ();
				}
			}
		}
	}
}
