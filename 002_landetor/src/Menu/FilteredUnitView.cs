/*
 * Fills a grid either with unit cards built from unit types or with unit slots built from slot
 * data, and forwards clicks from either through onUnitClicked and onSlotClicked. GetUnitTypes
 * picks the types from an explicit list, the player's unlocked units or all player units, then
 * narrows them by element. The card Populate reuses existing cards by index and destroys the
 * leftovers. The slot Populate rebuilds the grid only when its size changes. Init must run first
 * to supply menuSetup and the global services.
 */
using System.Collections.Generic;
using landetor.Common;
using landetor.Content;
using landetor.Game;
using landetor.GameLogic.Board;
using landetor.UserProgress;
using landetor.UserProgress.Data;
using TeltaRex.Core.Logging;
using UnityEngine;
namespace landetor.Menu
{
	public class FilteredUnitView : MonoBehaviour
	{
		public GameObject unitCard;
		public GameObject unitSlot;
		public GameObject unitCardsGrid;

		/// <summary>
		/// Cards from the last card Populate, in grid order. Entries taken for reuse are set to
		/// null during a rebuild.
		/// </summary>
		private List<UnitCard> unitCards = new List<UnitCard>();
		private readonly List<UnitSlot> unitSlots = new List<UnitSlot>();
		private MenuSetup menuSetup;
		private UserProgression userProgression;
		private ItemDatabase itemDatabase;
		private MenuSystems menuSystems;
		public event OnUnitClicked onUnitClicked = (UnitCard unitCard) => { };
		public event OnSlotClicked onSlotClicked = (UnitSlot unitSlot) => { };

		public void Init(MenuSetup menuSetup)
		{
			this.menuSetup = menuSetup;
			userProgression = Globals.Get().userProgression;
			itemDatabase = Globals.Get().itemDatabase;
			menuSystems = Globals.Get().menuSystems;
		}

		public UnitCard GetUnitCard(UnitType unit)
		{
			for(int i = 0; i < unitCards.Count; i++)
			{
				if(unitCards[i].unitType == unit)
				{
					return unitCards[i];
				}
			}
			return null;
		}
		/// <summary>
		/// Returns the types in source order, skipping null entries with a logged error.
		/// </summary>
		public static List<UnitType> GetUnitTypes(UnitFilter filter = null)
		{
			List<UnitType> units = null;
			if (filter != null)
			{
				// An explicit list takes precedence, and the allUnlocked choice is not applied to
				// it.
				units = filter.types;
			}
			UserProgression userProgression = Globals.Get().userProgression;
			UnitDatabase unitDatabase = Globals.Get().unitDatabase;
			if (units == null)
			{
				units = new List<UnitType>();
				// With no filter, or with allUnlocked false, only units the player has unlocked
				// are listed.
				if(filter == null || !filter.allUnlocked)
				{
					foreach (var unitProgress in userProgression.unitProgression.GetAllUnlockedUnits())
					{					
						UnitType unit = unitDatabase.GetUnitType(unitProgress.Value.unitId);
						units.Add(unit);
					}
				}
				else
				{
					foreach (KeyValuePair<string, UnitType> kvp in unitDatabase.GetAllPlayerUnits())
					{					
						UnitType unit = kvp.Value;
						units.Add(unit);
					}
				}
			}

			List<UnitType> filteredUnits = new List<UnitType>();
			for (int i = 0; i < units.Count; i++)
			{
				UnitType unit = units[i];
				if (unit)
				{
					// Element matching is a bit test: a unit passes if it shares any bit with the
					// filter's element, so a filter combining several bits passes units of any of
					// them.
					if (filter == null || (unit.data.element & filter.element) != GameLogic.Board.Unit.UnitElement.NONE)
					{
						filteredUnits.Add(unit);
					}
				}
				else
				{
					SPLogger.LogError("Missing UnitType");
				}
			}
			return filteredUnits;
		}


