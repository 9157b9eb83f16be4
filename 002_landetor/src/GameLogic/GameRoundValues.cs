/*
 * Builds the fixed settings for one game round in its constructor. It draws on the global user
 * progression, item database and settings, and on the location, universe and optional bounty
 * passed in. From these it works out the player and enemy levels, the enemy HP from the level's
 * difficulty table, and hero stats that include the player's equipment. When the settings'
 * editor-level flag is on, the level getters return the level data's editor values instead. The
 * constructor reads levels through those getters, so enemyHp and the hero stats follow the editor
 * values too.
 */
using System.Collections.Generic;
using landetor.Content;
using landetor.Game;
using landetor.GameLogic.Board.Unit;
using landetor.GameLogic.Tasks;
using landetor.Menu;
using landetor.UserProgress;
using UnityEngine;

namespace landetor.GameLogic
{
	public class GameRoundValues
	{
		public readonly Level level;
		public readonly Location location;
		public readonly Difficulty difficulty;
		public readonly int gameplaySeed;
		public readonly int unitLootSeed;
		public readonly bool replay;
		public readonly Bounty bounty;
		public readonly bool cutScene;
		public readonly string gameRoundId;
		public readonly GameEndConditions gameEndConditions;

		public readonly System.Collections.Generic.List<UnitType> playerUnits;

		public readonly bool previouslyCompleted;
		private readonly int enemyLevel;
		private readonly int playerLevel;
		public int enemyHp;
		public HeroStats heroStats;
		private readonly Settings settings;

		public GameRoundValues(List<UnitType> playerUnits,
		Location location,
		Difficulty difficulty,
		Universe universe,
		int gameplaySeed,
		int unitLootSeed,
		bool replay,
		bool cutScene,
		string gameRoundId,
		Bounty bounty
		)
		{
			var userProgression = Globals.Get().userProgression;
			var itemDatabase = Globals.Get().itemDatabase;
			settings = Globals.Get().settings;
			level = location.GetExperimentLevel();
			this.bounty = bounty;
			this.playerUnits = playerUnits;
			this.location = location;
			this.difficulty = difficulty;
			this.gameplaySeed = gameplaySeed;
			this.unitLootSeed = unitLootSeed;
			this.replay = replay;
			this.cutScene = cutScene;
			this.gameRoundId = gameRoundId;
			var heroProgression = userProgression.heroProgression;
			this.playerLevel = heroProgression.GetPlayerLevel();
			// A bounty takes its level from its villain entry; without one, the location works it
			// out from the difficulty, universe, crusade tier and player level.
			this.enemyLevel = bounty == null ? location.GetDifficultyLevel(difficulty, universe, heroProgression.GetHeroProgress().crusadeTier, playerLevel) : bounty.GetVillainEntry().level;
			this.gameEndConditions = level.data.gameEndConditions;
			// Goes through GetEnemyLevel() so the editor override applies.
			// Level.GetLevelDifficulty falls back to an entry with enemyHealth 10 when the level
			// is outside its table.
			enemyHp = level.GetLevelDifficulty(GetEnemyLevel()).enemyHealth;
			var playerLevelStats = universe.playerLevelStatsTable.GetStats(GetPlayerLevel());
			this.previouslyCompleted = userProgression.locationProgression.IsLocationCompleted(location.id);

			if (settings.UseEditorLevel())
			{
				// Editor mode adds 5 HP per editor player level (editorPlayerLevel 3 adds 15). It
				// must run before HeroStats is constructed so the stats carry the bonus.
				playerLevelStats.hp += level.data.editorPlayerLevel*5;
			}

			heroStats = new HeroStats(GetPlayerLevel(), playerLevelStats);
			heroStats.AddAllEquipment(userProgression, itemDatabase);
			// In pvp levels the enemy HP copies the hero's health, read after equipment is added.
			// This overrides the difficulty-table value set above.
			if (level.data.pvp)
			{
				this.enemyHp = heroStats.health;
			}
		}

		public int GetPlayerMaxHp()
		{
			return this.heroStats.health;
		}

		public int GetEnemyLevel()
		{
			if (settings.UseEditorLevel())
			{
				return location.GetExperimentLevel().data.editorEnemyLevel;
			}
			return this.enemyLevel;
		}

		public int GetPlayerLevel()
		{
			if (settings.UseEditorLevel())
			{
				return location.GetExperimentLevel().data.editorPlayerLevel;
			}
			return this.playerLevel;
		}
	}
}
