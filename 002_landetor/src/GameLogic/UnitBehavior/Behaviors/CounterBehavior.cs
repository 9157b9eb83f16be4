/*
 * Counts attacks, turns or named events and sends onCountEvent when the count reaches the
 * configured target. CountUp is shared by three triggers: OnAttackDone, PreStepStartTurn and a
 * matching countUpEvent. It sends at once unless sending is deferred to a turn step. In that case
 * StepStartTurn or StepEndTurn sends while the count sits at the target, or on every turn when
 * sendOnEveryTurn is set. A resetCounterEvent sets the count back to zero.
 */
using System;
using landetor.Assets.Source.Common;
using landetor.Game.Behavior;
using landetor.Game.Skills.Logic;
using landetor.GameLogic.Board.Unit;

namespace landetor.GameLogic.UnitBehavior.Behaviors
{
    [Serializable]
    public class CounterBehavior : UnitBehavior
    {
        private readonly CounterBehaviorDefinition definition;
        private int count;

        public CounterBehavior(CounterBehaviorDefinition definition, Unit unit) : base(definition, unit)
        {
            this.definition = definition;
        }

        private void CountUp()
        {
            // Wraps only when loop is set and count equals maxCount. Example: maxCount 3 with loop
            // on counts 1, 2, 3, 0, 1. With the default maxCount of -1 it never wraps and keeps
            // climbing, so the target is hit once unless reset.
            if (count == definition.maxCount && definition.loop)
            {
                count = 0;
            }
            else
            {
                count++;
            }
            // Sends immediately only when neither step flag is set; otherwise the step methods
            // below do the sending.
            if (count == definition.count && !definition.sendOnStepStartTurn && !definition.sendOnStepEndTurn)
            {
                parentUnit.SendEvent(definition.onCountEvent);
            }
        }

        public override void OnAttackDone(Skill skill)
        {
            if (definition.countAttacks)
            {
                CountUp();
            }
        }

        public override void PreStepStartTurn()
        {
            if (definition.countTurns)
            {
                CountUp();
            }
        }

        public override void StepStartTurn()
        {
            if (definition.sendOnStepStartTurn)
            {
                // The count stays at the target until the next CountUp, so if nothing counts up in
                // a turn, the event is sent again at the next step.
                if (count == definition.count || definition.sendOnEveryTurn)
                {
                    parentUnit.SendEvent(definition.onCountEvent);
                }
            }
        }

        public override void PreStepEndTurn()
        {
        }

        public override void StepEndTurn()
        {
            if (definition.sendOnStepEndTurn)
            {
                if (count == definition.count || definition.sendOnEveryTurn)
                {
                    parentUnit.SendEvent(definition.onCountEvent);
                }
            }
        }

        private void Reset()
        {
            count = 0;
        }

        public override void OnEvent(string eventName)
        {
            // Else-if: when countUpEvent and resetCounterEvent are the same name, only the
            // count-up runs.
            if (eventName == definition.countUpEvent)
            {
                CountUp();
            }
            else if (eventName == definition.resetCounterEvent)
            {
                Reset();
            }
        }

        public override void Destroy()
        {
        }
    }
}
