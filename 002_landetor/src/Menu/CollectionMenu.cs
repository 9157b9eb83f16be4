/*
 * Shows the player's unit collection as four element grids (red, green, yellow, purple), each
 * backed by a FilteredUnitView whose card clicks all go to OnUnitClicked. Show makes the grids
 * visible, may open the collection tutorial popup, and calls Populate. Populate builds each
 * element's list with GetUnitTypes and sets up the card backgrounds from which elements have an
 * unlocked first unit. Opening a card hides the grids and hands control to the unit profile menu.
 * Its close callback restores the grids and either rebuilds everything or refreshes the one card.
 * Init must run before Show, since it stores the services and wires the views.
 */
using System.Collections.Generic;
using landetor.Common;
using landetor.Content;
using landetor.Game;
using landetor.Game.Events;
using landetor.GameLogic.Board.Unit;
using landetor.UserProgress;
using UnityEngine;
using UnityEngine.UI;
using landetor.Assets.Source.Menu;
using landetor.Client.Services;

namespace landetor.Menu {
	public class CollectionMenu : MainNavigationMenu {

		public CanvasGroup canvasGroup;
		public FilteredUnitView unitViewRed;
		public FilteredUnitView unitViewGreen;
		public FilteredUnitView unitViewYellow;
		public FilteredUnitView unitViewPurple;
		public GameObject scrollingCardsBg;
		public ScrollRect scrollRect;
		public GameObject grids;

		private UnitProfileMenu unitProfileMenu;
		private UserProgression userProgression;
		private ItemDatabase itemDatabase;
		/// <summary>
		/// Non-null exactly while the tutorial popup is open; Update reads it every frame to lock
		/// scrolling, and OpenUnitCard destroys and clears it.
		/// </summary>
		private BasicPopupContainer collectionTutorialPopup;
		private MenuSystems menuSystems;
		private MenuSetup menuSetup;

		/// <summary>
		/// Stores the services and wires all four views to the same click handler, so a click in
		/// any grid ends up in OnUnitClicked.
		/// </summary>
		public void Init(MenuSystems menuSystems, MenuSetup menuSetup, UnitProfileMenu unitProfileMenu, UserProgression userProgression, Settings settings, ItemDatabase itemDatabase) {
			this.menuSystems = menuSystems;
			this.unitProfileMenu = unitProfileMenu;
			this.userProgression = userProgression;
			this.itemDatabase = itemDatabase;
			this.menuSetup = menuSetup;

			unitViewRed.onUnitClicked += OnUnitClicked;
			unitViewGreen.onUnitClicked += OnUnitClicked;
			unitViewYellow.onUnitClicked += OnUnitClicked;
			unitViewPurple.onUnitClicked += OnUnitClicked;
			unitViewRed.Init(menuSetup);
			unitViewGreen.Init(menuSetup);
			unitViewYellow.Init(menuSetup);
			unitViewPurple.Init(menuSetup);
		}

		public void Update() {
			// Scrolling stays off for as long as the tutorial popup exists and comes back on the
			// frame after OpenUnitCard clears the field.
			EnableScroll(collectionTutorialPopup == null);
		}

		private void EnableScroll(bool enabled) {
			// Writes only on change, so the ScrollRect isn't toggled every frame.
			if (scrollRect.enabled != enabled) {
				scrollRect.enabled = enabled;
			}
		}

		private void TryShowCollectionTutorial() {
			if (userProgression.ftueProgression.InCollectionTutorial()) {
				// The profile menu is flagged to wait for an ability before the popup is created.
				// This method runs again from the profile close callback, so the popup reappears
				// while the tutorial step is still active.
				menuSystems.UnitProfileMenu.waitForAbility = true;
				collectionTutorialPopup = new BasicPopupContainer(menuSetup.collectionTutorial, menuSystems, "collection_inspect_unit", null);
				collectionTutorialPopup.Show(null);
				ScrollToTop();
			}
		}

		private void ScrollToTop() {
			// Resets only the local y of the grids to 0, keeping x and z, which puts the list back
			// at its top.
			grids.transform.localPosition = new Vector3(grids.transform.localPosition.x, 0, grids.transform.localPosition.z);
		}

		public void Show() {
			// OpenUnitCard may have deactivated the grids, so they are turned back on before
			// anything else.
			grids.SetActive(true);
			QuickShow();
			TryShowCollectionTutorial();
			Populate();
		}

