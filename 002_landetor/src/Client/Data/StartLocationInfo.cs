/*
 * Describes the loadout a location starts with: the hero's level and hp, plus one UnitData for
 * each of four coloured slots. UnitData names a unit, its rank and its filled slot indices. Its
 * constructor keeps the list it is given rather than a copy, so later edits by the caller show
 * through.
 */
using System.Collections.Generic;
using landetor.Client.Data;

namespace landetor.Client.Data
{
    public class StartLocationInfo
    {
        public int heroLevel;
        public int heroHp;
        public UnitData unitRed;
        public UnitData unitGreen;
        public UnitData unitYellow;
        public UnitData unitPurple;

        public StartLocationInfo(int heroLevel, int heroHp, UnitData unitRed, UnitData unitGreen, UnitData unitYellow, UnitData unitPurple)
        {
            this.heroLevel = heroLevel;
            this.heroHp = heroHp;
            this.unitRed = unitRed;
            this.unitGreen = unitGreen;
            this.unitYellow = unitYellow;
            this.unitPurple = unitPurple;
        }
    }
}

namespace landetor.Client.Data
{
    public class UnitData
    {
        public string unitId;
        public int unitRank;
        public List<int> slotsFilled;

        public UnitData(string unitId, int unitRank, List<int> slotsFilled)
        {
            this.unitId = unitId;
            this.unitRank = unitRank;
            this.slotsFilled = slotsFilled;
        }
    }
}
