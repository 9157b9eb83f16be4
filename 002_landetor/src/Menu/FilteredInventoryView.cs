/*
 * Lists inventory items as clickable icons under this object and reports clicks through
 * onItemClicked. In cheat mode every item in the universe appears with its owned count, including
 * zero; otherwise only items with a positive count appear. Update rebuilds the list whenever the
 * cheat setting changes. Only one icon is highlighted at a time.
 */
using System.Collections.Generic;
using landetor.Common;
using landetor.Content;
using landetor.Game;
using landetor.UserProgress;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace landetor.Menu
{
	public class FilteredInventoryView : MonoBehaviour
	{
		/// <summary>
		/// Starts with an empty handler so raising the event needs no null check.
		/// </summary>
		public event OnItemClicked onItemClicked = (Item item) => {};
		
		private ItemIcon selectedIcon;
		private readonly List<ItemIcon> inventoryIcons = new List<ItemIcon>();

		/// <summary>
		/// Cheat setting at the last rebuild, compared each frame to detect a change.
		/// </summary>
		private bool isCheatMode;
		
		private ItemDatabase itemDatabase;
		private UserProgression userProgression;
		private MenuSetup menuSetup;
		private Settings settings;
		private Universe universe;
		
		public void Awake()
		{
			Globals globals = Globals.Get();
			itemDatabase = globals.itemDatabase;
			userProgression = globals.userProgression;
			menuSetup = globals.menuSetup;
			settings = globals.settings;
			universe = globals.universe;
			PopulateInventory();
		}

		public void PopulateInventory()
		{
			// Old icons are destroyed before rebuilding, which also drops any selection.
			selectedIcon = null;
			for (int i = 0; i < inventoryIcons.Count; i++)
			{
				Destroy(inventoryIcons[i].gameObject);
			}
			inventoryIcons.Clear();

			isCheatMode = settings.IsCheatMode();
			if (isCheatMode)
			{
				foreach (Item item in universe.items)
				{
					int itemCount = userProgression.itemProgression.GetAmountOf(item.id);
					AddItem(item, itemCount, menuSetup);
				}
			}
			else
			{
				foreach (KeyValuePair<string, int> kvp in userProgression.itemProgression.GetAllItems())
				{						
					if (kvp.Value > 0)
					{
						AddItem(itemDatabase.GetItem(kvp.Key), kvp.Value, menuSetup);
					}
				}
			}
		}
		
		public void Update()
		{
			if(isCheatMode != settings.IsCheatMode())
			{
                PopulateInventory();
            }
		}
		
		private void AddItem(Item item, int amount, MenuSetup menuSetup)
		{
			// Ids the database cannot resolve are skipped.
			if (item != null)
			{
				var icon = RenderUtil.InstantiatePrefab<ItemIcon>(menuSetup.icon, gameObject.transform);
				
				icon.Init(item, menuSetup, true, amount);
				icon.AddButtonListener(() => OnItemClicked(icon, item));
				inventoryIcons.Add(icon);
			}
		}

		/// <summary>
		/// Highlights the first icon holding this item without raising onItemClicked. Nothing
		/// happens if no icon matches.
		/// </summary>
		public void Select(Item item)
		{
			for(int i = 0; i < inventoryIcons.Count; i++)
            {
				if(inventoryIcons[i].GetItem() == item)
                {
					SelectIcon(inventoryIcons[i]);
					break;
                }
            }
		}

		private void SelectIcon(ItemIcon icon)
		{
			if (selectedIcon != null)
			{
				selectedIcon.Deselect();
			}
			selectedIcon = icon;
			selectedIcon.Select();
		}
		
		private void OnItemClicked(ItemIcon icon, Item item)
		{
			SelectIcon(icon);
			onItemClicked(item);
		}
	}
}
