/*
 * Settings for UnitStatusBehavior: the flags pick one display mode, checked in the order
 * multiplier, spellpower, spellpowerBig, strength, and setFromStart applies it as soon as the
 * behavior is built.
 */
using System;
using landetor.Game.Skills;
using landetor.Assets.Source.Common;
using UnityEngine;

namespace landetor.Game.Behavior
{
    [Serializable]
    public class UnitStatusBehaviorDefinition : UnitBehaviorDefinition
    {
        [Exposed]
        public string setBackgroundEvent;
        [Exposed]
        public string resetBackgroundEvent;
        [Exposed]
        public bool multiplier;
        [Exposed]
        public bool spellpower;
        [Exposed]
        public bool spellpowerBig;
        [Exposed]
        public bool strength;
        [Exposed]
        public bool wall;
        [Exposed]
        public bool setFromStart;
    }
}
