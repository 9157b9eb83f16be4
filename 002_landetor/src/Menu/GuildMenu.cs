using landetor.UserProgress;
using UnityEngine;
using UnityEngine.UI;

namespace landetor.Menu
{
	/// <summary>
	/// A scrollable main-navigation page that opens the crafter and daily-rewards menus. Every
	/// frame, Update ticks the shared menu systems and refreshes whether the daily-rewards button
	/// can be pressed. The scroll callbacks keep the page active only while it is being scrolled
	/// past.
	/// </summary>
	public class GuildMenu : MainNavigationMenu
	{
		public Button dailyRewardsButton;
		public Button craftingButton;
		private MenuSystems menuSystems;
		private Settings settings;

		public void Init(MenuSystems menuSystems, Unlocks unlocks, UserProgression userProgression, Settings settings)
		{
			this.menuSystems = menuSystems;
			this.settings = settings;
		}

		public void Show()
		{
			UpdateButtons();
			gameObject.SetActive(true);
		}

		public void Hide()
		{
			gameObject.SetActive(false);
		}
		
		private void UpdateButtons()
		{
			// The button is usable once the reward schedule is unlocked, or at any time in cheat
			// mode.
			dailyRewardsButton.interactable = Globals.Get().userProgression.rewardScheduleProgression.IsUnlocked() || settings.IsCheatMode();
		}

		public void Update()
		{
			// Menu systems are ticked from this page's Update, so they advance only while this
			// page is active.
			menuSystems.FixedUpdate();

			UpdateButtons();
		}


		public void ShowCrafter()
		{
			menuSystems.CrafterMenu.Show();
		}

		public void ShowDailyRewardsMenu()
		{
			menuSystems.DailyRewardMenu.Show();
		}

        public override void OnFocus()
        {
           
        }

        public override void OnLoseFocus()
        {
           
        }

        public override void OnWillScrollPast()
        {
			gameObject.SetActive(true);
        }

        public override void OnScrolledPast()
        {
			gameObject.SetActive(false);
        }
    }
}
