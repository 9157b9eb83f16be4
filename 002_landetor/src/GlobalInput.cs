/*
 * Polls developer shortcuts every frame and does nothing outside dev builds. The keys toggle cheat
 * mode and event processing, force the next event batch to read as a failure, flush the recorder,
 * add or clear currency items, reload the intro and run a full sync. Most actions confirm
 * themselves with a two-second dev notification or a debug log line.
 */
using landetor;
using landetor.Client.Services;
using landetor.Menu;
using landetor.UserProgress;
using UnityEngine;

namespace landetor
{
	public class GlobalInput
	{
		private readonly Settings settings;
		private readonly MenuSystems menuSystems;
		private readonly GameServices gameServices;
		private readonly UserProgression userProgression;
		private readonly StandardItems standardItems;

		public GlobalInput(Settings settings, MenuSystems menuSystems, GameServices gameServices, UserProgression userProgression, StandardItems standardItems)
		{
			this.settings = settings;
			this.menuSystems = menuSystems;
			this.gameServices = gameServices;
			this.userProgression = userProgression;
			this.standardItems = standardItems;
		}

		public void Update()
		{
			// In any other build this returns before any key is read.
			if (!settings.buildSettings.devBuild)
			{
				return;
			}

			if (Input.GetKeyDown(KeyCode.F6))
			{
				// The notification reads the mode back after the toggle, so it shows the new
				// state.
				settings.SetCheatMode(!settings.IsCheatMode());
				menuSystems.NotificationView.ShowDevInfoNotification("Cheat mode: " + settings.IsCheatMode(), 2f);
			}
			

			if (Input.GetKeyDown(KeyCode.Pause))
			{
				TeltaRex.Core.Logging.SPLogger.LogDebug("Setting next batch of event response to be read as a failure.");
				gameServices.Debug_FailToReadResponseOfNextBatch();
			}

			if (Input.GetKeyDown(KeyCode.F9))
			{
				// The toggle's return value is shown in the notification text.
				menuSystems.NotificationView.ShowDevInfoNotification("Process game events: " + gameServices.gameEventService.ToggleProcessGameEvents(), 2f);
			}

			if (Input.GetKeyDown(KeyCode.F4))
			{
				StupidRecorder.FlushToFile();
			}

			if (Input.GetKeyDown(KeyCode.K))
			{
				// With Shift held, this discards the full current amount of each item, so both
				// counts end at zero.
				if (Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift)) {
					userProgression.itemProgression.Cheat_TryDiscardItem(standardItems.keyItem, userProgression.itemProgression.GetAmountOf(standardItems.keyItem));
					userProgression.itemProgression.Cheat_TryDiscardItem(standardItems.raidTicketItem, userProgression.itemProgression.GetAmountOf(standardItems.raidTicketItem));
					menuSystems.NotificationView.ShowDevInfoNotification("Cleared keys and raid tickets", 2f);
				} else {
					// Without Shift, it adds 10 keys and 10 raid tickets.
					userProgression.itemProgression.Cheat_AddItem(standardItems.keyItem, 10);
					userProgression.itemProgression.Cheat_AddItem(standardItems.raidTicketItem, 10);
					menuSystems.NotificationView.ShowDevInfoNotification("Added 10 keys and 10 raid tickets", 2f);
				}
			}
			if (Input.GetKeyDown(KeyCode.G))
			{
				// The same Shift rule applies: clear the gold and hcItem amounts, or add 10000
				// gold and 100 hcItem.
				if (Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift)) {
					userProgression.itemProgression.Cheat_TryDiscardItem(standardItems.goldItem, userProgression.itemProgression.GetAmountOf(standardItems.goldItem));
					userProgression.itemProgression.Cheat_TryDiscardItem(standardItems.hcItem, userProgression.itemProgression.GetAmountOf(standardItems.hcItem));
					menuSystems.NotificationView.ShowDevInfoNotification("Cleared gold and diamonds", 2f);
				} else {
					userProgression.itemProgression.Cheat_AddItem(standardItems.goldItem, 10000);
					userProgression.itemProgression.Cheat_AddItem(standardItems.hcItem, 100);
					menuSystems.NotificationView.ShowDevInfoNotification("Added 10000 gold and 100 diamonds", 2f);
				}
			}
			if (Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift)) {
				if (Input.GetKeyUp(KeyCode.I)) {
					Loader.LoadIntro(userProgression);
				}
			}

			if (Input.GetKeyDown(KeyCode.End))
			{
				TeltaRex.Core.Logging.SPLogger.LogDebug("Pressed: End button. Doing full sync.");
				gameServices.SyncGameState();
			}
		}
	}
}
