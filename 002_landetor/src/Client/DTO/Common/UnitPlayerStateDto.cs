using System.Collections.Generic;
using TeltaRex.Core;

namespace landetor.Client.DTO.Common
{
	public class UnitsDto
	{
		public List<UnitPlayerStateDto> units; // can't use array because of UnityJSON

		[Preserve]
		public UnitsDto() { }
	}

	/// <summary>
	/// The rune slot list and statues stay null when absent from the data, so read them with null
	/// checks.
	/// </summary>
	public class UnitPlayerStateDto
	{
		public string unitId;
		public int rank;
		public List<int> filledRuneSlots; // can't use array because of UnityJSON
		public StatueSlotsPlayerStateDto statues;

		[Preserve]
		public UnitPlayerStateDto() { }
	}

	public class StatueSlotsPlayerStateDto
	{
		public string Right;
		public string Left;

		public StatueSlotsPlayerStateDto() { }
	}
}