		/// <summary>
		/// Reuses the card at this index from the previous pass and nulls its entry so Clear will
		/// not destroy it. Otherwise it spawns a new card and subscribes it once to the click
		/// forwarder.
		/// </summary>
		private UnitCard AllcoateUnitCard(int index)
		{
			UnitCard unitCard;
			if (this.unitCards.Count > index)
			{
				unitCard = this.unitCards[index];
				this.unitCards[index] = null;
			}
			else
			{
				unitCard = RenderUtil.InstantiatePrefab<UnitCard>(this.unitCard, this.unitCardsGrid.transform);
				unitCard.onUnitClicked += this.OnItemClicked;
			}
			return unitCard;
		}
		/// <summary>
		/// Rebuilds cards for the given types. unitsToLeft, unitsToRight and unitConfigs are read
		/// at the same index i as each type.
		/// </summary>
		public void Populate(List<UnitType> unitTypes, bool canSwitch = false, bool allUnlocked = false, bool showStamina = false, List<UnitType> unitsToLeft = null, List<UnitType> unitsToRight = null, List<UnitConfig> unitConfigs = null, bool hideRedDot = false, bool hideHeader = false )
		{
			List<UnitCard> unitCards = new List<UnitCard>();
			for (int i = 0; i < unitTypes.Count; i++)
			{
				UnitType unitType = unitTypes[i];
				if (unitType)
				{
					UnitCard unitCard = this.AllcoateUnitCard(i);
					// Without canSwitch a card counts only itself. With canSwitch the count is how
					// many units share its element under allUnlocked, so 4 matching fire units
					// give 4.
					int otherSlots = 1;
                    if (canSwitch)
                    {
                        UnitFilter filter = new UnitFilter();
                        filter.allUnlocked = allUnlocked;
                        filter.element = unitType.data.element;
						List<UnitType> filteredTypes = FilteredUnitView.GetUnitTypes(filter);
                        otherSlots = filteredTypes.Count;
                    }
                    UnitConfig unitConfig = unitConfigs != null && unitConfigs.Count > i ? unitConfigs[i] : null;
                    
					// A supplied config always counts as unlocked; otherwise the unlock state
					// comes from saved progress for the unit id.
					bool unlocked = unitConfig != null;

					if (unitConfig == null)
					{
						 UserProgressionData.UnitProgress unitProgress = userProgression.unitProgression.GetUnitProgress(unitType.data.id);
						unlocked = unitProgress != null;
					}
					UnitCardBg.NeighborsUnlocked neighbors = DealWithNeighbors(unitTypes, unitsToLeft, unitsToRight, userProgression, i, unitType);

                    unitCard.Init(userProgression, itemDatabase, menuSetup, menuSystems, unitType, otherSlots, showStamina, unlocked, hideRedDot, false, neighbors, false, unitConfig, unitConfig == null, !hideHeader, unitConfig == null);
                    unitCards.Add(unitCard);
				}
				else
				{
					SPLogger.LogError("Missing UnitType");
				}
			}
            // Destroys the cached cards that were not reused above, including those at indices
            // whose type was null. The new list then becomes the cache.
            this.Clear();
			this.unitCards = unitCards;

        }

		/// <summary>
		/// Works out which grid neighbours of card i are unlocked. It reads the side lists at i -
		/// 1, i and i + 1 plus the next main type, each passed as null when out of range or, for i
		/// - 1, when i is 0.
		/// </summary>
		private static UnitCardBg.NeighborsUnlocked DealWithNeighbors(List<UnitType> unitTypes, List<UnitType> unitsToLeft, List<UnitType> unitsToRight, UserProgression userProgression, int i, UnitType unitType)
		{
			
			UnitCardBg.NeighborsUnlocked neighbors = UnitCardBg.NeighborsUnlocked.Make(userProgression.unitProgression, unitsToLeft != null && i > 0 && unitsToLeft.Count > i - 1 ? unitsToLeft[i - 1] : null,
					unitsToRight != null && i > 0 && unitsToRight.Count > i - 1 ? unitsToRight[i - 1] : null,
					unitsToLeft != null && unitsToLeft.Count > i ? unitsToLeft[i] : null,
					unitType,
					unitsToRight != null && unitsToRight.Count > i ? unitsToRight[i] : null,
					unitsToLeft != null && unitsToLeft.Count > i + 1 ? unitsToLeft[i + 1] : null,
					unitTypes.Count > i + 1 ? unitTypes[i + 1] : null,
					unitsToRight != null && unitsToRight.Count > i + 1 ? unitsToRight[i + 1] : null);

			// The first row gets its top corners set, but the null checks below still clear them
			// when a side list is missing.
			if (i == 0)
			{
				neighbors.tl = true;
				neighbors.tr = true;
			}

			// A missing side list clears that whole side: with unitsToLeft null, l, tl and bl are
			// all false.
			if (unitsToLeft == null)
			{
				neighbors.l = false;
				neighbors.tl = false;
				neighbors.bl = false;
			}
			if (unitsToRight == null)
			{
				neighbors.r = false;
				neighbors.br = false;
				neighbors.tr = false;
			}

			return neighbors;
		}

