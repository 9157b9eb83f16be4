/*
 * Builds the hero's equipment slots. PopulateEquipment pairs each EquipmentSlot enum value with
 * the next EquipmentHolder in list order, spawns an item icon there and wires its click. Filled
 * slots report through onSelectEquipped and empty ones through Select and onSelect, so Init must
 * supply both callbacks before populating. selectedEquipmentSlot holds the highlighted slot until
 * Deselect or the next rebuild.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using landetor.Common;
using landetor.Content;
using landetor.UserProgress;
using UnityEngine;
using UnityEngine.UI;

namespace landetor.Menu {
	public class EquipmentView : MonoBehaviour {
		public List<EquipmentHolder> equipmentHolders;
		/// <summary>
		/// Rebuilt on every PopulateEquipment, with one entry per enum value that got a holder.
		/// </summary>
		private readonly List<EquipmentIcon> equipmentSlots = new List<EquipmentIcon>();
		private EquipmentIcon selectedEquipmentSlot;
		
		private UserProgression userProgression;
		private ItemDatabase itemDatabase;
		private Settings settings;
		private MenuSetup menuSetup;

		public delegate void OnSelect(Item item, EquipmentIcon equipmentIcon);
		public delegate void OnSelectEquipped(Item item, EquipmentIcon equipmentIcon);

		private OnSelect onSelect;
		private OnSelectEquipped onSelectEquipped;

		public void Init(UserProgression userProgression, ItemDatabase itemDatabase, Settings settings, MenuSetup menuSetup, OnSelect onSelect, OnSelectEquipped onSelectEquipped) {
			this.menuSetup = menuSetup;
			this.settings = settings;
			this.itemDatabase = itemDatabase;
			this.userProgression = userProgression;
			this.onSelect = onSelect;
			this.onSelectEquipped = onSelectEquipped;
		}

		public void PopulateEquipment() {
			foreach (EquipmentHolder equipmentHolder in equipmentHolders) {
				// Clears the icons from the previous pass so repeated calls do not stack them.
				RenderUtil.DestroyChildren(equipmentHolder.itemContainer);
			}
			equipmentSlots.Clear();
			selectedEquipmentSlot = null;

			Dictionary<EquipmentSlot, string> equipment = userProgression.heroProgression.GetHeroProgress().equipment;

			// Search through all the possible Equipment slots.
			int equipmentIndex = 0;
			foreach (EquipmentSlot equipmentSlot in Enum.GetValues(typeof(EquipmentSlot))) {
				// Enum values beyond the number of holders get no slot: with 3 holders, only the
				// first three values are shown.
				if (equipmentIndex >= equipmentHolders.Count) {
					continue;
				}
				EquipmentHolder equipmentHolder = equipmentHolders[equipmentIndex++];
				EquipmentIcon equipmentIcon = new EquipmentIcon {slot = equipmentSlot};
				equipmentSlots.Add(equipmentIcon);
				
				// Check to see if player owns any of this subtype
				foreach (KeyValuePair<string, int> kvp in userProgression.itemProgression.GetAllItems()) {
					Item subItem = itemDatabase.GetItem(kvp.Key);
					// canAdd becomes true if any owned item with a positive count fits this slot.
					if (userProgression.heroProgression.CanEquip(subItem, equipmentSlot) && kvp.Value > 0) {
						equipmentIcon.canAdd = true;
					}
				}
				ItemIcon equipmentItemIcon = RenderUtil.InstantiatePrefab<ItemIcon>(menuSetup.icon, equipmentHolder.itemContainer.transform);
				equipmentIcon.icon = equipmentItemIcon;

				Item equipedItem = null;
				
				// Set the Equipment icon to the filled or empty version, with or without inventory available
				bool equippedItem = false;
				string itemId;
				if (equipment.TryGetValue(equipmentSlot, out itemId)) {
					equipedItem = itemDatabase.GetItem(itemId);
					// An id that the database cannot resolve leaves the slot treated as empty.
					if (equipedItem != null) {
						equipmentItemIcon.icon.sprite = equipedItem.icon;
						equippedItem = true;
					}
				}

				equipmentItemIcon.Init(equipedItem, menuSetup, false, 0);
				equipmentHolder.Set(equipmentIcon.canAdd, equippedItem);
				
				if (equipedItem != null) {
					// Filled slots open the equipped item through onSelectEquipped via the icon's own
					// button.
					equipmentItemIcon.AddButtonListener(() => {
						onSelectEquipped(equipedItem, equipmentIcon);
					});
				}
				else {
					// The holder button persists across rebuilds, so old listeners are removed
					// before adding the new one. The icon is new on each pass and needs no such
					// step.
					equipmentHolder.button.onClick.RemoveAllListeners();
					equipmentHolder.button.onClick.AddListener(() => {
						// In cheat mode an empty slot can be opened even when nothing owned can
						// fill it.
						if (equipmentIcon.canAdd || settings.IsCheatMode()) {
							Select(equipmentIcon, equipedItem);
						}
					});
				}

				// Empty slots show the icon as an opaque black silhouette.
				equipmentItemIcon.icon.color = equippedItem ? Color.white : new Color(0, 0, 0, 1);
				equipmentItemIcon.button.interactable = true;
				equipmentItemIcon.outline.enabled = false;

				if (equipmentItemIcon.redDotContainer) {
					RedDot redDot = equipmentItemIcon.redDotContainer.GetComponentInChildren<RedDot>();
					redDot.InitHeroItem(equipmentSlot);
					equipmentItemIcon.redDotContainer.SetActive(true);
				}
			}
			for (int i = 0; i < equipmentHolders.Count; i++) {
				UIUtils.InheritSortingLayer(this.equipmentHolders[i].transform);
			}
		}
		
		/// <summary>
		/// Highlights the slot's icon if it still exists, then reports the slot with the given
		/// item, which is null for an empty slot.
		/// </summary>
		public void Select(EquipmentIcon equipmentSlot, Item selectedItem = null) {
			selectedEquipmentSlot = equipmentSlot;
			if (selectedEquipmentSlot.icon) {
				selectedEquipmentSlot.icon.Select();
			}
			onSelect(selectedItem, equipmentSlot);

		}
		public void Deselect() {
			if (selectedEquipmentSlot != null) {
				if (selectedEquipmentSlot.icon) {
					selectedEquipmentSlot.icon.Deselect();
				}
				selectedEquipmentSlot = null;
			}
		}


		/// <summary>
		/// Record for one slot, linking the enum value, its spawned icon and whether any owned item
		/// can fill it.
		/// </summary>
		public class EquipmentIcon {
			public EquipmentSlot slot;
			public ItemIcon icon;
			public bool canAdd;
		}
	}
}
