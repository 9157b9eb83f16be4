using System;
using landetor.GameLogic.Core;

namespace landetor.GameLogic.Board.Definition
{
	/// <summary>
	/// Units to place at once: a sizeX by sizeY layout of wave items (row-major, like the grid
	/// slots) plus a number of random units to add.
	/// </summary>
	[Serializable]
	public class Wave
	{
		public int sizeX;
		public int sizeY;
		public int spawnRandomUnits;
		public TinyArray<WaveItem> units_new = new TinyArray<WaveItem>(0);

		public Wave()
		{
		}

		public Wave(int sizeX, int sizeY)
		{
			this.sizeX = sizeX;
			this.sizeY = sizeY;
			units_new = new TinyArray<WaveItem>(sizeX * sizeY);
		}

		/// <summary>
		/// Null for an empty cell or a cell outside the wave.
		/// </summary>
		public WaveItem GetUnit(int x, int y)
		{
			if (x < 0 || x >= sizeX || y < 0 || y >= sizeY)
			{
				return null;
			}
			return units_new[y * sizeX + x];
		}

		public void SetUnit(int x, int y, WaveItem waveItem)
		{
			units_new[y * sizeX + x] = waveItem;
		}

		/// <summary>
		/// Allows `if (wave)` tests.
		/// </summary>
		public static implicit operator bool(Wave wave)
		{
			return !ReferenceEquals(wave, null);
		}
	}
}
