/*
 * Empty serializable settings type; KingCrockBehavior reads none of it.
 */
using System;
using landetor.Game.Behavior;

namespace landetor.Game.Behavior
{
    [Serializable]
    public class KingCrockBehaviorDefinition : UnitBehaviorDefinition
    {
    }
}
