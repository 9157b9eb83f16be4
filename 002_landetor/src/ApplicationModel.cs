using landetor.GameLogic.Replay;
using landetor.Content;
using landetor.Game;
using landetor.UserProgress.Data;
using System.Collections.Generic;

namespace landetor
{
	/// <summary>
	/// Static state handed between scenes. Nothing here resets it, so each value stays until
	/// something overwrites it. BotLevelTester replaces the location, difficulty, player units and
	/// both fixed-progress fields.
	/// </summary>
	public class ApplicationModel
	{
		//start location of a level
		public static Location location;
		//used for demo replayer scene
		public static bool startedLatestLocation;
		//when playing a location in a dungeon, the player location which may be different from the map location
		public static Location dungeonLocation;
		//the selected difficulty in the level select scene
		public static Difficulty difficulty;
		//the selected units of the player
		public static List<UnitType> playerUnits;
		//fixed progress of player state for a location, this setupState will be repeated on every replay of this location
		public static List<UserProgressionData.UnitProgress> playerUnitsFixedProgress;
		//fixed hero progress for playing a location, setupState will be repeated every time this location is played
		public static UserProgressionData.HeroProgressionData heroFixedProgress;
		//active replay used by the upload test level scene
		public static ReplayData activeReplay;
		//game round id
		public static string gameRoundId;
		//seed for the random lines of code execution during a game
		public static int gameplaySeed;
		//seed used to generate loot
		public static int unitLootSeed;
		//the currently selected bounty for the player
		public static Bounty bounty;
		//hint that effects are disabled
		public static bool disableEffects;
	}
}
