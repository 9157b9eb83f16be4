/*
 * Settings for DamageEventBehavior: the inclusive range of horizontal impact offsets, relative to
 * the unit, that send sendEvent.
 */
using System;
using landetor.Assets.Source.Common;
using landetor.Game.Behavior;

namespace landetor.Game.Behavior
{
    [Serializable]
    public class DamageEventBehaviorDefinition : UnitBehaviorDefinition
    {
        [Exposed] public int minOffsetX;
        [Exposed] public int maxOffsetX;
        [Exposed] public string sendEvent;
    }
}
