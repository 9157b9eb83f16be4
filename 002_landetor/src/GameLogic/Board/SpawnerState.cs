using System;

namespace landetor.GameLogic.Board
{
	/// <summary>
	/// What a spawner has done so far. A value type, so a replay snapshot keeps a copy and two
	/// states are equal when every field is.
	/// </summary>
	[Serializable]
	public struct SpawnerState
	{
		/// <summary>
		/// False once the spawner has used up maxSpawnedUnits.
		/// </summary>
		public bool active;
		/// <summary>
		/// Next unit in list order when the spawner does not pick at random.
		/// </summary>
		public int cycleIndex;
		public bool spawnedUnitAlive;
		public int spawnedUnits;
		/// <summary>
		/// Turns left before the spawner starts.
		/// </summary>
		public int startDelay;
		public int roundsSinceSpawn;
		public int roundsSinceUnitDeath;
	}
}
