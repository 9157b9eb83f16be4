/*
 * Serializable quest reward holding a loot reward and a flag that defaults to requiring online
 * play.
 */
namespace landetor.Game.Loot {
	using System;

    [Serializable]
	public class QuestReward {
		public LootReward lootReward = new LootReward();

		public bool requiresOnline = true;
	}
}
