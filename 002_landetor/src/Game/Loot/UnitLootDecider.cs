/*
 * Generates loot for each killed unit from its type's loot data and level, using a calculator
 * seeded once at construction. Each kill's result is returned and also merged into a running total
 * that GetEnemiesKilledLoot exposes.
 */
namespace landetor.Game.Loot {
	public class UnitLootDecider {
		private LootCalculator unitKilledLootCalculator;
		private LootResult enemiesKilledLoot;
		

		public UnitLootDecider(int unitLootSeed) {			
			this.enemiesKilledLoot = new LootResult();
			this.unitKilledLootCalculator = new LootCalculator(unitLootSeed);
		}

		public LootResult UnitKilled(UnitType unitType, int unitLevel) {			
			return TryDropOnKill(unitType, unitLevel);
		}

		private LootResult TryDropOnKill(UnitType unitType, int unitLevel) {
			LootResult generatedLoot = unitKilledLootCalculator.GenerateLoot(unitType.loot, unitLevel);
			enemiesKilledLoot.Add(generatedLoot);
			return generatedLoot;
		}

		public LootResult GetEnemiesKilledLoot() {
			return enemiesKilledLoot;
		}
	}
}
