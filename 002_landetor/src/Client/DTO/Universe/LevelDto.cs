/*
 * Level definition: turn and HUD flags, end conditions, restrictions, editor levels, unit limits,
 * mode flags, two grid definitions, and the move turns, enemy units and player unit colours.
 */
using System.Collections.Generic;

namespace landetor.Client.DTO.Universe
{
    public class LevelDto
    {
        public string levelId;
        public int movesPerTurn;
        public bool disableTurnSequence;
        public bool hideHpFromHud;
        public bool playerCanCrit;
        public bool canUseHeroSkills;
        public GameEndConditionsDto gameEndConditions;
        public LevelRestrictionsDto levelRestrictions;
        public int editorEnemyLevel;
        public int editorPlayerLevel;
        public int maxUnitsOnBoard;
        public int enemyReinfocementPool;
        public bool aiBattle;
        public bool pvp;
        public bool enemyMirrorUnits;
        public bool trainingLevel;
        public string levelDifficultyId;
        /// <summary>
        /// Player and enemy boards share the GridDefinitionDto shape, each with its own size, slots
        /// and waves.
        /// </summary>
        public GridDefinitionDto gridDefinition;
        public GridDefinitionDto enemyGridDefinition;
        public string name;
        public string mission;
        public string levelBackgroundId;
        public bool showPreGameMenu;
        public bool hideEnemyTiles;
        public string playerBaselineId;
        public string enemyBaselineId;

        /// <summary>
        /// These three lists start empty, while every other reference field starts null.
        /// </summary>
        public List<MoveTurnDto> moveTurns = new List<MoveTurnDto>();
        public List<UnitDifficultyDto> enemyUnits = new List<UnitDifficultyDto>();
        public List<string> playerUnitColors = new List<string>();
    }
}
