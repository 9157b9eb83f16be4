using landetor.Game;
using landetor.GameLogic.Board.Unit;

namespace landetor.Menu
{
	/// <summary>
	/// One lineup slot of the pre-game menu: its element, the unit in it (null when empty),
	/// whether the slot is used in this level and how many units of the element the player has.
	/// </summary>
	public class UnitSlotData
	{
		public UnitElement unitElement;
		public UnitType unitType;
		public bool enabled = true;
		public int numberOfUnits;
	}
}
