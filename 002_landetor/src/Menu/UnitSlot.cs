using landetor.Common;
using landetor.Content;
using landetor.GameLogic.Board.Unit;
using landetor.UserProgress;
using UnityEngine;
using UnityEngine.UI;

namespace landetor.Menu
{
	/// <summary>
	/// A lineup slot: the unit card of the unit in it, or an empty slot showing how many units of
	/// its element the player could put there. Clicking either raises onSlotClicked.
	/// </summary>
	public class UnitSlot : MonoBehaviour
	{
		public GameObject unitCardPrefab;
		public Transform unitCardRoot;
		public GameObject emptySlot;
		public Image elementFrame;
		public Text numberOfUnitsText;
		public Button button;

		public event OnSlotClicked onSlotClicked = delegate { };

		public UnitSlotData Data { get; set; }

		private UnitCard unitCard;

		public void Awake()
		{
			button.onClick.AddListener(OnClicked);
		}

		public void Init(MenuSetup menuSetup, MenuSystems menuSystems, UserProgression userProgression, ItemDatabase itemDatabase, bool showStamina)
		{
			bool hasUnit = Data.unitType != null && Data.enabled;
			if (hasUnit)
			{
				if (!unitCard)
				{
					unitCard = RenderUtil.InstantiatePrefab<UnitCard>(unitCardPrefab, unitCardRoot);
					unitCard.onUnitClicked += card => OnClicked();
				}
				unitCard.gameObject.SetActive(true);
				bool unlocked = userProgression.unitProgression.HasUnlockedUnit(Data.unitType);
				unitCard.Init(userProgression, itemDatabase, menuSetup, menuSystems, Data.unitType, Data.numberOfUnits, showStamina, unlocked, false);
			}
			else if (unitCard)
			{
				unitCard.gameObject.SetActive(false);
			}

			emptySlot.SetActive(!hasUnit);
			elementFrame.color = menuSetup.GetUnitHeaderTextColor(Data.unitElement);
			numberOfUnitsText.gameObject.SetActive(!hasUnit && Data.enabled);
			numberOfUnitsText.text = Data.numberOfUnits.ToString();
		}

		/// <summary>
		/// Null while the slot is empty.
		/// </summary>
		public UnitCard GetUnitCard()
		{
			return unitCard && unitCard.gameObject.activeSelf ? unitCard : null;
		}

		public UnitElement GetUnitElement()
		{
			return Data.unitElement;
		}

		public void OnClicked()
		{
			onSlotClicked(this);
		}
	}
}
