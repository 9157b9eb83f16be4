/*
 * Exposed settings for the gnome king boss: the type counted as petrified, types to skip, its wall
 * and petrify skills, and petrification caps and timing.
 */
using System.Collections.Generic;
using landetor.Assets.Source.Common;
using landetor.Game.Behavior;
using landetor.Game.Skills;

namespace landetor.Game.Behavior
{
    public class TestBossGnomeKingBehaviorDefinition : UnitBehaviorDefinition
    {
        [Exposed]
        public UnitType petrifiedUnit;

        [Exposed]
        public List<UnitType> excludeUnitList; 

        [Exposed]
        public SkillDefinition wallAttack;

        [Exposed]
        public SkillDefinition petrifyAttack;

        [Exposed]
        public int maxNofPetrifiedUnits;

        [Exposed]
        public int nofPetrificationsPerTurn;

        [Exposed]
        public int petrificationStartDelay;

        /// <summary>
        /// The behavior treats zero or less as 1.
        /// </summary>
        [Exposed]
        public int petrifyEveryXTurns;

    }
}
