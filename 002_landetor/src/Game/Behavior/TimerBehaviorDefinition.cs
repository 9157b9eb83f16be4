/*
 * Settings for TimerBehavior: endTime is in seconds of fixed steps, the five control events start,
 * stop, reset, pause and unpause it, and onTimerEvent is sent each time it expires.
 */
using System;
using landetor.Game.Skills;
using landetor.Assets.Source.Common;
using UnityEngine;

namespace landetor.Game.Behavior
{
    [Serializable]
    public class TimerBehaviorDefinition : UnitBehaviorDefinition
    {
        [Exposed]
        public float endTime;
        [Exposed]
        public bool looping;

        [Exposed]
        public string startEvent;
        [Exposed]
        public string stopEvent;
        [Exposed]
        public string resetEvent;
        [Exposed]
        public string pauseEvent;
        [Exposed]
        public string unPauseEvent;

        [Exposed]
        public string onTimerEvent;
    }
}
