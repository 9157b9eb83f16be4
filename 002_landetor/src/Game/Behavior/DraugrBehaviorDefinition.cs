/*
 * Holds exposed tuning values for a Draugr unit: teleport and attack turn intervals, the unit type
 * it spawns, a spawn-point count, and ice wall strengths by rank with a bonus for harder levels.
 */
using landetor.Assets.Source.Common;
using landetor.GameLogic.Board.Unit;
using landetor.GameLogic.UnitBehavior.Behaviors;

namespace landetor.Game.Behavior
{
    public class DraugrBehaviorDefinition : UnitBehaviorDefinition
    {
        [Exposed] public int teleportInterval;
        [Exposed] public int attackInterval;

        [Exposed] public UnitType attackUnit;
        [Exposed] public int nofSpawnPointsToEnable;
        [Exposed] public int rank2IceWallStrength = 1;
        [Exposed] public int rank3IceWallStrength = 3;
        [Exposed] public int hardLevelIceWallBonus = 2;
    }
}
