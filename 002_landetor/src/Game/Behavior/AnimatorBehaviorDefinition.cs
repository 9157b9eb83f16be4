/*
 * Serializable settings for the animator behavior: the animation name, the unit event that fires
 * it, the follow-up event, and two bool flags (setBoolFalse wins).
 */
using System;
using landetor.Assets.Source.Common;

namespace landetor.Game.Behavior
{
    [Serializable]
    public class AnimatorBehaviorDefinition : UnitBehaviorDefinition
    {
        [Exposed]
        public string animation;
        
        [Exposed]
        public string triggerEvent;
       
        [Exposed]
        public string onStateChangedEvent;
        
        [Exposed]
        public bool setBoolTrue;
        
        [Exposed]
        public bool setBoolFalse;
    }
}
