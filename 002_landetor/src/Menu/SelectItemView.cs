using landetor.Common;
using landetor.Content;
using landetor.Game;
using landetor.UserProgress;
using UnityEngine;

namespace landetor.Menu
{
	/// <summary>
	/// Picker for an item of one category, e.g. equipment for a hero slot or a statue for a unit.
	/// The caller's filter decides per item whether it is listed, and whether it can be picked.
	/// </summary>
	public class SelectItemView : MonoBehaviour
	{
		public enum ItemFilterResult
		{
			Show,
			ShowUnavailable,
			Hide
		}

		public delegate void OnItemSelected(Item item);
		public delegate ItemFilterResult ItemFilter(Item item);

		public Transform itemGrid;

		private ItemDatabase itemDatabase;
		private MenuSetup menuSetup;
		private UserProgression userProgression;
		private OnItemSelected onSelect;
		private VoidFunction onDismiss;

		public void Init(ItemDatabase itemDatabase, MenuSetup menuSetup, UserProgression userProgression, Universe universe)
		{
			this.itemDatabase = itemDatabase;
			this.menuSetup = menuSetup;
			this.userProgression = userProgression;
			gameObject.SetActive(false);
		}

		/// <summary>
		/// Lists the owned items of the category (every item of it in cheat mode, where picking
		/// an unowned one grants it). Unavailable items show locked and can't be picked; the
		/// selected item is marked.
		/// </summary>
		public void Show(ItemCategory category, OnItemSelected onSelect, VoidFunction onDismiss, ItemFilter filter, Item selectedItem = null)
		{
			this.onSelect = onSelect;
			this.onDismiss = onDismiss;

			RenderUtil.DestroyChildren(itemGrid);
			bool cheatMode = Globals.Get().settings.IsCheatMode();
			foreach (Item item in itemDatabase.GetItemsOfType(category))
			{
				int amount = userProgression.itemProgression.GetAmountOf(item);
				ItemFilterResult filterResult = filter(item);
				if ((amount <= 0 && !cheatMode) || filterResult == ItemFilterResult.Hide)
				{
					continue;
				}

				ItemIcon icon = RenderUtil.InstantiatePrefab(menuSetup.icon, itemGrid);
				icon.Init(item, menuSetup, true, amount);
				icon.SetLocked(filterResult == ItemFilterResult.ShowUnavailable);
				if (item == selectedItem)
				{
					icon.Select();
				}
				if (filterResult == ItemFilterResult.Show)
				{
					Item pickedItem = item;
					icon.AddButtonListener(() => OnItemPicked(pickedItem));
				}
			}

			gameObject.SetActive(true);
		}

		public void Hide()
		{
			gameObject.SetActive(false);
		}

		public void OnDismissButton()
		{
			Hide();
			onDismiss();
		}

		private void OnItemPicked(Item item)
		{
			Hide();
			onSelect(item);
		}
	}
}
