/*
 * Supplies the exposed settings read by DraugrBossBehavior: how often it teleports and attacks,
 * which unit it spawns, how many spawn points rank 2 wakes per attack, and ice wall strengths.
 */
using landetor.Assets.Source.Common;
using landetor.GameLogic.Board.Unit;
using landetor.GameLogic.UnitBehavior.Behaviors;
using UnityEngine;

namespace landetor.Game.Behavior
{
    public class DraugrBossBehaviorDefinition : UnitBehaviorDefinition
    {
        [Exposed] public int teleportInterval;
        [Exposed] public int attackInterval;

        [Exposed] public UnitType attackUnit;
        [Exposed] public int nofSpawnPointsToEnable;
        /// <summary>
        /// Read for rank 1; rank3IceWallStrength is read for rank 2, and hardLevelIceWallBonus is
        /// added on any difficulty other than Easy.
        /// </summary>
        [Exposed] public int rank2IceWallStrength = 1;
        [Exposed] public int rank3IceWallStrength = 3;
        [Exposed] public int hardLevelIceWallBonus = 2;
    }
}
