using System;
using System.Collections.Generic;

namespace landetor.GameLogic.Board.Definition
{
	/// <summary>
	/// The layout of one side's board as a level sets it: the size, one slot definition per cell
	/// (row-major, slots[y * sizeX + x]), the predefined waves by turn and the reinforcement waves
	/// by reinforcement number.
	/// </summary>
	[Serializable]
	public class GridDefinition
	{
		public int sizeX;
		public int sizeY;
		public GridSlotDefinition[] slots = new GridSlotDefinition[0];
		public List<Wave> waves = new List<Wave>();
		public List<Wave> reinforcements = new List<Wave>();
	}
}
