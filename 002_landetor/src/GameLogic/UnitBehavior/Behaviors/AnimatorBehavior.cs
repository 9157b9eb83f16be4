/*
 * Plays an animator action on its unit when the configured trigger event arrives, then sends a
 * follow-up event. The animation name is hashed once at construction. Each matching event sets
 * that bool parameter false, sets it true, or fires it as a trigger, in that priority.
 */
using System;
using landetor.Game.Behavior;
using landetor.GameLogic.Board.Unit;
using landetor.GameLogic.Core;
using UnityEngine;

namespace landetor.GameLogic.UnitBehavior.Behaviors
{
    [Serializable]
    public class AnimatorBehavior : UnitBehavior
    {
        private readonly AnimatorBehaviorDefinition definition;
        private int animationKey;
        
        public AnimatorBehavior(AnimatorBehaviorDefinition definition, Unit unit) : base(definition, unit)
        {
            this.definition = definition;
            animationKey = Animator.StringToHash(definition.animation);
        }

        private void TriggerAnimation()
        {
            // setBoolFalse is checked first, so with both flags set the bool ends false.
            if (definition.setBoolFalse)
            {
                parentUnit.listener.SetBool(animationKey, false);
            }
            else if (definition.setBoolTrue)
            {
                parentUnit.listener.SetBool(animationKey, true);
            }
            else 
            {
                parentUnit.listener.Trigger(animationKey);
            }
            
            // Sent after whichever of the three branches ran, so it marks any state change, not
            // only triggers.
            parentUnit.SendEvent(definition.onStateChangedEvent);
        }

        public override void OnEvent(string eventName)
        {
            if (eventName == definition.triggerEvent)
            {
                TriggerAnimation();
            }
        }
    }
}
