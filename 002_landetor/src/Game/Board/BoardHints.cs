/*
 * Records, for each board column, the enemy unit arriving soonest within the next three waves and
 * how many turns away its wave is. UpdateHints rebuilds this from the WaveSpawner, and
 * BoardHintView reads it per column through GetBaselineHint and GetHintTurns.
 */
using System.Collections.Generic;
using landetor.GameLogic.Board;
using landetor.GameLogic.Board.Definition;
using landetor.GameLogic.Core;

namespace landetor.Game.Board
{
    public class BoardHints
    {
        private readonly WaveSpawner spawner;
        private readonly List<WaveItem> hintedUnitTypes = new List<WaveItem>();
        private readonly List<int> hintedUnitTypeTurns = new List<int>();

        public BoardHints(landetor.GameLogic.Board.Board board, WaveSpawner spawner)
        {
            this.spawner = spawner;
            for (int x = 0; x < board.unitGrid.size.x; x++)
            {
                hintedUnitTypes.Add(null);
                hintedUnitTypeTurns.Add(0);
            }
        }

        public void UpdateHints(int turn)
        {
            ClearHints();
            // Offsets run from 2 down to 0 so nearer waves overwrite farther ones: if column 3 has
            // a unit at offset 2 and another at offset 0, it keeps the offset-0 unit with turn 0.
            for (int i = 2; i >= 0; i--)
            {
                Wave enemyWave = spawner.GetEnemyWave(turn, i);

                if (enemyWave != null)
                {
                    for (int x = 0; x < enemyWave.sizeX; x++)
                    {
                        // Within a column the lowest y holding a visible unit wins; units flagged
                        // hiddenInWaves are skipped.
                        for (int y = 0; y < enemyWave.sizeY; y++)
                        {
                            WaveItem waveItem = enemyWave.GetUnit(x, y);
                            if (waveItem != null && waveItem.unitType != null && waveItem.unitType.hiddenInWaves == false)
                            {
                                hintedUnitTypes[x] = enemyWave.GetUnit(x, y);
                                hintedUnitTypeTurns[x] = i;
                                break;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Only the unit entries are cleared; turn counts keep their earlier values until a later
        /// hint overwrites them.
        /// </summary>
        public void ClearHints()
        {
            for (int i = 0; i < hintedUnitTypes.Count; i++)
            {
                hintedUnitTypes[i] = null;
            }
        }

        public WaveItem GetBaselineHint(int column)
        {
            return hintedUnitTypes[column];
        }

        public int GetHintTurns(int column)
        {
            return hintedUnitTypeTurns[column];
        }
    }
}