		private void Populate() {
			var redUnits = GetUnitTypes(UnitElement.RED);
			var greenUnits = GetUnitTypes(UnitElement.GREEN);
			var yellowUnits = GetUnitTypes(UnitElement.YELLOW);
			var purpleUnits = GetUnitTypes(UnitElement.PURPLE);
			// Each view gets its own units plus the lists of the views before and after it,
			// forming a red, purple, green, yellow chain; red has nothing before it and yellow
			// nothing after.
			unitViewRed.Populate(redUnits, false, false, false, null, purpleUnits, null, false, false);
			unitViewPurple.Populate(purpleUnits, false, false, false, redUnits, greenUnits, null, false, false);
			unitViewGreen.Populate(greenUnits, false, false, false, purpleUnits, yellowUnits, null, false, false);
			unitViewYellow.Populate(yellowUnits, false, false, false, greenUnits, null, null, false, false);
			if (scrollingCardsBg) {
				var unitCardBgs = scrollingCardsBg.GetComponentsInChildren<UnitCardBg>();
				if (unitCardBgs.Length == 4) {
					var unitProgression = userProgression.unitProgression;
					// The same neighbors value is edited between Init calls, so each background
					// changes only the flags that differ from the one before. For background i, b
					// reports whether chain element i's first unit is unlocked, bl the previous
					// element's and br the next element's. Every [0] index needs that element's
					// list to be non-empty.
					var neighbors = new UnitCardBg.NeighborsUnlocked {
						tl = false,
						tr = true,
						l = false,
						self = true,
						r = true,
						bl = false,
						b = unitProgression.HasUnlockedUnit(redUnits[0]),
						br = unitProgression.HasUnlockedUnit(purpleUnits[0])
					};
					unitCardBgs[0].Init(neighbors);
					neighbors.tl = true;
					neighbors.l = true;
					neighbors.bl = unitProgression.HasUnlockedUnit(redUnits[0]);
					neighbors.b = unitProgression.HasUnlockedUnit(purpleUnits[0]);
					neighbors.br = unitProgression.HasUnlockedUnit(greenUnits[0]);
					unitCardBgs[1].Init(neighbors);
					neighbors.bl = unitProgression.HasUnlockedUnit(purpleUnits[0]);
					neighbors.b = unitProgression.HasUnlockedUnit(greenUnits[0]);
					neighbors.br = unitProgression.HasUnlockedUnit(yellowUnits[0]);
					unitCardBgs[2].Init(neighbors);
					// The last background has no right-hand or bottom-right neighbor, so those
					// flags go false.
					neighbors.tr = false;
					neighbors.r = false;
					neighbors.bl = unitProgression.HasUnlockedUnit(greenUnits[0]);
					neighbors.b = unitProgression.HasUnlockedUnit(yellowUnits[0]);
					neighbors.br = false;
					unitCardBgs[3].Init(neighbors);
				}
			}
		}

		public void UpdateUnitAnimationStates() {
			unitViewRed.UpdateUnitAnimationStates();
			unitViewGreen.UpdateUnitAnimationStates();
			unitViewYellow.UpdateUnitAnimationStates();
			unitViewPurple.UpdateUnitAnimationStates();
		}

		/// <summary>
		/// Returns the element's unlocked units in database order, followed by the units that
		/// summoning stones of that element can still unlock, ordered by how many of each stone the
		/// player owns, most first.
		/// </summary>
		public List<UnitType> GetUnitTypes(UnitElement element) {
			var toReturn = new List<UnitType>();
			var unitDatabase = Globals.Get().unitDatabase;
			foreach (KeyValuePair<string, UnitType> keyValuePair in unitDatabase.GetAllPlayerUnits()) {
				var unit2 = keyValuePair.Value;
				var isUnlocked = userProgression.unitProgression.GetUnitProgress(unit2.data.id) != null;
				if (isUnlocked && unit2.data.element == element) {
					toReturn.Add(unit2);
				}
			}
			var summoningStones = itemDatabase.GetItemsOfType(ItemCategory.CreatureStone);
			var unlockableCreaturesSorted = new List<Item>();
			// Only stones whose unit is not yet unlocked and whose unlocks.player flag is set are
			// kept.
			for (int i = 0; i < summoningStones.Count; i++) {
				var summoningStone = summoningStones[i];
				if (summoningStone.GetSummoningStoneData().unlocks.data.element == element) {
					var isAlreadyUnlocked = userProgression.unitProgression.GetUnitProgress(summoningStone.GetSummoningStoneData().unlocks.data.id) != null;
					var isValidForUnitList = summoningStone.GetSummoningStoneData().unlocks.player;
					if (!isAlreadyUnlocked && isValidForUnitList) {
						// Insertion sort by descending owned count: the stone goes before the
						// first entry it strictly outnumbers, otherwise at the end, so ties keep
						// stone order. Example: owned counts 3, then 5, then 3 give 5, 3, 3, with
						// the second 3 placed after the first.
						var insertionIndex = -1;
						for (int j = 0; j < unlockableCreaturesSorted.Count; j++) {
							var amountThingInList = userProgression.itemProgression.GetAmountOf(unlockableCreaturesSorted[j].id);
							var amountBeingInserted = userProgression.itemProgression.GetAmountOf(summoningStone.id);
							if (amountBeingInserted > amountThingInList) {
								insertionIndex = j;
								break;
							}
						}

						if (insertionIndex >= 0) {
							unlockableCreaturesSorted.Insert(insertionIndex, summoningStone);
						} else {
							unlockableCreaturesSorted.Add(summoningStone);
						}
					}
				}
			}
			// Each stone is replaced by the unit type it unlocks.
			for (int i = 0; i < unlockableCreaturesSorted.Count; i++) {
				var summoningStone = unlockableCreaturesSorted[i];
				toReturn.Add(summoningStone.GetSummoningStoneData().unlocks);
			}
			return toReturn;
		}

