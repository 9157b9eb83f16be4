/*
 * Renders one crafting recipe: a grid of component icons showing owned against required amounts,
 * the result item's icon and name, its rarity, category and slot text, and a craft button. The
 * recipe overload of Init builds all of this. Craft spends the components through item
 * progression, ReInit refreshes the amounts in place, and the onCraft callback lets the owner
 * react. The second Init only clears the grids and enables the button, without setting a recipe.
 */
using System.Collections.Generic;
using landetor.Common;
using UnityEngine;
using UnityEngine.UI;

namespace landetor.Menu {
	public class CrafterElement : MonoBehaviour {

		public delegate void OnPurchase(landetor.Products.Product product);

		public GameObject materialGrid;
		public Text header;
		public Text itemRarity;
		public Text itemType;
		public Text equipmentSlot;
		public List<Color> colors;
		public Button craftButton;
		public Transform resultIconContainer;
		public RedDot redDot;
		
		private Content.Recipe recipe;
		private UserProgress.UserProgression userProgression;
		private Settings settings;

		private event VoidFunction onCraft = delegate {};
		private ItemIcon resultIcon;
		
		
		public void Init (MenuSystems menuSystems, MenuSetup menuSetup, Settings settings, UserProgress.UserProgression userProgression, Content.Recipe recipe, VoidFunction onCraft) {
			this.settings = settings;
			this.userProgression = userProgression;
			this.recipe = recipe;
			this.onCraft = onCraft;

			RenderUtil.DestroyChildren(materialGrid);
			//Removes placeholder
			Destroy(resultIconContainer.GetChild(0).gameObject);
			for (int i = 0; i < recipe.components.Count; i++) {
				var component = recipe.components[i];
				// Icons are added in component order; ReInit relies on child i of materialGrid
				// matching component i.
				var icon = RenderUtil.InstantiatePrefab<ItemIcon>(menuSetup.icon, materialGrid.transform);
				icon.Init(component.item, menuSetup, true);
				icon.InitItemCard(menuSystems.ItemCardPopup);
				var amountOfItemInInventory = userProgression.itemProgression.GetAmountOf(component.item.id);
				// Above 99 required, only the required amount is shown. Otherwise the text reads
				// owned/required: owning 3 of 5 shows 3/5, and the icon is grayed because 3 < 5.
				icon.amountText.text = component.itemAmount > 99 ? component.itemAmount.ToString() : amountOfItemInInventory + "/" + component.itemAmount;
				icon.icon.color = amountOfItemInInventory >= component.itemAmount ? Color.white : Color.gray;
			}
			
			resultIcon = RenderUtil.InstantiatePrefab<ItemIcon>(menuSetup.icon, resultIconContainer);
			resultIcon.Init(recipe.result.item, menuSetup, true);
			resultIcon.InitItemCard(menuSystems.ItemCardPopup);
			
			// Cheat mode enables the button even when the components are missing.
			craftButton.interactable = userProgression.itemProgression.CanCraft(recipe) || settings.IsCheatMode();
			
			header.text = recipe.result.item.GetDisplayName();
			header.color = menuSetup.GetRarityColor(recipe.result.item.rarity);
			itemRarity.text = "[" + recipe.result.item.rarity + "]";
			itemRarity.color = menuSetup.GetRarityColor(recipe.result.item.rarity);
			itemType.text = "[" + recipe.result.item.category + "]";
			equipmentSlot.text = string.Empty;

			// Equipment and statue results show their slot, and the rarity line gains a level or
			// rank requirement.
			if (recipe.result.item.category == Content.ItemCategory.Equipment) {
				equipmentSlot.text = "[" + recipe.result.item.GetEquipmentData().slot + "]";
				itemRarity.text += "[Level " + recipe.result.item.GetEquipmentData().levelRequirement + "]";
			}
			
			if (recipe.result.item.category == Content.ItemCategory.Statue) {
				equipmentSlot.text = "[" + recipe.result.item.GetStatueData().slot + "]";
				itemRarity.text += "[Rank " + recipe.result.item.GetStatueData().requiresRank + "]";
			}
		
			redDot.InitRecipe(recipe);
		}

		public void Init(MenuSystems menuSystems, MenuSetup menuSetup, Settings settings, UserProgress.UserProgression userProgression, VoidFunction onCraft) {
			this.settings = settings;
			this.userProgression = userProgression;
			this.onCraft = onCraft;

			
			RenderUtil.DestroyChildren(materialGrid);
			// The recipe field is not assigned here, so ReInit skips its refresh unless a recipe
			// was set earlier.
			RenderUtil.DestroyChildren(resultIconContainer);
			craftButton.interactable = true;
		}
		
		public void Craft() {
			// The cheat flag is passed through to Craft. This element is refreshed before onCraft
			// runs, so the owner acts on updated state.
			userProgression.itemProgression.Craft(recipe.id, settings.IsCheatMode());
			ReInit();
			onCraft();
		}

		public void ReInit() {
			// Skipped when no recipe has been set.
			if (recipe) {
				for (int i = 0; i < recipe.components.Count; i++) {
					var component = recipe.components[i];
					var icon = materialGrid.transform.GetChild(i).gameObject.GetComponent<ItemIcon>();
					var amountOfItemInInventory = userProgression.itemProgression.GetAmountOf(component.item.id);
					icon.amountText.text = component.itemAmount > 99 ? component.itemAmount.ToString() : amountOfItemInInventory + "/" + component.itemAmount;
					icon.icon.color = amountOfItemInInventory >= component.itemAmount ? Color.white : Color.gray;
				}

				craftButton.interactable = userProgression.itemProgression.CanCraft(recipe) || settings.IsCheatMode();
			}
		}
	}
}
