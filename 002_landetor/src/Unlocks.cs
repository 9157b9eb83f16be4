/*
 * Designer-set asset that holds the locations after which features and tutorials unlock, the unit
 * types and quest used by onboarding, and two level thresholds for heroic and daily-reward
 * unlocks, both zero by default.
 */
using UnityEngine;
using System.Collections.Generic;
using landetor.Content;
using landetor.Game;

namespace landetor
{
	public class Unlocks : SPScriptableObject
	{
		public Location unlock2x2AfterLocation;
		public Location unlockDeleteAfterLocation;
		public Location unlockWallsAfterLocation;
		public Location unlockMovesAfterLocation;
		public Location unlockReinforceAfterLocation;
		public Location unlockColorBombAfterLocation;
		public Location unlockTLAfterLocation;

		public Location unlockStoreTutorialLocation;
		public Location unlockEnemyLowHpTutorialLocation;

		public Location unlockDynamicMoveCounterTutorial;
		public Location stopShowingMoveHintsAfter;

		public List<UnitType> ftueUnlockedUnits;

		public UnitType storeUnlockedUnit;
		public UnitType switchUnitTutorialUnit;

		public Quest dailyQuestTutorialQuest;

		public UnitType matchFiveUnit;

		public int heroicUnlockLevel = 0;
		public int dailyRewardUnlockLevel = 0;
	}
}
