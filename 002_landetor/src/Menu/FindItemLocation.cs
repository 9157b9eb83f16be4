/*
 * Shows one place where an item can be found. Set fills in the location name, average yield and
 * difficulty, lock state and encounter crest. OnButtonPressed hands the stored result back to the
 * callback given to Set, so Set must run first.
 */
using landetor;
using landetor.Game;
using landetor.UserProgress;
using UnityEngine;
using UnityEngine.UI;

namespace landetor.Menu
{
	public class FindItemLocation : MonoBehaviour
	{
		public delegate void OnFindMethod(FindItemResult result);
		public Image icon;
		public Text locationName;
		public Transform lockIcon;
		public Text yieldText;
		public Button button;
		public EncounterView encounterView;

		FindItemResult findItemResult;
		OnFindMethod onFind;

		public void Set(FindItemResult findItemResult, OnFindMethod onFind, MenuSetup menuSetup, Universe universe)
		{
			this.findItemResult = findItemResult;
			this.onFind = onFind;

			locationName.text = findItemResult.location.GetExperimentLevel().GetDisplayName();

			// Yield is rounded to a whole number, so 12.6 shows as "13" followed by the
			// difficulty.
			yieldText.text = findItemResult.averageItemYield.ToString("0") + " " + findItemResult.difficulty;

			// Locations the user cannot play show the lock and disable the button.
			lockIcon.gameObject.SetActive(!findItemResult.userCanPlay);
			button.interactable = findItemResult.userCanPlay;

			encounterView.Init(menuSetup);

			CrestType crestType = CrestUtils.GetCrestType(universe, findItemResult.location);
			encounterView.UpdateEncounter(crestType, findItemResult.location, null);
		}

		public void OnButtonPressed()
		{
			onFind(findItemResult);
		}
	}
}
