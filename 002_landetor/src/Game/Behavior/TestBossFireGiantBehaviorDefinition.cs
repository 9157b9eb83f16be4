/*
 * Settings for the fire giant boss: its repeated skill, its hit box unit type, and per-level
 * regeneration increments.
 */
using System.Collections.Generic;
using landetor.Assets.Source.Common;
using landetor.Game.Skills;
using landetor.GameLogic.Core;

namespace landetor.Game.Behavior
{
    public class TestBossFireGiantBehaviorDefinition : UnitBehaviorDefinition
    {
        public SkillDefinition miniSkill;
        public UnitType hitBox;

        public List<int> regenStats;
    }
}
