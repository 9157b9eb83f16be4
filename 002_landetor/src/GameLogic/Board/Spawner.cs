using landetor.Game;
using landetor.GameLogic.Board.Definition;
using landetor.GameLogic.Core;
using landetor.UserProgress;

namespace landetor.GameLogic.Board
{
	/// <summary>
	/// The live spawner of one grid cell, run by its board once per spawn phase; the rules are
	/// described on SpawnerDefinition. Random draws come from the board's game random and are
	/// made only when the spawn chance is below 1 or units are picked by weight, so a seed
	/// replays the same spawns.
	/// </summary>
	public class Spawner
	{
		public readonly UnitGridSlot unitGridSlot;
		public readonly SpawnerDefinition definition;
		public SpawnerState spawnerState;
		private Unit.Unit spawnedUnit;

		public Spawner(UnitGridSlot unitGridSlot)
		{
			this.unitGridSlot = unitGridSlot;
			definition = unitGridSlot.definition.spawner;
			spawnerState.active = true;
			spawnerState.startDelay = definition.startDelay;
			// Counted as long enough ago, so a spawner without a start delay may spawn at once.
			spawnerState.roundsSinceSpawn = definition.minTurnsBetweenSpawns;
			spawnerState.roundsSinceUnitDeath = definition.delayAfterDeathOfSpawnedUnit;
		}

		/// <summary>
		/// Runs one spawn phase of the given turn and returns true when a unit was placed.
		/// </summary>
		public bool Activate(Board board, int turn)
		{
			if (!spawnerState.active)
			{
				return false;
			}

			spawnerState.startDelay = System.Math.Max(0, definition.startDelay - turn);
			if (spawnerState.startDelay > 0)
			{
				return false;
			}

			bool spawned = false;
			if (!spawnerState.spawnedUnitAlive
				&& spawnerState.roundsSinceSpawn >= definition.minTurnsBetweenSpawns
				&& spawnerState.roundsSinceUnitDeath >= definition.delayAfterDeathOfSpawnedUnit
				&& RollSpawn(board))
			{
				spawned = Spawn(board);
			}

			if (spawned)
			{
				spawnerState.roundsSinceSpawn = 0;
			}
			else
			{
				spawnerState.roundsSinceSpawn++;
				if (!spawnerState.spawnedUnitAlive)
				{
					spawnerState.roundsSinceUnitDeath++;
				}
			}

			return spawned;
		}

		private bool RollSpawn(Board board)
		{
			if (definition.spawnChance >= 1f)
			{
				return true;
			}
			if (definition.spawnTurnInsurance > 0 && spawnerState.roundsSinceSpawn >= definition.spawnTurnInsurance)
			{
				return true;
			}
			return board.GetGameRandom().NextDouble() < definition.spawnChance;
		}

		private bool Spawn(Board board)
		{
			UnitSpawnWeight pick = PickUnit(board);
			if (pick == null || pick.unitType == null)
			{
				return false;
			}

			Vector2i position = unitGridSlot.position;
			// A Base entry spawns in the type's starting form, as wave items do.
			Unit.UnitForm form = pick.unitForm == Unit.UnitForm.Base ? pick.unitType.data.startingForm : pick.unitForm;
			Vector2i size = UnitCalculator.GetSize(pick.unitType, form);
			// The cell (and the rest of the footprint) must be free; a blocked spawner waits.
			if (!WaveSpawner.CanFitUnit(position.x, position.y, size, board))
			{
				return false;
			}

			spawnedUnit = board.SpawnUnit(position, pick.unitType, board.GetSpawnLevel(pick.unitType), null, false, false, 0f, form, null, pick.instanceData);
			spawnedUnit.onDie += OnSpawnedUnitDied;

			spawnerState.spawnedUnits++;
			spawnerState.spawnedUnitAlive = true;
			if (definition.maxSpawnedUnits > 0 && spawnerState.spawnedUnits >= definition.maxSpawnedUnits)
			{
				spawnerState.active = false;
			}
			return true;
		}

		private UnitSpawnWeight PickUnit(Board board)
		{
			UnitSpawnWeight[] units = definition.units;
			if (!definition.randomUnits)
			{
				UnitSpawnWeight next = units[spawnerState.cycleIndex % units.Length];
				spawnerState.cycleIndex = (spawnerState.cycleIndex + 1) % units.Length;
				return next;
			}

			double totalWeight = 0;
			for (int i = 0; i < units.Length; i++)
			{
				totalWeight += units[i].weight;
			}
			double roll = board.GetGameRandom().NextDouble() * totalWeight;
			for (int i = 0; i < units.Length; i++)
			{
				roll -= units[i].weight;
				if (roll < 0)
				{
					return units[i];
				}
			}
			return units[units.Length - 1];
		}

		/// <summary>
		/// A unit reports its death more than once (when killed and when destroyed, or when it
		/// goes back to the pool), so the subscription ends at the first report.
		/// </summary>
		private void OnSpawnedUnitDied(Unit.Unit unit)
		{
			unit.onDie -= OnSpawnedUnitDied;
			if (unit == spawnedUnit)
			{
				spawnedUnit = null;
				spawnerState.spawnedUnitAlive = false;
				spawnerState.roundsSinceUnitDeath = 0;
			}
		}

		/// <summary>
		/// Spawn phases until the next spawn, or -1 when the spawner will not spawn (used up, or
		/// waiting for its unit to die). uncertain is set when the spawn depends on the chance
		/// roll.
		/// </summary>
		public int GetTurnsUntilSpawn(out bool uncertain)
		{
			uncertain = false;
			if (!spawnerState.active || spawnerState.spawnedUnitAlive)
			{
				return -1;
			}

			int turns = System.Math.Max(spawnerState.startDelay,
				System.Math.Max(definition.minTurnsBetweenSpawns - spawnerState.roundsSinceSpawn,
					definition.delayAfterDeathOfSpawnedUnit - spawnerState.roundsSinceUnitDeath));
			turns = System.Math.Max(0, turns);

			if (definition.spawnChance < 1f)
			{
				int insuranceTurns = definition.spawnTurnInsurance - spawnerState.roundsSinceSpawn;
				uncertain = definition.spawnTurnInsurance <= 0 || insuranceTurns > turns;
			}
			return turns;
		}
	}
}
