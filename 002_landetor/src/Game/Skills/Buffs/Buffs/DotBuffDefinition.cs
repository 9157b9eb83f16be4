/*
 * Settings for a damage-over-time buff: the turns it lasts, flat damage per turn, and whether the
 * skill's spell power is added.
 */
namespace landetor.Game.Skills.Buffs.Buffs {
    using UnityEngine;

    using landetor.GameLogic.Attacks;
    using landetor.GameLogic.Board.Unit;

    public class DotBuffDefinition : BuffDefinition {
        /*
		* Trigger determines when the buff dies
		*/
        public int duration;

        public int baseDamage;

        public bool spellPower;
    }
}
