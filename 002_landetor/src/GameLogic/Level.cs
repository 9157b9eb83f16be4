/*
 * Serializable level definition asset. LevelData holds gameplay flags and limits, while Level adds
 * per-difficulty encounters, a difficulty table, per-unit enemy level adjustments, grids and
 * presentation data. Encounter lookups use the difficulty as an index into encounters and fall
 * back to null or 0 when the index is past the end. GetDifficultyLevel feeds the first three
 * encounters' enemy levels, with the universe's elite and heroic bumps, into
 * DifficultyLevelCalculator.
 */
using System;
using System.Collections.Generic;
using landetor.Content;
using landetor.Game;
using landetor.Game.Baseline;
using landetor.Game.Loot;
using landetor.GameLogic.Board;
using landetor.GameLogic.Board.Definition;
using landetor.GameLogic.Board.Unit;
using landetor.GameLogic.Tasks;
using TeltaRex.Core.Logging;
using UnityEngine;
using UnityEngine.Serialization;

namespace landetor.GameLogic
{
	[Serializable]
	public class UnitDifficulty
	{
		public UnitType type;
		public int enemyLevelAdjustment;
	}

	[Serializable]
	public class LevelData
	{
		public string id;
		public bool trainingLevel;
		public bool bossLevel;
		public bool disableTurnSequence;
		public bool hideHpFromHud;
		public bool disablePlayerWavesIfCompleted;
		public bool disableFirstReinforce;

		[Serializable]
		public class MovesTurn
		{
			public int turn;
			public int moves;
			public bool endWhenAllUnitsMatched;
			public bool showTurnSequence = true;
		}

		public System.Collections.Generic.List<MovesTurn> moveTurns;

		public int movesPerTurn = -1;
		public bool playerCanCrit = true;
		public bool canUseHeroSkills = true;
		public GameEndConditions gameEndConditions;
		public LevelRestrictions levelRestrictions;
		/// <summary>
		/// Unity's FormerlySerializedAs attribute makes data saved under the name maxUnitsOnBoard
		/// load into reinforcementPool.
		/// </summary>
		[FormerlySerializedAs("maxUnitsOnBoard")]
		public int reinforcementPool = 24;
		public int enemyReinforcementPool = 24;

		public int editorEnemyLevel = 0;
		public int editorPlayerLevel = 0;
		public bool kindReinforceColums;
		public bool banReinforceMatches;
		public bool aiBattle;
		public bool pvp;
		public bool enemyMirrorUnits;
	}

	public class Level : SPScriptableObject
	{
		public LevelData data;

		[Serializable]
		public class Encounter
		{
			public EncounterReward reward;
			public int enemyLevel;
			public int energyCost;
		}

		public List<Encounter> encounters;
		public LevelDifficulties levelDifficulty;
		public List<UnitDifficulty> enemyUnits;
		public System.Collections.Generic.List<Board.Unit.UnitElement> playerUnitColors;
		public System.Collections.Generic.List<UnitType> forcedUnitsInLineup;
		public GameObject tutorialPrefab;
		public Tutorial tutorial;
		public GridDefinition gridDefinition;
		public GridDefinition enemyGridDefinition;
		public string name;
		[Multiline(4)]
		public string mission;
		public LevelBackground levelBackground;
		public Sprite icon;
		public UnitType introUnit;

		[Header("Other Properties")]
		public bool hideEnemyTiles;

		[Header("Dev")]
		public List<string> changeLog;

		public BaselineDefinition playerBaseline;
		public BaselineDefinition enemyBaseline;
		public float enemyBaselineOffset;
		public float playeryBaselineOffset;
		public float cameraRestingDistance;
		public int difficultyFactor = 1;

		public string GetDisplayName()
		{
			return LocalizationUtil.GetString(name);
		}

		public string GetMission()
		{
			return LocalizationUtil.GetString(mission);
		}

		/// <summary>
		/// The version equals the number of change log entries, so an empty log gives 0.
		/// </summary>
		public int GetCurrentVersion()
		{
			return changeLog.Count;
		}

