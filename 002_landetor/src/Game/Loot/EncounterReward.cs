using System;

namespace landetor.Game.Loot
{
	/// <summary>
	/// What winning an encounter gives: the loot on every win, extra loot on the first win, and
	/// whether claiming it needs a server connection.
	/// </summary>
	[Serializable]
	public class EncounterReward
	{
		public LootReward lootReward;
		public LootReward firstTimeLootReward;
		public bool requiresOnline;
	}
}
