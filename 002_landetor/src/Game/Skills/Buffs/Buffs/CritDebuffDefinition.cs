/*
 * Settings for the crit debuff: how many turns it lasts, and either a fixed crit chance or a
 * spell-power-based chance scaled by a multiplier.
 */
namespace landetor.Game.Skills.Buffs.Buffs {
    using UnityEngine;

    using landetor.GameLogic.Attacks;
    using landetor.GameLogic.Board.Unit;

    public class CritDebuffDefinition : BuffDefinition {
        /*
		* Trigger determines when the buff dies
		*/
        public int duration;

        public bool spellPowerToCrit;

        public float fixedCritChance;

        public int critMultiplier;
    }
}