		/// <summary>
		/// Example: with two encounters, difficulties 0 and 1 report true and 2 reports false.
		/// </summary>
		public bool HasEncounterAtDifficulty(int difficulty)
		{
			if (encounters.Count > difficulty)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Past the last encounter this returns null rather than throwing; the two lookups below
		/// return 0 in the same case.
		/// </summary>
		public EncounterReward GetReward (int difficulty)
		{
			if (encounters.Count > difficulty)
			{
				return encounters[difficulty].reward;
			}
			return null;
		}

		public int GetEnemyLevel (int difficulty)
		{
			if (encounters.Count > difficulty)
			{
				return encounters[difficulty].enemyLevel;
			}
			return 0;
		}

		public int GetEnergyCost(int difficulty)
		{
			if (encounters.Count > difficulty)
			{
				return encounters[difficulty].energyCost;
			}
			return 0;
		}

		/// <summary>
		/// Returns the table row when the table is set and the level is in range. Otherwise it
		/// returns a fresh entry whose only set value is enemyHealth 10; a table with three rows
		/// asked for level 5 gives that fallback.
		/// </summary>
		public LevelDifficulty GetLevelDifficulty (int level)
		{
			if ((levelDifficulty && level >= 0) && levelDifficulty.levelDifficulty.Count > level)
			{
				return levelDifficulty.levelDifficulty[level];
			}
			LevelDifficulty emptyOne = new LevelDifficulty();
			emptyOne.enemyHealth = 10;
			return emptyOne;
		}

		/// <summary>
		/// Returns the first entry whose type equals the given one. Null entries or entries with a
		/// null type are logged and skipped, and null is returned when nothing matches.
		/// </summary>
		private UnitDifficulty GetEnemy(UnitType enemy)
		{
			for (var i = 0; i < enemyUnits.Count; ++i)
			{
				if (enemyUnits[i] == null ||  enemyUnits[i].type == null)
				{
					SPLogger.LogError("null entry in enemy unit list on level");
				}
				else if (enemyUnits[i].type == enemy)
				{
					return enemyUnits[i];
				}
			}
			return null;
		}

		/// <summary>
		/// Adds the unit's adjustment and clamps at zero. Level 3 with -5 gives 0, level 3 with +2
		/// gives 5, and a unit not in the list keeps level 3.
		/// </summary>
		public int GetEnemyLevel(UnitType enemy, int level)
		{
			var enemyDifficulty = GetEnemy(enemy);
			int ret = level;
			if (enemyDifficulty != null)
			{
				ret = Math.Max(0, ret + enemyDifficulty.enemyLevelAdjustment);
			}
			return ret;
		}

		/// <summary>
		/// Encounters 0, 1 and 2 supply the base, elite and heroic enemy levels, using -1 when an
		/// encounter is missing. The base level is replaced by the player level when
		/// baseDifficultyFollowsPlayerLevel is set.
		/// </summary>
		public int GetDifficultyLevel(Difficulty difficulty, Universe universe, int crusadeTier, int playerLevel, bool crusade, bool baseDifficultyFollowsPlayerLevel)
		{
			var baseDifficulty = encounters.Count > 0 ? encounters[0].enemyLevel : -1;
			var eliteDifficulty = encounters.Count > 1 ? encounters[1].enemyLevel : -1;
			var heroicDifficulty = encounters.Count > 2 ? encounters[2].enemyLevel : -1;

			return DifficultyLevelCalculator.GetDifficultyLevel(difficulty, 
				baseDifficultyFollowsPlayerLevel ? playerLevel : baseDifficulty, 
				eliteDifficulty, 
				heroicDifficulty, 
				universe.eliteDifficultyBump, 
				universe.heroicDifficultyBump, 
				crusadeTier,
				crusade);
		}

		/// <summary>
		/// Example: with difficultyFactor 1 and difficulty level 10, 37 * 4 * 10 + 10 + 100 = 1590.
		/// Level 0 always gives 100.
		/// </summary>
		public int GetEncounterPower(int difficultyLevel)
		{
			return 37 * (3 + difficultyFactor) * difficultyLevel + difficultyLevel + 100;
		}


	}
}
