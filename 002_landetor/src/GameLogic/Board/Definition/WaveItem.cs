using System;
using landetor.Game;
using landetor.GameLogic.Board.Unit;
using landetor.UserProgress;

namespace landetor.GameLogic.Board.Definition
{
	/// <summary>
	/// One unit placed by a wave: its type and form, optional stats that replace the type's own
	/// and its instance data.
	/// </summary>
	[Serializable]
	public class WaveItem
	{
		public UnitType unitType;
		public UnitForm unitForm = UnitForm.Base;
		public bool overrideStats;
		public UnitStats unitStats;
		public WaveItemInstanceData instanceData = new WaveItemInstanceData();

		public WaveItem()
		{
		}

		public WaveItem(WaveItem other)
		{
			Set(other);
		}

		/// <summary>
		/// Copies another item; the stats are copied, the instance data is shared.
		/// </summary>
		public void Set(WaveItem other)
		{
			unitType = other.unitType;
			unitForm = other.unitForm;
			overrideStats = other.overrideStats;
			unitStats = other.unitStats != null ? new UnitStats(other.unitStats) : null;
			instanceData = other.instanceData;
		}

		/// <summary>
		/// A Base item spawns in the type's starting form, as UnitCalculator.GetSpawnSize sizes it.
		/// </summary>
		public UnitForm GetUnitFormToSpawn()
		{
			return unitForm == UnitForm.Base && unitType != null ? unitType.data.startingForm : unitForm;
		}
	}
}
