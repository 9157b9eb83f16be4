/*
 * Waves of units: a size, a random-unit count and an initially empty list of items, each naming a
 * unit and form with optional stat overrides and instance data.
 */
using System.Collections.Generic;

namespace landetor.Client.DTO.Universe
{
	public class WaveDto
	{
		public int spawnRandomUnits;
		public int sizeX;
		public int sizeY;

		public List<WaveItemDto> units = new List<WaveItemDto>();
	}

	public class WaveItemDto
	{
		public string unitId;
		public string unitForm;
		public bool overrideStats;
		public UnitStatsDto unitStats;
		public WaveItemInstanceDataDto instanceData;
	}
}
