/*
 * Runs the end-of-round offer to keep playing. Init stores the game services and hides the panel.
 * Show fills in the price from a product and the player's balance, and the panel then closes
 * through either PlayOn or EndGame. Both exits hide the panel and call the matching callback
 * passed to Show, so Show must run before either button is used. The cost field carries the price
 * from Show to PlayOn, where zero means the continue is free.
 */
using UnityEngine;
using UnityEngine.UI;
using landetor.Game;
using landetor.GameLogic;
using landetor.Products;
using landetor.Sound;
using landetor.UserProgress;
using landetor.Assets.Source.Ui;

namespace landetor.Menu
{
	public class EndGameSwipe : MonoBehaviour
	{
		private GameLogic.GameLogic gameLogic;
		private VoidFunction onDismiss;
		private VoidFunction onPlayOn;
		public Text costText;
		public Image costImage;
		public Text availableText;
		public Image availableCurrency;
		public CostButton costButton;
		public Text youHaveText;
		public Text freeText;
		public Button dismissButton;
		private SoundSetup soundSetup;
		private UserProgression userProgression;
		private SoundManager soundManager;
		private MenuSystems menuSystems;
		private Universe universe;
		/// <summary>
		/// Price chosen in Show. It stays zero when the product has neither a hard-currency nor a
		/// gold cost.
		/// </summary>
		private int cost;
		public void Init(GameLogic.GameLogic gameLogic, SoundSetup soundSetup, UserProgression userProgression, SoundManager soundManager, MenuSystems menuSystems, Universe universe)
		{
			this.gameLogic = gameLogic;
			this.menuSystems = menuSystems;
			this.soundSetup = soundSetup;
			this.userProgression = userProgression;
			this.soundManager = soundManager;
			this.universe = universe;
			gameObject.SetActive(false);
		}
		public void Show(Product endGamePurchaseProduct, VoidFunction onPlayOn, VoidFunction onDismiss)
		{
			this.onPlayOn = onPlayOn;
			this.onDismiss = onDismiss;
			freeText.gameObject.SetActive(false);
			gameObject.SetActive(true);
			soundManager.PlaySoundEvent(soundSetup.endgameJingle);
			cost = 0;
			int available = 0;
			// Hard currency wins when both prices are set: a product costing 5 hc and 100 gold is
			// shown and checked as 5 hc.
			if (endGamePurchaseProduct.cost.hc > 0)
			{
				cost = endGamePurchaseProduct.cost.hc;
				available = userProgression.userProgressionData.GetAmountOf(universe.standardItems.hcItem.id);
				costImage.sprite = universe.standardItems.hcItem.icon;
				availableCurrency.sprite = universe.standardItems.hcItem.icon;
			}
			else if (endGamePurchaseProduct.cost.gold > 0)
			{
				cost = endGamePurchaseProduct.cost.gold;
				available = userProgression.userProgressionData.GetAmountOf(universe.standardItems.goldItem.id);
				costImage.sprite = universe.standardItems.goldItem.icon;
				availableCurrency.sprite = universe.standardItems.goldItem.icon;
			}
			// A free continue hides every currency readout and disables dismissing, so the player
			// can only play on.
			if(cost == 0)
			{
				youHaveText.gameObject.SetActive(false);
				availableCurrency.gameObject.SetActive(false);
				costImage.gameObject.SetActive(false);
				costText.text = string.Empty;
				availableText.text = string.Empty;
				freeText.gameObject.SetActive(true);
				dismissButton.interactable = false;
			}
			else
			{
				youHaveText.gameObject.SetActive(true);
				availableCurrency.gameObject.SetActive(true);
				costImage.gameObject.SetActive(true);
				costText.text = cost.ToString();
				availableText.text = available.ToString();
				dismissButton.interactable = true;
			}
			// For a free offer this compares 0 <= 0, so the button shows as affordable.
			costButton.SetCanAfford(cost <= available);
		}
		public void Hide()
		{
			gameObject.SetActive(false);
		}
		public void PlayOn()
		{
			// When cost is zero, short-circuiting skips the purchase call. Otherwise the call's
			// boolean result decides whether the revive happens.
			if (cost == 0 || userProgression.productProgression.EndGamePurchasePlayOn(gameLogic.gameRoundValues.location, gameLogic.level.data.id))
			{
				gameLogic.ReviveGame();
				Hide();
				onPlayOn();
			}
			else
			{
				menuSystems.MessagePopup.Show("Not enough currency to play on.", false, null, null, true);
			}
		}
		public void EndGame()
		{
			// Music stops before the lose jingle so the two do not play together.
			soundManager.StopPlaying(SoundCategory.Music);
			soundManager.PlaySoundEvent(soundSetup.loseJingle);
			Hide();
			onDismiss();
		}
		public bool IsOpen()
		{
			return gameObject.activeSelf;
		}
	}
}
