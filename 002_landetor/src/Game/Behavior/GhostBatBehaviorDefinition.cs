/*
 * Settings for GhostBatBehavior's cycle between attacking and ethereal wall form.
 */
using landetor.Game.Behavior;

namespace landetor.Game.Behavior
{
    public class GhostBatBehaviorDefinition : UnitBehaviorDefinition
    {
        public bool recoverStrength;
        public int attackTurns;
    }
}
