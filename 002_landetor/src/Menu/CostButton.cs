using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace landetor.Menu
{
	/// <summary>
	/// Button that shows its price. While waiting for the server it shows a spinner in place of
	/// the price, and a no-connection mark when it needs a connection that is missing.
	/// </summary>
	public class CostButton : MonoBehaviour
	{
		public Button button;
		public Text text;
		public Outline textOutline;
		public GameObject costGroup;
		public GameObject spinner;
		public GameObject noConnection;

		public void SetCost(int cost)
		{
			text.text = cost.ToString();
		}

		public void SetInteractable(bool interactable)
		{
			button.interactable = interactable;
		}

		/// <summary>
		/// Colours the price with the menu setup's can-afford or can't-afford colours.
		/// </summary>
		public void SetCanAfford(bool canAfford)
		{
			MenuSetup menuSetup = Globals.Get().menuSetup;
			text.color = canAfford ? menuSetup.costTextColorCanAfford : menuSetup.costTextColorCantAfford;
			if (textOutline)
			{
				textOutline.effectColor = canAfford ? menuSetup.costTextOutlineColorCanAfford : menuSetup.costTextOutlineColorCantAfford;
			}
		}

		public void EnableSpinner(bool enable)
		{
			spinner.SetActive(enable);
			costGroup.SetActive(!enable);
		}

		public void ShowNoConnection(bool show)
		{
			noConnection.SetActive(show);
		}

		public void OnClick(UnityAction call)
		{
			button.onClick.AddListener(call);
		}
	}
}
