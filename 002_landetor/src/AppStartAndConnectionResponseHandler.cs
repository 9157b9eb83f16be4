/*
 * Reacts to the results of app start and server connection reported by GameServices, turning error
 * codes and server messages into popups or notifications. The constructor subscribes both
 * handlers, so they fire only for events raised after this handler exists. A successful connection
 * refreshes player data through the player profile service, while an unknown user resets the local
 * user and asks for a restart.
 */
using landetor.Client.Services;
using landetor.UserProgress;
using TeltaRex.Core.Logging;
using landetor.Menu;
using TeltaRex.Client.API.DataTypes;
using landetor.Scripts;

namespace landetor
{
	public class AppStartAndConnectionResponseHandler
	{
		private readonly MenuSystems menuSystems;
		private readonly UserProgression userProgression;
		private readonly BuildSettings buildSettings;
		private readonly GameServices gameServices;

		public AppStartAndConnectionResponseHandler(MenuSystems menuSystems, UserProgression userProgression, BuildSettings buildSettings, GameServices gameServices)
		{
			this.menuSystems = menuSystems;
			this.userProgression = userProgression;
			this.buildSettings = buildSettings;
			this.gameServices = gameServices;

			gameServices.onAppStartCompleted += OnAppStartCompleted;
			gameServices.onConnectCompleted += OnConnectCompleted;
		}

		public void OnConnectCompleted(Error error)
		{
			// Only the no_such_user error is acted on; any other connection error is ignored here.
			if (error != null) {
				if (error.ErrorCode == TeltaRex.Client.API.ErrorCodes.no_such_user) {
					// The local user is reset before the popup tells the player to restart.
					CreateNewUser();
					menuSystems.MessagePopup.Show("That user does not exist. You will need to restart the game.");
				}
			}
			else {
				gameServices.playerProfileService.UpdatePlayers ();
			}
		}

		private void CreateNewUser()
		{
			SPLogger.LogDebug("Creating new user since userId does not exist on server.");
			userProgression.Debug_NewUser();
		}

		public void OnAppStartCompleted(string message, string customMessage, Error error)
		{
			// An error takes precedence over any message, and only missing_universe_version
			// produces output, as a developer notification.
			if (error != null) {
				if (error.ErrorCode == TeltaRex.Client.API.ErrorCodes.missing_universe_version)
					menuSystems.NotificationView.ShowDevErrorNotification("THE UNIVERSE DATA HAS CHANGES WHICH ARE NOT YET UPLOADED TO THE SERVER", 10.0f);
			}
			else if (message != null) {
				// Messages are compared after ToLower, so for example "Force_Client_Update" still
				// matches; an empty or null customMessage falls back to the built-in text.
				if (message.ToLower() == "recommend_client_update") {
					string warningMessage = string.IsNullOrEmpty(customMessage) ? "Your client is outdated. It is recommended that you update it to the latest version. Some features might not work as intended unless you do so." : customMessage;
					menuSystems.MessagePopup.Show("Warning: " + warningMessage, false, null, null, true);
				}
				else if (message.ToLower() == "force_client_update") {
					string warningMessage = string.IsNullOrEmpty(customMessage) ? "Your client is outdated. You are required to update it to the latest version. Some features might not work as intended unless you do so." : customMessage;
					// This is the same popup as the recommended update apart from the last
					// argument, which is false here and true for every other popup in this
					// handler.
					menuSystems.MessagePopup.Show("Warning: " + warningMessage, false, null, null, false);
				}
			}
			else {
				// With no error and no message, a non-empty customMessage wins over the
				// online-only warning; if both are absent and the build is not online-only,
				// nothing is shown.
				if(!string.IsNullOrEmpty(customMessage)) {
					menuSystems.MessagePopup.Show("Warning: " + customMessage, false, null, null, true);
				}
				else if (buildSettings.onlineOnly) {
					menuSystems.MessagePopup.Show("Warning: You need to be online to play", false, null, null, true);
				}
			}
		}

		public void Dummy() { ;  }
	}
}
