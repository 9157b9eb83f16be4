/*
 * Settings for TestBossEyeBallBehavior: the skills it picks from in phase 1, unit types for its
 * hit boxes and phase 2 attack, and text prefabs shown for each attack.
 */
using System.Collections.Generic;
using landetor.Game.Skills;
using landetor.GameLogic.Board;
using landetor.GameLogic.UnitBehavior.Behaviors;
using UnityEngine;

namespace landetor.Game.Behavior
{
    public class TestBossEyeBallBehaviorDefinition : UnitBehaviorDefinition
    {
        /// <summary>
        /// Phase1Attack treats index 0 as the full attack and index 1 as the barrel attack.
        /// </summary>
        public List<SkillDefinition> skills;
        public UnitType leftHitBox;
        public UnitType middleHitBox;
        public UnitType rightHitBox;
        public UnitType mainHitBox;
        public UnitType attackUnit;

        public GameObject attack1Text;
        public GameObject attack2Text;
        public GameObject attack3Text;

        public List<int> regenStats;
    }
}
