using System;

namespace landetor.GameLogic.Board.Definition
{
	/// <summary>
	/// One cell of a grid definition: a void cell holds no unit, a blocker void stops the random
	/// spawner from looking past it, tile effects can be switched off, and a spawner definition
	/// with units makes the cell a spawner.
	/// </summary>
	[Serializable]
	public class GridSlotDefinition
	{
		public bool isVoid;
		public bool isBlockerVoid;
		public bool tileEffectsDisabled;
		public SpawnerDefinition spawner = new SpawnerDefinition();

		public GridSlotDefinition()
		{
		}

		/// <summary>
		/// Copies the flags; the spawner definition is shared with the original.
		/// </summary>
		public GridSlotDefinition(GridSlotDefinition other)
		{
			isVoid = other.isVoid;
			isBlockerVoid = other.isBlockerVoid;
			tileEffectsDisabled = other.tileEffectsDisabled;
			spawner = other.spawner;
		}
	}
}
