using System;
using landetor.Game;
using landetor.GameLogic.Board.Unit;

namespace landetor.GameLogic.Board.Definition
{
	/// <summary>
	/// One unit a spawner can place, with its form, its instance data and its share of the random
	/// pick.
	/// </summary>
	[Serializable]
	public class UnitSpawnWeight
	{
		public UnitType unitType;
		public UnitForm unitForm = UnitForm.Base;
		public float weight = 1f;
		public WaveItemInstanceData instanceData = new WaveItemInstanceData();
	}
}
