/*
 * Plays the level-up screen after XP is gained. Show adds any delayed XP and compares the level
 * before the gain with the current one. On a rise it fills the stat texts and opens the modal.
 * ShowFromWorldMap also stages the XP circle and the hero model; the circle's completion runs
 * LevelUpSequence, then ShowStats and the PopUpStats coroutine. canHide stays false until
 * PopUpStats finishes, so OnDismiss cannot close the screen earlier. Hide undoes the world-map
 * staging and runs onClose.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using landetor.Game;
using landetor.UserProgress;
using landetor.Game.Board;
using landetor.Common;
using landetor.Assets.Source.Menu;
using landetor.Content;

namespace landetor.Menu
{
	public class LevelUpMenu : IModal
	{
		public Text text;
		public float congratulationTextDelay;
		public Text healthValue;
		public Text manaValue;
		public Text spellPowerValue;
		public Text maxEnergyValue;
		public GameObject statIncreasePrefab;
		public Transform statIncreaseGroup;
		public Transform firstGroup;
		public Transform secondGroup;
		public Transform tapToContinue;
		public Transform heroLocator;
		public Transform xpCircleLocator;

		UserProgression userProgression;
		Universe universe;
		MenuSystems menuSystems;
		MenuSetup menuSetup;
		GameViewSetup gameViewSetup;
		PlayerLevelStats playerLevelStats;
		/// <summary>
		/// Set false in Setup and true only at the end of PopUpStats.
		/// </summary>
		bool canHide;
		PlayerBaselineHero hero;
		VoidFunction onClose;
		/// <summary>
		/// Local position of the XP group before ShowFromWorldMap moved it; Hide restores it.
		/// </summary>
		Vector3? savedXpProgressPosition;
		int currentLevel;
		int previousLevel;
		landetor.Content.ItemDatabase itemDatabase;
		bool fromWorldMap;

		public void Init (UserProgression userProgression, Universe universe, MenuSystems menuSystems, MenuSetup menuSetup, GameViewSetup gameViewSetup, landetor.Content.ItemDatabase itemDatabase)
		{
			this.itemDatabase = itemDatabase;
			this.userProgression = userProgression;
			this.universe = universe;
			this.menuSystems = menuSystems;
			this.menuSetup = menuSetup;
			this.gameViewSetup = gameViewSetup;

			gameObject.SetActive (false);
		}

		public bool Show (int xpGained)
		{
			xpGained += userProgression.rewardInboxProgression.PopAndApplyDelayedXp ();
			onClose = null;
			// Both are cleared here, which is why ShowFromWorldMap assigns them only after calling
			// Show.
			savedXpProgressPosition = null;

			currentLevel = userProgression.heroProgression.GetPlayerLevel ();
			// Example: with hero XP at 1200 and 300 gained, the level is looked up for 900.
			// Without a rise, false is returned and nothing opens.
			previousLevel = universe.playerLevelXpTable.data.GetLevel (userProgression.heroProgression.GetHeroProgress ().xp - xpGained);
			if (currentLevel > previousLevel) {
				Setup ();
				return true;
			} else {
				return false;
			}
		}

		public bool ShowFromWorldMap (int xpGained, VoidFunction onClose)
		{
			// Delayed XP popped here is added before Show, which pops the inbox again and adds
			// whatever that returns.
			xpGained += userProgression.rewardInboxProgression.PopAndApplyDelayedXp ();
			if (Show (xpGained)) {
				menuSystems.TopBar.gameObject.SetActive (false);
				fromWorldMap = true;
				this.onClose = onClose;
				menuSystems.PostGameBackdrop.Show (false);
				// The circle animates from the pre-gain XP, and its completion callback starts the
				// level-up sequence.
				menuSystems.PostGameHeroXpCircleSequence.Show (userProgression.heroProgression.GetHeroProgress ().xp - xpGained, xpGained, null, null, (bool fastForward) => {
					OnLevelUp ();
				}, Vector3.zero);
				Vector3 pos = menuSystems.PostGameHeroXpCircleSequence.xpGroup.localPosition;
				// The original local position is saved before the override, so Hide can put it
				// back.
				savedXpProgressPosition = pos;
				pos.y = -80;
				pos.z = +1000;
				menuSystems.PostGameHeroXpCircleSequence.xpGroup.localPosition = pos;

				Vector3 savedPos = menuSystems.PostGameHeroXpCircleSequence.xpGroup.position;
				// The group drops 100 units in world space and tweens back over 0.5 seconds.
				menuSystems.PostGameHeroXpCircleSequence.xpGroup.position -= new Vector3 (0, 100f, 0);
				iTween.MoveTo (menuSystems.PostGameHeroXpCircleSequence.xpGroup.gameObject, savedPos, 0.5f);


				// The hero model is created on first use and reused afterward; Hide deactivates it
				// between shows.
				if (hero == null) {
					hero = RenderUtil.InstantiatePrefab<PlayerBaselineHero> (gameViewSetup.playerHero, heroLocator);
					RenderUtil.SetLayerRecursive (hero.gameObject, LayerMask.NameToLayer ("UI"));
				} else {
					hero.gameObject.SetActive (true);
				}
				hero.transform.localPosition = new Vector3 (0, -100f, 0);
				iTween.MoveToLocal (hero.gameObject, Vector3.zero, 0.5f);
				hero.ToPostVictory ();

				return true;
			} else {
				return false;
			}
		}

		void Setup ()
		{
			canHide = false;

			playerLevelStats = universe.playerLevelStatsTable.GetStatsChangeAtLevel (currentLevel);

			PlayerLevelStats stats = playerLevelStats;

			// Set Text
			text.text = string.Empty;

			// Stats compare level currentLevel - 1 with currentLevel, however far below
			// previousLevel is. Equipment bonuses are added to the old values.
			HeroStats heroStatsOld = new HeroStats (currentLevel - 1, universe.playerLevelStatsTable.GetStats (currentLevel - 1));
			heroStatsOld.AddAllEquipment (userProgression, itemDatabase);
			int maxEnergyIncrease = universe.energySettings.extraMaxEnergyPerLevel.GetEnergyBump (currentLevel);
			// The maximum energy is already raised, so subtracting this level's bump gives the
			// value before the level-up.
			int currentMaxEnergy = userProgression.userProgressionData.energyStatus.maxEnergy - maxEnergyIncrease;

			string greenStart = "<color=#70FF71FF>";
			string greenEnd = "</color>";
			// Shows the old value plus a green rich-text suffix when the stat rose, e.g. 200 with
			// +15 hp reads "200 +15" with the suffix colored; otherwise just the old value.
			healthValue.text = stats.hp > 0 ? heroStatsOld.health + greenStart + " +" + stats.hp + greenEnd : heroStatsOld.health.ToString ();
			manaValue.text = stats.mana > 0 ? heroStatsOld.mana + greenStart + " +" + stats.mana + greenEnd : heroStatsOld.mana.ToString ();
			spellPowerValue.text = stats.spellPower > 0 ? heroStatsOld.spellPower + greenStart + " +" + stats.spellPower + greenEnd : heroStatsOld.spellPower.ToString ();
			maxEnergyValue.text = maxEnergyIncrease > 0 ? currentMaxEnergy + greenStart + " +" + maxEnergyIncrease + greenEnd: currentMaxEnergy.ToString ();

			menuSystems.modalManager.Show (this, 2200);

			// The congratulation text appears after congratulationTextDelay, and all three groups
			// start hidden.
			StartCoroutine (ShowCongratulations (currentLevel));

			firstGroup.gameObject.SetActive (false);
			secondGroup.gameObject.SetActive (false);
			tapToContinue.gameObject.SetActive (false);
		}

		public void OnDismiss ()
		{
			// Taps before the stat sequence completes are ignored.
			if (canHide) {
				Hide ();
			}
		}

		public void Hide ()
		{
			gameObject.SetActive (false);

			if (fromWorldMap) {
				menuSystems.TopBar.gameObject.SetActive (true);
				fromWorldMap = false;
			}

			if (onClose != null) {
				// onClose runs before the XP group position is restored.
				onClose ();
			}

			if (savedXpProgressPosition != null) {
				menuSystems.PostGameHeroXpCircleSequence.xpGroup.localPosition = savedXpProgressPosition.Value;
			}

			if (hero != null)
				hero.gameObject.SetActive (false);
		}

		public void ShowLevelUp ()
		{
			firstGroup.gameObject.SetActive (true);
			secondGroup.gameObject.SetActive (false);
			tapToContinue.gameObject.SetActive (false);
		}

		public void ShowStats ()
		{
			firstGroup.gameObject.SetActive (true);
			secondGroup.gameObject.SetActive (true);
			tapToContinue.gameObject.SetActive (false);
			StartCoroutine (PopUpStats (playerLevelStats));
		}

		IEnumerator ShowCongratulations (int currentLevel)
		{
			yield return new WaitForSeconds (congratulationTextDelay);
			text.text = "Congratulations!\nYou are now level " + currentLevel;
		}

		void PopUpStat (string text)
		{
			GameObject popup = Instantiate (statIncreasePrefab);
			popup.transform.SetParent (statIncreaseGroup.transform, false);
			popup.GetComponent<Text> ().text = text;
			// Each popup lives 1.2 seconds and the next follows after 1.1, so consecutive popups
			// overlap briefly.
			Destroy (popup, 1.2f);
		}

		IEnumerator PopUpStats (PlayerLevelStats stats)
		{
			secondGroup.gameObject.SetActive (true);
			// Each positive stat gets its own popup and wait; zero stats are skipped with no
			// delay.
			if (stats.hp > 0) {
				PopUpStat ("Hit Points +" + stats.hp);
				yield return new WaitForSeconds (1.1f);
			}
			if (stats.mana > 0) {
				PopUpStat ("Mana +" + stats.mana);
				yield return new WaitForSeconds (1.1f);
			}
			if (stats.spellPower > 0) {
				PopUpStat ("Spell Power +" + stats.spellPower);
				yield return new WaitForSeconds (1.1f);
			}

			int maxEnergyIncrease = universe.energySettings.extraMaxEnergyPerLevel.GetEnergyBump (currentLevel);
			if (maxEnergyIncrease > 0) {
				PopUpStat ("Max Energy +" + maxEnergyIncrease);
				yield return new WaitForSeconds (0.6f);
			}

			// One is added to the per-level bonus, so a bump of 0 still grants 1 energy.
			int energyAdded = universe.energySettings.bonusEnergyPerLevel.GetEnergyBump (currentLevel) + 1;

			if (energyAdded > 0) {
				// The top bar slides in with input disabled and the energy counts up once its
				// transition ends. After a 2-second hold it slides out, and input comes back only
				// when that transition also ends.
				menuSystems.TopBar.SlideIn ();
				menuSystems.TopBar.SetInputEnabled (false);
				yield return new WaitForCondition (() => {
					return !menuSystems.TopBar.IsTransitioning ();
				});
				PopUpStat ("Energy +" + energyAdded);
				menuSystems.TopBar.energyBar.ManualEnergyCountup (energyAdded);
				yield return new WaitForSeconds (2);
				menuSystems.TopBar.SlideOut ();
				yield return new WaitForCondition (() => {
					return !menuSystems.TopBar.IsTransitioning ();
				});
				menuSystems.TopBar.SetInputEnabled (true);
			} else {
				yield return new WaitForSeconds (0.5f);
			}

			tapToContinue.gameObject.SetActive (true);

			// The tutorial popup opens only when LevelUpTutorial returns true.
			if (userProgression.ftueProgression.LevelUpTutorial ()) {
				BasicPopupContainer tutorial = new BasicPopupContainer (menuSetup.levelUpTutorial, menuSystems, "level_up", null);
				tutorial.Show (null);
			}

			// Only from here can OnDismiss close the menu.
			canHide = true;
		}

		void OnLevelUp ()
		{
			StartCoroutine (LevelUpSequence ());
		}

		IEnumerator LevelUpSequence ()
		{
			ShowLevelUp ();
			yield return new WaitForSeconds (1f);
			// hero is created in ShowFromWorldMap, whose circle callback is what starts this
			// sequence.
			hero.LevelUp ();

			// Waits a frame at a time until the XP circle finishes, then plays the stats.
			while (!menuSystems.PostGameHeroXpCircleSequence.IsDone ()) {
				yield return null;
			}
			ShowStats ();
		}
	}
}
