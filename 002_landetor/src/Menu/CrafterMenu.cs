/*
 * A modal that lists recipes as CrafterElements and rebuilds the whole list on open and after each
 * craft. Show opens it through the modal manager and then calls Populate. Escape or OnBackButton
 * closes it and clears isOpen.
 */
using System.Collections.Generic;
using landetor.Content;
using landetor.Game;
using landetor.Game.Events;
using landetor.UserProgress;
using UnityEngine;
using UnityEngine.UI;
using landetor.Common;

namespace landetor.Menu {
	public class CrafterMenu : IModal {

		public GameObject recipeGrid;

		private MenuSetup menuSetup;
		private RecipeDatabase recipeDatabase;
	  private UserProgression userProgression;
		private Settings settings;
	  private MenuSystems menuSystems;

	  private bool isOpen;

		private readonly List<CrafterElement> elements = new List<CrafterElement>();

		public void Init(MenuSystems menuSystems, MenuSetup menuSetup, RecipeDatabase recipeDatabase, UserProgression userProgression, Settings settings, Universe universe, ItemDatabase itemDatabase) {
			this.menuSystems = menuSystems;
			this.settings = settings;
			this.recipeDatabase = recipeDatabase;
		  this.menuSetup = menuSetup;
		  this.userProgression = userProgression;
		  // Starts hidden; Show relies on activeSelf to skip reopening.
		  gameObject.SetActive(false);
		}

		public void Update() {
			if (Input.GetKeyDown(KeyCode.Escape)) {
				OnBackButton();
			}
		}
		
		public void Show() {
			// Returns early when already showing, so an open list isn't rebuilt.
			if (gameObject.activeSelf) {
				return;
			}

			menuSystems.modalManager.Show(this, 450, false, true, false, false);
			isOpen = true;
			Populate();
		}

	  public override bool IsOpen() {
			return isOpen;
		}

		private void Populate() {
			// Remove old stuff.
			RenderUtil.DestroyChildren(recipeGrid);
			elements.Clear();

			// Create new stuff.
			var itemsContainThatAreEquipment = new List<GameObject>();
			var itemsContainThatArentEquipment = new List<GameObject>();
			var recipes = recipeDatabase.GetAllRecipes();
			foreach (var kvp in recipes) {
				var recipe = kvp.Value;
				// Locked recipes are skipped unless cheat mode is on.
				if (!userProgression.itemProgression.Unlocked(recipe) && !settings.IsCheatMode()) {
					continue;
				}
				//Hide currency refinement
				if (recipe.components.Count > 1 || (recipe.components[0].item.category != ItemCategory.Currency && recipe.result.item.category != ItemCategory.Rune)) {
					var element = RenderUtil.InstantiatePrefab<CrafterElement>(menuSetup.crafterElement);
					element.Init(menuSystems, menuSetup, settings, userProgression, recipe, OnCraft);
					elements.Add(element);

					// The first list collects recipes craftable now and the second the rest.
					// Craftable ones go first in the grid, each group in database order.
					if (userProgression.itemProgression.CanCraft(recipe)) {
						itemsContainThatAreEquipment.Add(element.gameObject);
					} else {
						itemsContainThatArentEquipment.Add(element.gameObject);
					}
				}
			}
			for (int i = 0; i < itemsContainThatAreEquipment.Count; i++) {
				// Reparenting with worldPositionStays false keeps each prefab's local layout under
				// the grid.
				itemsContainThatAreEquipment[i].transform.SetParent(recipeGrid.transform, false);
			}
			for (int i = 0; i < itemsContainThatArentEquipment.Count; i++) {
				itemsContainThatArentEquipment[i].transform.SetParent(recipeGrid.transform, false);
			}
		}

		private void OnCraft() {
			// Rebuilding after a craft re-sorts any recipes whose craftability changed.
			Populate();
		}

		public void OnBackButton() {
			isOpen = false;
			UIUtils.Hide(this);
		}
	}
}
