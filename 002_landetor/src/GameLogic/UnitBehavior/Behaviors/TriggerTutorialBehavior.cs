/*
 * Passes a configured tutorial request to TutorialEvents each time the unit receives the trigger
 * event; it holds no state of its own and its Destroy does nothing.
 */
using System;
using landetor.GameLogic.Attacks;
using landetor.GameLogic.Board.Unit;
using landetor.Game.Behavior;
using landetor.Game.Skills.Logic.SkillBehaviors;
using landetor.Game.Events;

namespace landetor.GameLogic.UnitBehavior.Behaviors
{
    using Unit = global::landetor.GameLogic.Board.Unit;
    [Serializable]
    public class TriggerTutorialBehavior : UnitBehavior
    {
        private readonly TriggerTutorialBehaviorDefinition definition;

        public TriggerTutorialBehavior(TriggerTutorialBehaviorDefinition definition, Unit.Unit unit) : base(definition, unit)
        {
            this.definition = definition;
        }

        private void SendEvent()
        {
            // Sent on every matching event, with showOnce passed through unchanged.
            TutorialEvents.TriggerBehaviorTutorial(definition.tutorialName, definition.showOnce);
        }

        public override void Destroy()
        {
        }

        public override void OnEvent(string eventName)
        {
            if (eventName == definition.triggerEvent)
            {
                SendEvent();
            }
        }
    }
}
