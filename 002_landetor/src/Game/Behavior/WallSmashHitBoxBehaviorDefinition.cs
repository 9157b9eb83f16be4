/*
 * Settings for WallSmashHitBoxBehavior: three reward unit types and their damage ranges; the
 * behavior reads the y of the low and medium ranges as upper damage bounds.
 */
using landetor.GameLogic.UnitBehavior;
using landetor.GameLogic.UnitBehavior.Behaviors;
using UnityEngine;

namespace landetor.Game.Behavior
{
    public class WallSmashHitBoxBehaviorDefinition : UnitBehaviorDefinition
    {
        public UnitType lowReward;
        public UnitType mediumReward;
        public UnitType highReward;
        public GameLogic.Core.Vector2i lowRewardRange;
        public GameLogic.Core.Vector2i mediumRewardRange;
        public GameLogic.Core.Vector2i highRewardRange;
    }
}
