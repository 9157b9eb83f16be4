using System.Collections.Generic;
using landetor.Game;
using landetor.GameLogic.Board.Unit;
using UnityEngine;

namespace landetor.Menu
{
	/// <summary>
	/// Picker shown next to a lineup slot with the units of the slot's element; picking one
	/// raises onUnitSwap with the unit it replaces, the back button raises onBack.
	/// </summary>
	public class UnitSelectMenu : MonoBehaviour
	{
		public delegate void OnUnitSwap(UnitType oldUnit, UnitType newUnit);

		public FilteredUnitView unitView;
		public RectTransform panel;

		public event OnUnitSwap onUnitSwap = delegate { };
		public event VoidFunction onBack = delegate { };

		private UnitType currentUnit;
		private bool isOpen;

		public void Init(MenuSystems menuSystems, MenuSetup menuSetup)
		{
			unitView.Init(menuSetup);
			unitView.onUnitClicked += OnUnitClicked;
			gameObject.SetActive(false);
		}

		/// <summary>
		/// Offers the units to replace the given one with; excludeCurrent leaves the unit itself
		/// out of the list.
		/// </summary>
		public bool Show(UnitType unitType, RectTransform anchor, bool allUnlocked, bool showStamina, bool excludeCurrent = false)
		{
			return Show(unitType.data.element, unitType, anchor, allUnlocked, showStamina, excludeCurrent);
		}

		/// <summary>
		/// For an empty slot. False, with nothing shown, when the player has no unit of the
		/// element.
		/// </summary>
		public bool Show(UnitElement element, RectTransform anchor, bool allUnlocked, bool showStamina)
		{
			return Show(element, null, anchor, allUnlocked, showStamina, false);
		}

		private bool Show(UnitElement element, UnitType unitType, RectTransform anchor, bool allUnlocked, bool showStamina, bool excludeCurrent)
		{
			UnitFilter filter = new UnitFilter();
			filter.allUnlocked = allUnlocked;
			filter.element = element;
			List<UnitType> unitTypes = FilteredUnitView.GetUnitTypes(filter);
			if (excludeCurrent)
			{
				unitTypes.Remove(unitType);
			}
			if (unitTypes.Count == 0)
			{
				return false;
			}

			currentUnit = unitType;
			unitView.Populate(unitTypes, false, allUnlocked, showStamina);
			// Lined up with the clicked card horizontally.
			Vector3 position = panel.position;
			position.x = anchor.position.x;
			panel.position = position;

			gameObject.SetActive(true);
			isOpen = true;
			return true;
		}

		public bool IsOpen()
		{
			return isOpen;
		}

		public void Hide()
		{
			isOpen = false;
			gameObject.SetActive(false);
		}

		public void OnBackButton()
		{
			Hide();
			onBack();
		}

		private void OnUnitClicked(UnitCard unitCard)
		{
			Hide();
			onUnitSwap(currentUnit, unitCard.unitType);
		}
	}
}
