/*
 * Data shapes for a unit lineup, holding one unit string per colour under unitLineup.
 */
using TeltaRex.Core;

namespace landetor.Client.DTO.Common {

	public class LineupDto
	{
		public UnitLineupDto unitLineup;

		[Preserve]
		public LineupDto() { }
	}

	public class UnitLineupDto
	{
		public string RED;
		public string BLUE;
		public string GREEN;
		public string YELLOW;
		public string PURPLE;

		[Preserve]
		public UnitLineupDto() { }
	}

}
