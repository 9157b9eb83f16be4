/*
 * Settings for SpawnUnitBehavior: when spawnEvent arrives, unit is spawned at the parent's
 * position plus the offset, but only if that cell is empty.
 */
using landetor.Assets.Source.Common;
using landetor.GameLogic.UnitBehavior;
using landetor.GameLogic.UnitBehavior.Behaviors;
using UnityEngine;

namespace landetor.Game.Behavior
{
    public class SpawnUnitBehaviorDefinition : UnitBehaviorDefinition
    {
        [Exposed]
        public int offsetX;
        [Exposed]
        public int offsetY;

        [Exposed]
        public UnitType unit;

        [Exposed]
        public string spawnEvent;
    }
}