		/// <summary>
		/// With either Shift key held, a click toggles the unit's unlock state through the Cheat_
		/// methods and rebuilds the grids instead of opening the profile. Red dots are refreshed
		/// afterwards.
		/// </summary>
		private void OnUnitClicked(UnitCard unitCard) {
			if (Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift)) {
				if (userProgression.unitProgression.GetUnitProgress(unitCard.unitType.data.id) != null) {
					userProgression.unitProgression.Cheat_RemoveUnit(unitCard.unitType);
					Populate();
				} else {
					userProgression.unitProgression.Cheat_SummonUnit(unitCard.unitType.data.id);
					Populate();
				}
				GlobalEvents.RequestRedDotUpdate();
			} else {
				OpenUnitCard(unitCard);
			}
		}

		private void OpenUnitCard(UnitCard unitCard) {
			// Opening a card ends the tutorial popup, which also lets Update re-enable scrolling.
			if (collectionTutorialPopup != null) {
				collectionTutorialPopup.Destroy();
				collectionTutorialPopup = null;
			}
			grids.SetActive(false);
			// The callback restores the grids and offers the tutorial again. An unlock rebuilds
			// every list, because the unit moves from the stone section to the unlocked section.
			// Otherwise only the clicked card and the animation states are refreshed.
			unitProfileMenu.Show(unitCard.unitType, (bool didUnlock) => {
				grids.SetActive(true);
				TryShowCollectionTutorial();
				if (didUnlock) {
					Populate();
				} else {
					unitCard.Refresh();
					UpdateUnitAnimationStates();
				}
			});
		}

		/// <summary>
		/// Does nothing if no view has a card for the unit.
		/// </summary>
		public void OpenUnit(UnitType unit) {
			var unitCard = GetUnitCard(unit);
			if (unitCard) {
				OpenUnitCard(unitCard);
			}
		}

		/// <summary>
		/// Searches red, green, yellow, purple in that order and returns the first match, or null.
		/// </summary>
		private UnitCard GetUnitCard(UnitType unit) {
			// Not the prettiest method but okay.
			var unitCard = unitViewRed.GetUnitCard(unit);
			if (unitCard == null) {
				unitCard = unitViewGreen.GetUnitCard(unit);
			}
			if (unitCard == null) {
				unitCard = unitViewYellow.GetUnitCard(unit);
			}
			if (unitCard == null) {
				unitCard = unitViewPurple.GetUnitCard(unit);
			}
			return unitCard;
		}

		public override void OnFocus() {
			// Red dots are recomputed each time the menu gains focus.
			UIUtils.UpdateAllRedDots(gameObject);
		}

		public override void OnLoseFocus() {
		}

		public override void OnWillScrollPast() {
			// Shown again just before the menu scrolls into view, and hidden once it has been
			// scrolled past.
			QuickShow();
		}

		public override void OnScrolledPast() {
			QuickHide();
		}

		/// <summary>
		/// Prefers setting the CanvasGroup alpha. Without a CanvasGroup it toggles the whole
		/// object, which also fires OnEnable when shown.
		/// </summary>
		private void QuickShow() {
			if (canvasGroup) {
				canvasGroup.alpha = 1f;
			} else {
				gameObject.SetActive(true);
			}
		}

		private void QuickHide() {
			if (canvasGroup) {
				canvasGroup.alpha = 0f;
			} else {
				gameObject.SetActive(false);
			}
		}

		/// <summary>
		/// Animation states are refreshed whenever the object becomes active, including when
		/// QuickShow reactivates it.
		/// </summary>
		private void OnEnable() {
			UpdateUnitAnimationStates();
		}
	}
}
