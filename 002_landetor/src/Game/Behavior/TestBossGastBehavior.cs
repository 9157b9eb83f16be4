/*
 * Settings for the gast boss: attack skills, a hit box unit type, a big attack, and a table
 * turning player unit types into enemy types.
 */
using System;
using System.Collections.Generic;
using landetor.Assets.Source.Common;
using landetor.Game.Skills;
using landetor.GameLogic.Attacks;
using landetor.GameLogic.Board;
using landetor.GameLogic.Board.Unit;
using landetor.GameLogic.Core;
using landetor.GameLogic.UnitBehavior.Behaviors;

namespace landetor.Game.Behavior
{
    public class TestBossGastBehaviorDefinition : UnitBehaviorDefinition
    {
        public List<SkillDefinition> attacks;
        public UnitType hitBox;
        public SkillDefinition bigAttack;

        /// <summary>
        /// Searched front to back; the first pair whose playerType matches decides the spawned
        /// enemy type.
        /// </summary>
        public List<PlayerEnemyUnitPair> playerEnemyUnitMapping;
    }

    [Serializable]
    public class PlayerEnemyUnitPair
    {
        public UnitType playerType;
        public UnitType enemeyType;
    }
}
