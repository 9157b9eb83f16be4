/*
 * Settings for WeakSpotBehavior: damageMultiplier scales damage and is shown truncated to an int,
 * and critResistant removes crit damage from the baseline figure.
 */
using landetor.GameLogic.UnitBehavior;
using landetor.GameLogic.UnitBehavior.Behaviors;
using UnityEngine;

namespace landetor.Game.Behavior
{
    public class WeakSpotBehaviorDefinition : UnitBehaviorDefinition
    {
        public int health = 0;
        public float damageMultiplier = 1.0f;
        public bool critResistant = true;
        public int damageMultiplierFontSize;
        public Color damageMultiplierColor;
    }
}
