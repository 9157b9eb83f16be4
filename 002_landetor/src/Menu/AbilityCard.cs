/*
 * Shows a modal card for a unit ability: its icon, header and description, and optionally a try-it
 * button that starts an Easy round at a given location. Show replaces the icon, registers the card
 * with the modal manager and, when forceClick holds, shows a tutorial popup and a button
 * highlight. While the forceClick field is set, Hide does nothing, so the card stays up until
 * TryIt clears the flag or ForceHide is called. TryIt builds the lineup and asks
 * locationProgression to start the location, passing the response to the world map's OnPlay.
 */
using System.Collections.Generic;
using landetor.Assets.Source.Menu;
using landetor.Common;
using landetor.Game;
using landetor.UserProgress;
using UnityEngine;
using UnityEngine.UI;

namespace landetor.Menu
{
	public class AbilityCard : IModal
	{
		public GameObject iconRoot;
		public Text headerText;
		public Text descriptionText;
		public Button tryItButton;
		public GameObject buttonHighlight;

		private MenuSystems menuSystems;
		private Location tryLocation;
		private UnitType unitType;
		private UnitProfileMenu unitProfileMenu;
		private BasicPopupContainer tutorialPopup;
		/// <summary>
		/// True only when the caller asked for it and the card is unlocked with a try location.
		/// </summary>
		private bool forceClick;

		public void Init(MenuSystems menuSystems, MenuSetup menuSetup)
		{
			this.menuSystems = menuSystems;
			Hide();
		}

		public void Show(ItemIcon itemIconPrefab, GameObject iconPrefab, bool unlocked, string header, string description, Location tryLocation, UnitType unitType, UnitProfileMenu unitProfileMenu, bool forceClick)
		{
			this.tryLocation = tryLocation;
			this.unitType = unitType;
			this.unitProfileMenu = unitProfileMenu;

			gameObject.SetActive(true);
			// Unity's Destroy is deferred to the end of the frame, so the old icon still exists
			// while the new one is added.
			Destroy(iconRoot.transform.GetChild(0).gameObject);
			ItemIcon itemIcon = RenderUtil.InstantiatePrefab<ItemIcon>(itemIconPrefab, iconRoot.transform);
			itemIcon.Init(null, iconPrefab);
			itemIcon.SetLocked(!unlocked);
			headerText.text = header;
			descriptionText.text = description;
			menuSystems.modalManager.Show(this, 100, false, true, false);
			// The try button appears only for an unlocked ability that has a location.
			tryItButton.gameObject.SetActive(unlocked && tryLocation != null);

			this.forceClick = forceClick && tryLocation != null && unlocked;



			UIUtils.InheritSortingLayer(iconRoot, false);

			buttonHighlight.SetActive(forceClick);

			if (forceClick)
			{
				// The popup is built once, then reused on later Show calls.
				if (tutorialPopup == null)
				{
					tutorialPopup  = new BasicPopupContainer(Globals.Get().menuSetup.abilityCardForceTutorial, menuSystems, "ability_card_force_tutorial");
				}

				tutorialPopup.Show();
			}
		}

		public void ForceHide()
		{
			if (tutorialPopup != null)
			{
				tutorialPopup.Hide();
			}
			gameObject.SetActive(false);
		}

		public void Hide()
		{
			if (!forceClick)
			{
				ForceHide();
			}
		}

		public void TryIt()
		{
			if (tryLocation != null)
			{
				// Cleared first, so the Hide call below actually hides the card.
				forceClick = false;
				unitProfileMenu.Hide();
				Hide();
			
					
				UserProgression up = Globals.Get().userProgression;

				List<UnitType> playerUnits = up.unitProgression.GetUnitLineup(tryLocation.GetExperimentLevel().playerUnitColors);
				// Units the level forces into the lineup are merged into the player's lineup.
				if (tryLocation.GetExperimentLevel().forcedUnitsInLineup != null)
					UnitProgression.MergeLineups(playerUnits, tryLocation.GetExperimentLevel().forcedUnitsInLineup);

				WorldMap wm = Globals.Get().menuSystems.WorldMenu.worldMap;

				
				up.locationProgression.StartLocation(tryLocation, null, Difficulty.Easy,
				(startLocationResponse, failure) =>
				{
					// With no response, nothing is played.
					if (startLocationResponse == null)
						return;
					wm.OnPlay(tryLocation, Difficulty.Easy, playerUnits, startLocationResponse.gameRoundId,
						startLocationResponse.startGameSeeds, null);
				});

				// Runs right after StartLocation is called, without waiting for its callback.
				ForceNavigation.ForceNavigate(typeof(UnitProfileMenu), unitType);
				unitProfileMenu.waitForTryUnitInBattleTutorial = true;
			}
		}
	}
}
