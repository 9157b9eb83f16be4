/*
 * Settings for SpellPowerBehavior: which events reset, show and hide the spell power readout,
 * whether hiding also resets, whether damage drains spell power, and the event sent when it
 * reaches zero.
 */
using System;
using landetor.Game.Skills;
using landetor.Assets.Source.Common;
using UnityEngine;

namespace landetor.Game.Behavior
{
    [Serializable]
    public class SpellPowerBehaviorDefinition : UnitBehaviorDefinition
    {
        [Exposed]
        public string resetEvent;
        [Exposed]
        public bool resetOnHide;
        [Exposed]
        public string showSpellPowerEvent;
        [Exposed]
        public string hideSpellPowerEvent;
        [Exposed]
        public string onSpellPowerZeroEvent;
        [Exposed]
        public bool showSpellPower;
        [Exposed]
        public bool reduceWithDamage;
        [Exposed]
        public int spellPowerFontSize;

    }
}
