using landetor.Game;
using UnityEngine;
using UnityEngine.UI;

namespace landetor.Menu
{
	/// <summary>
	/// Small button for a location where an item can be found; a location the player can't play
	/// yet is shown locked and can't be pressed.
	/// </summary>
	public class LocationIcon : MonoBehaviour
	{
		public Button button;
		public Text locationName;
		public GameObject lockIcon;

		public void Init(FindItemResult findItemResult, ItemCraftingMenu.OnFindMethod onFind)
		{
			locationName.text = findItemResult.location.GetDisplayName();
			lockIcon.SetActive(!findItemResult.userCanPlay);
			button.interactable = findItemResult.userCanPlay;
			button.onClick.RemoveAllListeners();
			button.onClick.AddListener(() => onFind(findItemResult));
		}
	}
}
