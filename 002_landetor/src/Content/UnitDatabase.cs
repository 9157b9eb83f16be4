using System.Collections.Generic;
using landetor.Game;

namespace landetor.Content
{
    /// <summary>
    /// Unit type lookups by the unit's data id over the universe's unit list, built once. On a
    /// duplicate id the earlier unit wins.
    /// </summary>
    public class UnitDatabase
    {
        private readonly Dictionary<string, UnitType> unitTypes = new Dictionary<string, UnitType>();
        private readonly Dictionary<string, UnitType> playerUnitTypes = new Dictionary<string, UnitType>();

        public UnitDatabase(Universe universe)
        {
            foreach (UnitType unitType in universe.units)
            {
                if (unitType == null || unitType.data == null || unitType.data.id == null || unitTypes.ContainsKey(unitType.data.id))
                {
                    continue;
                }

                unitTypes.Add(unitType.data.id, unitType);
                if (unitType.player)
                {
                    playerUnitTypes.Add(unitType.data.id, unitType);
                }
            }
        }

        /// <summary>
        /// Null for an unknown or null id.
        /// </summary>
        public UnitType GetUnitType(string unitId)
        {
            UnitType unitType;
            if (unitId != null && unitTypes.TryGetValue(unitId, out unitType))
            {
                return unitType;
            }

            return null;
        }

        /// <summary>
        /// The units a player can own, keyed by data id. This is the database's own dictionary:
        /// callers must not change it.
        /// </summary>
        public Dictionary<string, UnitType> GetAllPlayerUnits()
        {
            return playerUnitTypes;
        }
    }
}
