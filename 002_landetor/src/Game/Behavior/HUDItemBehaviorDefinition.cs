/*
 * Settings for HUDItemBehavior: the events that show and hide the move arrows, and which of the
 * four arrow directions may be shown at all.
 */
using System;
using landetor.Assets.Source.Common;
using landetor.Game.Behavior;

namespace landetor.Game.Behavior
{
    [Serializable]
    public class HUDItemBehaviorDefinition : UnitBehaviorDefinition
    {
        [Exposed] public string showArrowEvent;
        [Exposed] public string hideArrowEvent;

        [Exposed] public bool useLeftArrow;
        [Exposed] public bool useRightArrow;
        [Exposed] public bool useUpArrow;
        [Exposed] public bool useDownArrow;
    }
}
