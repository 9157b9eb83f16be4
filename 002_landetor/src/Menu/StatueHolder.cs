/*
 * Tile that shows or hides its selection image and its availability label together, depending on
 * whether statues are available.
 */
using UnityEngine;
using UnityEngine.UI;

namespace landetor.Menu
{
	public class StatueHolder : MonoBehaviour
	{
		public Image selection;
		public Button button;
		public Text available;

		public void SetAvailable (bool hasStatues)
		{
			selection.gameObject.SetActive (hasStatues);
			available.gameObject.SetActive (hasStatues);
		}

		public void Update ()
		{
		}
	}
}
