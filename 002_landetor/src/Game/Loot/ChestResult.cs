namespace landetor.Game.Loot
{
    /// <summary>
    /// An opened chest: the loot rolled in it, and the chest it upgraded to, if it did. Each chest
    /// of an upgrade chain has its own loot; only the last chest's loot is given.
    /// </summary>
    public class ChestResult
    {
        public Chest chest;
        public LootResult containedLoot;
        public ChestResult upgradedChest;

        /// <summary>
        /// The loot of the last chest in the upgrade chain.
        /// </summary>
        public LootResult GetFinalLoot()
        {
            ChestResult last = this;
            while (last.upgradedChest != null)
            {
                last = last.upgradedChest;
            }
            return last.containedLoot;
        }
    }
}
