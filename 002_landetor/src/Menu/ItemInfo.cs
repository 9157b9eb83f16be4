/*
 * Holds an item's name and amount labels; either can be hidden by deactivating its object.
 */
using UnityEngine;
using UnityEngine.UI;

namespace landetor.Menu
{
	public class ItemInfo : MonoBehaviour
	{
		public Text itemName;
		public Text itemAmount;

		public void HideAmount ()
		{
			itemAmount.gameObject.SetActive (false);
		}

		public void HideName ()
		{
			itemName.gameObject.SetActive (false);
		}
	}
}
