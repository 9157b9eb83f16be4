/*
 * Settings for HealerBehavior, which reads only healStrength, the per-turn heal before capping.
 */
using System;
using landetor.Game.Behavior;

namespace landetor.GameLogic.UnitBehavior.Behaviors
{
    [Serializable]
    public class HealerBehaviorDefinition : UnitBehaviorDefinition
    {
        public bool recoverStrength;
        public int attackTurns;
        public int healStrength;
    }
}
