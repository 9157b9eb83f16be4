/*
 * Holds unit type data in two dictionaries keyed by id, one for general lookups and one for player
 * units.
 */
using System.Collections.Generic;
using landetor.Game;

namespace landetor.GameLogic.Data
{
	public class EnemyKilledData
	{
		public UnitType unit;
		public int unitLevel;

		public EnemyKilledData(UnitType unit, int unitLevel)
		{
			this.unit = unit;
			this.unitLevel = unitLevel;
		}
	}

	public class UnitTypeDatas
	{
		private readonly Dictionary<string, UnitTypeData> unitTypes = new Dictionary<string, UnitTypeData>();
        private readonly Dictionary<string, UnitTypeData> playerUnitTypes = new Dictionary<string, UnitTypeData>();

        public UnitTypeDatas() { }

		public void AddUnitTypeData(UnitTypeData data)
		{
			// Dictionary.Add throws on a repeated id, so each id can be added once per dictionary.
			unitTypes.Add(data.id, data);
		}

        public void AddPlayerUnitTypeData(UnitTypeData data)
        {
            playerUnitTypes.Add(data.id, data);
        }

		/// <summary>
		/// Looks only in unitTypes, so a type added only as a player unit returns null here.
		/// </summary>
		public UnitTypeData GetUnitType(string id)
		{
			if (!unitTypes.ContainsKey(id))
			{
				return null;
			}
			return unitTypes[id];
		}

        public Dictionary<string, UnitTypeData> GetAllPlayerUnits()
        {
            // Returns the live dictionary, not a copy.
            return playerUnitTypes;
        }
	}
}
