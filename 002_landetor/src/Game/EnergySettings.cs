/*
 * Holds energy configuration, with per-level tables that look up a bonus by level.
 */
using System;
using System.Collections.Generic;
using landetor.Content;

namespace landetor.Game
{
    [Serializable]
    public class EnergySettings : SPScriptableObject
    {
        public int initialMaxAmount;
        public int energyDelayInMinutes;
        public int maxPredictedEnergyUseageAllowed;
        public EnergyTable bonusEnergyPerLevel;
        public EnergyTable extraMaxEnergyPerLevel;
    }

    [Serializable]
    public class EnergyTable
    {
        public List<int> energies;

        public int GetEnergyBump(int level)
        {
            if (energies.Count > 0)
            {
                // Levels past the end reuse the last entry: with three entries, level 7 reads
                // energies[2]. A negative level is not clamped.
                return energies[Math.Min(level, energies.Count - 1)];
            }
            return 0;
        }
    }
}
