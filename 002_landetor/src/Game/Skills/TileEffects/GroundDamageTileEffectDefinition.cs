/*
 * Settings for a ground damage tile: the turns it lasts, its base damage, and whether the source's
 * spell power is added.
 */
using UnityEngine;

namespace landetor.Game.Skills.TileEffects {
    public class GroundDamageTileEffectDefinition : TileEffectDefinition {
        public int duration;
        public int baseDamage;
        public bool spellPower;
    }
}
