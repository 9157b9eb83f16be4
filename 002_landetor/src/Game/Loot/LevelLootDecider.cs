namespace landetor.Game.Loot
{
    /// <summary>
    /// Rolls the reward for finishing a level encounter: its loot reward, plus its first-time
    /// reward when the encounter was not completed before.
    /// </summary>
    public class LevelLootDecider
    {
        private readonly EncounterReward encounterReward;
        private readonly bool completedBefore;
        private readonly int lootSeed;

        public LevelLootDecider(EncounterReward encounterReward, bool completedBefore, int lootSeed)
        {
            this.encounterReward = encounterReward;
            this.completedBefore = completedBefore;
            this.lootSeed = lootSeed;
        }

        /// <summary>
        /// Rolls from the seed on every call, so repeated calls give the same loot. No encounter
        /// reward gives an empty result.
        /// </summary>
        public LootRewardResult GetLevelLoot()
        {
            var calculator = new LootCalculator(lootSeed);
            if (encounterReward == null)
            {
                return new LootRewardResult();
            }

            LootRewardResult result = calculator.GenerateLoot(encounterReward.lootReward);
            if (!completedBefore && encounterReward.firstTimeLootReward != null)
            {
                result.Add(calculator.GenerateLoot(encounterReward.firstTimeLootReward));
            }
            return result;
        }
    }
}
