/*
 * Serializable settings read by CounterBehavior: what advances the counter (attacks, turns or a
 * named event), the target count that sends onCountEvent, the reset event, and whether sending
 * waits for a turn step.
 */
using System;
using landetor.Assets.Source.Common;
using landetor.Game.Behavior;

namespace landetor.Game.Behavior
{
    [Serializable]
    public class CounterBehaviorDefinition : UnitBehaviorDefinition
    {
        [Exposed] public bool countAttacks;
        [Exposed] public int count;
        [Exposed] public bool countTurns;
        [Exposed] public string countUpEvent;
        [Exposed] public string onCountEvent;
        [Exposed] public string resetCounterEvent;
        [Exposed] public bool loop;
        /// <summary>
        /// With -1, looping never wraps, because count starts at 0 and only grows until a reset.
        /// </summary>
        [Exposed] public int maxCount = -1;
        [Exposed] public bool sendOnStepStartTurn;
        [Exposed] public bool sendOnStepEndTurn;
        [Exposed] public bool sendOnEveryTurn;
        
        [Exposed] public bool skipCountIfStunned;

    }
}
