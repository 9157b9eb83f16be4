/*
 * Settings for EventRelayBehavior: which game events it subscribes to, which board sides count,
 * the named event it listens for, and up to three events it sends whenever one of these occurs.
 */
using System;
using landetor.Assets.Source.Common;
using landetor.Game.Behavior;

namespace landetor.Game.Behavior
{
    [Serializable]
    public class EventRelayBehaviorDefinition : UnitBehaviorDefinition
    {
        [Exposed] public bool baselineAttackedEvent;
        [Exposed] public bool baselineDestroyedEvent;
        [Exposed] public bool boardHPZeroEvent;
        [Exposed] public bool spawnedEvent;
        [Exposed] public bool playerSide;
        [Exposed] public bool enemySide;
        [Exposed] public string receiveEvent;
        [Exposed] public string sendEvent;
        [Exposed] public string sendEvent2;
        [Exposed] public string sendEvent3;
    }
}
