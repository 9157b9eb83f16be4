/*
 * Stats of one unit: integer costs and strengths plus float crit and block values, referenced by
 * WaveItemDto beside its overrideStats flag.
 */
namespace landetor.Client.DTO.Universe
{
    public class UnitStatsDto
	{
		public int populationCost;
		public int strength;
		public int spellPower;
		public int growth;
		public int linkedBonus;
		public int fuseBonus;
		public int strengthCeiling;
		public int attackDelay;
		public float critChance;
		public float critMultiplier;
		public float blockChance;
	}
}
