/*
 * Empty serializable definition passed to the baseline damage behavior's constructor; carries no
 * settings.
 */
using System;

namespace landetor.Game.Behavior
{
    [Serializable]
    public class BaselineDamageBehaviorDefinition : UnitBehaviorDefinition
    {
    }
}
