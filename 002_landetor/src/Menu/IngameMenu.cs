/*
 * In-game pause menu offering restart, quit, settings and cheat actions. Init supplies the menu
 * dependencies and InitGame the running game, and both hide the menu. Show stores an onHide
 * callback and opens the modal; Hide runs that callback unless told not to. Cheat-only buttons and
 * the quit button's visibility are refreshed every frame.
 */
using TeltaRex.Core;
using landetor.Assets.Source.Client.Response;
using landetor.Game;
using landetor.GameLogic;
using landetor.UserProgress;
using UnityEngine;
using UnityEngine.UI;

namespace landetor.Menu
{
	public class IngameMenu : IModal
	{
		public GameObject ingameMenu;
		public Button winButton;
		public Button nextLevelButton;
		public Button quitButton;
		public Button botButton;
		public Button restartButton;
		public Text levelState;

		private Main main;
		private GameLogic.GameLogic gameLogic;
		private MenuSystems menuSystems;
		private Settings settings;
		private Universe universe;
		private UserProgression userProgression;

        private VoidFunction onHide;
		
		public void Init(MenuSystems menuSystems, Settings settings, Universe universe, UserProgression userProgression)
		{
			this.universe = universe;
			this.menuSystems = menuSystems;
			this.settings = settings;
			this.userProgression = userProgression;
			Hide();
		}

		public void InitGame(Main main, GameLogic.GameLogic gameLogic)
		{
			this.main = main;
			this.gameLogic = gameLogic;
			Hide();
		}

		public void Hide()
		{
			Hide(true);
		}

        /// <summary>
        /// Passing false closes the menu without running onHide, which is used when handing over to
        /// the settings menu.
        /// </summary>
        public void Hide(bool backToGame)
		{
            // IsValidCallback guards the calls from Init and InitGame, where no callback has been
            // set yet.
            if (backToGame && DelegateHelper.IsValidCallback(onHide)) {
                onHide();
            }

			gameObject.SetActive(false);
		}

		public void Update()
		{
			UpdateVisibleButtons();
		}

		private void UpdateVisibleButtons()
		{
			winButton.gameObject.SetActive(settings.IsCheatMode());
			nextLevelButton.gameObject.SetActive(settings.IsCheatMode());
			botButton.gameObject.SetActive(settings.IsCheatMode());
			restartButton.gameObject.SetActive(settings.IsCheatMode());
			levelState.gameObject.SetActive(settings.IsCheatMode());
			// Quit is hidden in the repeat-basic-skills location's experiment level and until the
			// first location is completed.
			quitButton.gameObject.SetActive(gameLogic.level != universe.standardLocations.repeatBasicSkillsLocation.GetExperimentLevel() && userProgression.ftueProgression.FirstLocationCompleted());
		}

        public void Show(string locationText, VoidFunction onHide)
        {
            this.onHide = onHide;

			menuSystems.modalManager.Show(this, 0, false, true, false, false);
			UpdateVisibleButtons();

			if (levelState)
				levelState.GetComponent<Text>().text = locationText;
		}

		public void NextLevel()
		{	
			// Cheat path: the current location is marked complete and the next one starts on Easy
			// with the new round ID and seeds. If the server reports failure, nothing happens.
			Location nextLocation = universe.GetNextLocation(ApplicationModel.location);
			string oldGameRoundId = gameLogic.gameRoundValues.gameRoundId;

			var locationId = nextLocation.id;
			var difficulty = Difficulty.Easy;

			gameLogic.CheatCompleteLocationAndStartNext(
				locationId,
				difficulty,
				oldGameRoundId,
                delegate (StartLocationResponse startLocationResponse, TeltaRex.Client.API.DataTypes.GameEventFailure failure) {
                    if (failure == null) {
                        main.PlayEasy(nextLocation, startLocationResponse.gameRoundId, startLocationResponse.startGameSeeds);
                    }
                }
			);
		}

		public void Restart()
		{
			// Hide runs onHide before the confirmation popup opens; declining the popup does not
			// reopen this menu.
			Hide();
			menuSystems.MessagePopup.Show("Are you sure you want to restart?", true, () => { DoRestart(); }, null);
		}

		private void DoRestart()
		{
			menuSystems.PreGameMenu.Show(
				ApplicationModel.location,
				false,
				main.Play,
				main.Quit, 
				true);
		}

		public void Quit()
		{
            
			Hide();
			menuSystems.MessagePopup.Show("Are you sure you want to quit?", true, () => { gameLogic.QuitLevel(); }, null);
		}

		public void WinGame()
		{
			Hide();
			gameLogic.CheatWin();
		}

		public void OnShowSettingsMenu()
		{
			// onHide is held back here and runs only when the settings menu closes and calls Hide.
			Hide(false);
            menuSystems.SettingsMenu.Open(() => { Hide(); });
		}

		public void Bot()
		{
			Hide();
			main.StartOrTogglePlayerBot(true);
		}
	}
}
