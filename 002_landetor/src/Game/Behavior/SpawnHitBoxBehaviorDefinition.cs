/*
 * Settings for SpawnHitBoxBehavior: id is hashed into the source name, box is spawned at the
 * parent's position plus the offset, and onHitboxHitEvent fires on matching hits.
 */
using landetor.Assets.Source.Common;
using landetor.GameLogic.UnitBehavior;
using landetor.GameLogic.UnitBehavior.Behaviors;
using UnityEngine;

namespace landetor.Game.Behavior
{
    public class SpawnHitBoxBehaviorDefinition : UnitBehaviorDefinition
    {
        [Exposed]
        public string id;
        [Exposed]
        public int offsetX;
        [Exposed]
        public int offsetY;

        [Exposed]
        public UnitType box;

        [Exposed]
        public string onHitboxHitEvent;
    }
}
