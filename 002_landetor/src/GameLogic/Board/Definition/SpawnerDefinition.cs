using System;
using UnityEngine;

namespace landetor.GameLogic.Board.Definition
{
	/// <summary>
	/// Settings of a spawner cell. A spawner waits startDelay turns, then on each of its board's
	/// spawn phases may place one of its units on its cell: at least minTurnsBetweenSpawns turns
	/// after its last spawn, only once the unit it spawned before has died and delayAfterDeathOfSpawnedUnit
	/// turns have passed, and then with spawnChance (a spawnTurnInsurance above 0 forces a spawn
	/// once that many turns went by without one). Units are picked by weight when randomUnits is
	/// set, otherwise in list order. maxSpawnedUnits above 0 limits how many it spawns in all.
	/// </summary>
	[Serializable]
	public class SpawnerDefinition
	{
		public UnitSpawnWeight[] units = new UnitSpawnWeight[0];
		public float spawnChance = 1f;
		public int spawnTurnInsurance;
		public int minTurnsBetweenSpawns;
		public bool randomUnits;
		public int startDelay;
		public int delayAfterDeathOfSpawnedUnit;
		public int maxSpawnedUnits;
		public GameObject overridePrefab;
		public GameObject hintPrefab;

		/// <summary>
		/// A cell is a spawner only when its definition lists at least one unit.
		/// </summary>
		public bool IsSpawner()
		{
			return units != null && units.Length > 0;
		}
	}
}
