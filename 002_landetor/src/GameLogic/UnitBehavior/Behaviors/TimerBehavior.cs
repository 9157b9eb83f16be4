/*
 * Counts fixed-step time toward endTime and sends onTimerEvent when it is reached, either once or
 * repeatedly when looping. Events start, stop, pause, unpause and reset it; paused and running are
 * separate flags, so a paused timer stays paused across stop and start. Nothing in this class
 * starts it without the start event.
 */
using System;
using landetor.GameLogic.Attacks;
using landetor.GameLogic.Board.Unit;
using landetor.Game.Behavior;
using landetor.Game.Skills.Logic.SkillBehaviors;
using UnityEngine;

namespace landetor.GameLogic.UnitBehavior.Behaviors
{
    using Unit = global::landetor.GameLogic.Board.Unit;
    [Serializable]
    public class TimerBehavior : UnitBehavior
    {
        private readonly TimerBehaviorDefinition definition;

        private bool paused;
        private bool running;
        private float elapsedTime;
        private float endTime;

        public TimerBehavior(TimerBehaviorDefinition definition, Unit.Unit unit) : base(definition, unit)
        {
            this.definition = definition;
            endTime = definition.endTime;
        }

        public override void FixedUpdate()
        {
            if (!paused && running)
            {
                // Example: with endTime 1.0 and a 0.25 s fixed step, the fourth counted step
                // fires.
                elapsedTime += Time.fixedDeltaTime;
                if (elapsedTime >= endTime)
                {
                    TimerDone();
                }
            }
        }

        private void TimerDone()
        {
            // Any time past endTime is dropped rather than carried into the next loop.
            elapsedTime = 0.0f;
            parentUnit.SendEvent(definition.onTimerEvent);
            if (!definition.looping)
            {
                running = false;
            }
        }

        /// <summary>
        /// Only clears the elapsed time; running and paused are left as they are.
        /// </summary>
        private void Reset()
        {
            elapsedTime = 0f;
        }

        private void Start()
        {
            running = true;
        }

        private void Stop()
        {
            running = false;
        }

        private void Pause()
        {
            paused = true;
        }

        private void UnPause()
        {
            paused = false;
        }

        /// <summary>
        /// Checked in order reset, stop, start, pause, unpause; if one name matches both stop and
        /// start, the timer ends up running.
        /// </summary>
        public override void OnEvent(string eventName)
        {
            if (eventName == definition.resetEvent)
            {
                Reset();
            }
            if (eventName == definition.stopEvent)
            {
                Stop();
            }
            if (eventName == definition.startEvent)
            {
                Start();
            }
            if (eventName == definition.pauseEvent)
            {
                Pause();
            }
            if (eventName == definition.unPauseEvent)
            {
                UnPause();
            }
        }
    }
}
