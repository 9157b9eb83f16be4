/*
 * Settings a RandomSkillTargeter reads: the area size, a random roll or a nearest-target search,
 * and filters on which units or rows may be hit.
 */
using UnityEngine;

namespace landetor.Game.Skills.SkillTargeter.Targeters {
    public class RandomSkillTargeterDefinition : SkillTargeterDefinition {
        /// <summary>
        /// Used only when inheritUnitWidth is false; fixedHeight works the same way with
        /// inheritUnitHeight.
        /// </summary>
        public int fixedWidth;
        public int fixedHeight;

        public bool random;
        public bool inheritUnitWidth = true;
        public bool inheritUnitHeight = true;
        public bool sameColumnOnly;
        public bool cantGoBack;
        public bool canHitBaseline;
        public bool canHitNothing;
        public bool mustHitStunnable;
        public bool mustHitAttacking;
        public bool targetFriends;
        public bool canHitStartPoint;
        public bool uniqueTargets;
        public bool allowMultipleTargetsOnSingleUnit;
        public bool targetStrongest;
    }
}
