/*
 * Settings for DamageBehavior: the event that kills the unit when kill is set, and the event sent
 * on every hit.
 */
using System;
using landetor.Assets.Source.Common;
using landetor.Game.Behavior;

namespace landetor.Game.Behavior
{
    [Serializable]
    public class DamageBehaviorDefinition : UnitBehaviorDefinition
    {
        [Exposed] public bool kill;
        [Exposed] public string triggerEvent;
        [Exposed] public string onDamageSendEvent;
    }
}
