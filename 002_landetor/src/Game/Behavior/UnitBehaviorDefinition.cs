/*
 * Base settings asset for every unit behavior; UnitBehavior copies enabled as its starting state
 * and toggles it when enableEvent or disableEvent arrives through EnableDisable.
 */
using UnityEngine;
using landetor.Game.Skills;
using landetor.GameLogic.UnitBehavior;
using landetor.GameLogic.UnitBehavior.Behaviors;
using landetor.Game.Events;
using landetor.Assets.Source.Common;

namespace landetor.Game.Behavior
{
    public abstract class UnitBehaviorDefinition : ScriptableObject
    {
        [Exposed]
        public bool enabled = true;

        [Exposed]
        public string enableEvent = string.Empty;
        [Exposed]
        public string disableEvent = string.Empty;

        protected UnitBehaviorDefinition()
        {
        }
    }
}