		public void Populate(List<UnitSlotData> slots, bool allUnlocked = false, bool showStamina = false)
		{
			// The grid is rebuilt only when its child count differs from the slot count. When they
			// match, the existing slots keep their Data and are only initialised again.
			bool replaceGrid = (unitCardsGrid.transform.childCount != slots.Count);
			if (replaceGrid)
			{
				RenderUtil.DestroyChildren(unitCardsGrid);
				// Clear also empties unitSlots, so the list then holds only the slots made below.
				this.Clear();
				for (int i = 0; i < slots.Count; i++)
				{
					UnitSlot unitSlot = RenderUtil.InstantiatePrefab<UnitSlot>(this.unitSlot, unitCardsGrid.transform);
					unitSlot.onSlotClicked += this.OnSlotClicked;
					unitSlot.Data = slots[i];
					unitSlots.Add(unitSlot);
				}
			}
			foreach (UnitSlot unitSlot in unitSlots)
			{
				UserProgression userProgression = landetor.Globals.Get().userProgression;
				MenuSystems menuSystems = landetor.Globals.Get().menuSystems;
				ItemDatabase itemDatabase = landetor.Globals.Get().itemDatabase;
				unitSlot.Init(menuSetup, menuSystems, userProgression, itemDatabase, showStamina);
			}
		}
		

		public void Populate(UnitFilter filter = null, bool canSwitch = false, bool allUnlocked = false, bool showStamina = false)
		{
			List<UnitType> unitTypes = GetUnitTypes(filter);
			this.Populate(unitTypes, canSwitch, allUnlocked, showStamina);
		}
		public void UpdateUnitAnimationStates()
		{
			for (int i = 0; i < unitCardsGrid.transform.childCount; i++)
			{
				// Children without a UnitCard component, such as slots, are skipped.
				UnitCard d_UnitCard = unitCardsGrid.transform.GetChild(i).gameObject.GetComponent<UnitCard>();
				if (d_UnitCard)
				{
					d_UnitCard.UpdateAnimationState();
				}
			}
		}
		/// <summary>
		/// Updates the first slot in the grid whose element matches the new data. Nothing changes
		/// if no slot matches.
		/// </summary>
		public void Replace(UnitSlotData newUnit, bool showStamina)
		{
			for (int i = 0; i < unitCardsGrid.transform.childCount; i++)
			{
				UnitSlot unitSlot = unitCardsGrid.transform.GetChild(i).GetComponent<UnitSlot>();
				if (unitSlot && unitSlot.GetUnitElement() == newUnit.unitElement)
				{
					UserProgression userProgression = landetor.Globals.Get().userProgression;
					MenuSystems menuSystems = landetor.Globals.Get().menuSystems;
					ItemDatabase itemDatabase = landetor.Globals.Get().itemDatabase;
					unitSlot.Data = newUnit;
					unitSlot.Init(menuSetup, menuSystems, userProgression, itemDatabase, showStamina);
					break;
				}
			}
		}
		private void OnItemClicked(UnitCard unitCard)
		{
			onUnitClicked(unitCard);
		}

		private void OnSlotClicked(UnitSlot unitSlot)
		{
			onSlotClicked(unitSlot);
		}
		/// <summary>
		/// Destroys the cached cards and forgets the slots. Slot objects themselves are not
		/// destroyed here.
		/// </summary>
		public void Clear()
		{
			// destroy cached cards
			for(int i = 0; i < unitCards.Count; i++)
			{
				if(unitCards[i])
				{
					GameObject.Destroy(unitCards[i].gameObject);
				}
			}
			unitCards.Clear();
			this.unitSlots.Clear();
		}
	}

	/// <summary>
	/// Criteria for GetUnitTypes. When types is set, it replaces the unlock-based lookup and only
	/// the element test applies.
	/// </summary>
	public class UnitFilter
	{
		public List<landetor.Game.UnitType> types;
		public bool allUnlocked = false;
		public landetor.GameLogic.Board.Unit.UnitElement element = landetor.GameLogic.Board.Unit.UnitElement.ALL;
	}
}
