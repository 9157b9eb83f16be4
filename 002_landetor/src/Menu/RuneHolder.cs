using UnityEngine;
using UnityEngine.UI;

namespace landetor.Menu
{
	/// <summary>
	/// One rune socket on the unit profile: the hole the rune model sits in, one hole frame per
	/// rank, the symbol of the rune still to be filled and the tutorial highlight.
	/// </summary>
	public class RuneHolder : MonoBehaviour
	{
		public Button button;
		public GameObject hole;
		public GameObject holeIron;
		public GameObject holeBronze;
		public GameObject holeSilver;
		public GameObject holeGold;
		public Image symbol;
		public GameObject tutorialHighlight;
	}
}
