/*
 * Grid layout with dimensions, slot definitions, waves and reinforcements; the three lists start
 * empty, not null.
 */
using System.Collections.Generic;

namespace landetor.Client.DTO.Universe
{
    public class GridDefinitionDto
	{
        public int sizeX;
        public int sizeY;

		public List<GridSlotDefinitionDto> slots = new List<GridSlotDefinitionDto>();
		public List<WaveDto> waves = new List<WaveDto>();
		public List<WaveDto> reinforcements = new List<WaveDto>();
	}
}
