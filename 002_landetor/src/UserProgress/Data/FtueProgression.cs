/*
 * Answers first-time-user tutorial questions by combining unit, location, quest, item and hero
 * progress from the shared user progression with tutorial locations, quests and units configured
 * in the universe, plus a per-user tutorial record. Most methods are read-only predicates that
 * callers poll. The Set methods, and the slotting failsafe in CollectionTutorialCompleted, write
 * into that record and then save the whole user progression data. The record is fetched once in
 * the constructor for direct field reads, while the flag helpers fetch it again on every call, so
 * the two paths agree only while GetFtueProgress keeps returning the same instance.
 */
using System.Linq;
using System.Collections.Generic;
using landetor.Game;
using UnityEngine;
using landetor.GameLogic.Board;
using landetor.Client;
using landetor.Game.Events;
using landetor.UserProgress.Data;

namespace landetor.UserProgress.Data
{
	public class FtueProgression
	{
		private readonly UserProgression userProgression;
		private readonly Universe universe;
		private readonly FtueProgressionData ftueProgressionData;
		/// <summary>
		/// In-memory navigation hint set by SetNavigateBackToMap; it is not written to the saved
		/// record, so it starts false for each new instance.
		/// </summary>
		private bool backToMap = false;
		private readonly Content.ItemDatabase itemDatabase;
		private readonly Settings settings;



		public FtueProgression(UserProgression userProgression, Universe universe, Content.ItemDatabase itemDatabase, Settings settings)
		{
			this.itemDatabase = itemDatabase;
			this.settings = settings;
			this.userProgression = userProgression;
			this.universe = universe;
			ftueProgressionData = userProgression.userProgressionData.GetFtueProgress();

		}

		public bool SummonedFirstUnit()
		{
			// Counts unlocked units of any kind, so one unit of any type makes this true, and a
			// second makes SummonedSecondUnit true as well.
			return userProgression.unitProgression.GetAllUnlockedUnits().Count > 0;
		}

		public bool SummonedSecondUnit()
		{
			return userProgression.unitProgression.GetAllUnlockedUnits().Count > 1;
		}

		public bool SummonedThirdUnit()
		{
			// Unlike the count checks above, this asks for the specific store-tutorial unit, so it
			// gives the same answer as ThirdUnitUnlocked whatever else is owned.
			return userProgression.unitProgression.HasUnlockedUnit(GetStoreTutorialCollectionUnit());
		}

		public bool FirstLocationCompleted()
		{
			return  userProgression.locationProgression.IsLocationCompleted(universe.standardLocations.firstLocation.id);
		}

		public bool EnemyLowHpTutorialLocationCompleted()
		{
			return userProgression.locationProgression.IsLocationCompleted(universe.unlocks.unlockEnemyLowHpTutorialLocation.id);
		}


		public bool CanShowEnemyLowHpTutorial()
		{
			// Shown once: true after its trigger location is completed and until the shown field
			// is set in the record.
			return EnemyLowHpTutorialLocationCompleted() && !ftueProgressionData.enemyLowHpTutorialShown;
		}

		public bool CanShowDynamicMoveCounterTutorial()
		{
			// A missing unlock location in the universe means no gate, so the tutorial may always
			// show.
			return universe.unlocks.unlockDynamicMoveCounterTutorial == null ||
					userProgression.locationProgression.IsLocationCompleted(universe.unlocks.unlockDynamicMoveCounterTutorial.id);
		}

		public bool InCollectionTutorial()
		{
			// The collection step runs from unlocking the store unit until its flag is set, either
			// explicitly or by the slotting failsafe below.
			return StoreTutorialCompleted() && !CollectionTutorialCompleted();
		}

		public bool CollectionTutorialCompleted()
		{
			//Failsafe - if for some reason we manage to slot a 3rd unit without seeing the tutorial, assume that it's intentional and therefore a completion of the collection tutorial.
			if (!ftueProgressionData.collectionTutorial && HasSlottedThirdUnit())
			{
				SetCollectionTutorialCompleted();
			}

			return ftueProgressionData.collectionTutorial;
		}

		public bool StoreTutorialLocationCompleted()
		{
			return userProgression.locationProgression.IsLocationCompleted(universe.unlocks.unlockStoreTutorialLocation.id);
		}

		public bool InStoreTutorial()
		{
			// The store tutorial has two phases after its location is done: this one while the
			// store unit can't yet be summoned, and InStoreTutorialCollectDwarf once it can; both
			// end when the unit is unlocked.
			return StoreTutorialLocationCompleted() && !ThirdUnitUnlocked() && !ThirdUnitCanBeUnlocked();
		}

		public UnitType GetStoreTutorialCollectionUnit()
		{
			return universe.unlocks.storeUnlockedUnit;
		}

		public bool InStoreTutorialCollectDwarf()
		{
			return StoreTutorialLocationCompleted() && !ThirdUnitUnlocked() && ThirdUnitCanBeUnlocked();
		}

		private bool ThirdUnitCanBeUnlocked()
		{
			return userProgression.unitProgression.CanSummonUnit(GetStoreTutorialCollectionUnit());
		}

		public bool StoreTutorialCompleted()
		{
			return ThirdUnitUnlocked();
		}

		public bool ThirdUnitUnlocked()
		{
			return userProgression.unitProgression.HasUnlockedUnit(GetStoreTutorialCollectionUnit());
		}

		public bool HasSlottedThirdUnit()
		{
			// The third unit is detected by any unit occupying the GREEN element slot of the
			// lineup, not by the store unit's identity.
			return userProgression.unitProgression.GetUnitInLineup(GameLogic.Board.Unit.UnitElement.GREEN) != null;
		}

		public bool SlotThirdUnit()
		{
			// True in the window after the store unit is unlocked and before anything fills the
			// green slot.
			return  ThirdUnitUnlocked() && !HasSlottedThirdUnit();
		}

		public bool DailyRewardsUnlocked()
		{
			// Daily rewards stay locked until the tutorial quest has been claimed at least once.
			return DailyQuestTutorialCompleted();
		}

		public bool DailyQuestTutorialStart()
		{
			bool startTutorial = false;
			// Only considered while the tutorial quest is in the active quest buffer; otherwise
			// the result stays false.
			if (userProgression.questProgression.GetActiveQuestsInBuffer().Contains(universe.unlocks.dailyQuestTutorialQuest))
			{
				var questProgress =  userProgression.questProgression.GetQuestProgress(universe.unlocks.dailyQuestTutorialQuest.id);

				// Starts when not yet marked started and the quest was never claimed; a missing
				// progress entry counts as unclaimed.
				startTutorial = !ftueProgressionData.dailyQuestTutorialStarted &&
					(questProgress == null || !questProgress.claimedOnce);
			}
			return startTutorial;
		}

		private bool DailyQuestTutorialCompleted()
		{
			if (universe.unlocks.dailyQuestTutorialQuest != null)
			{
				var questProgress = userProgression.questProgression.GetQuestProgress(universe.unlocks.dailyQuestTutorialQuest.id);
				// A missing progress entry, or no configured tutorial quest, counts as not
				// completed.
				if (questProgress != null)
					return questProgress.claimedOnce;
			}
			return false;
		}

		public void SetCollectionTutorialCompleted()
		{
			// The guard skips the save when the flag is already set, so repeated calls cost
			// nothing.
			if (!ftueProgressionData.collectionTutorial)
			{
				ftueProgressionData.collectionTutorial = true;
				userProgression.userProgressionData.Save();
			}
		}

		public void SetDailyQuestTutorialStarted()
		{
			if (!ftueProgressionData.dailyQuestTutorialStarted)
			{
				ftueProgressionData.dailyQuestTutorialStarted = true;
				userProgression.userProgressionData.Save();
			}
		}

		public bool DailyQuestTutorialClaimTime()
		{
			if (universe.unlocks.dailyQuestTutorialQuest != null)
			{

				// Claim time means the quest is active, not yet claimed once, and started with
				// every objective completed.
				return userProgression.questProgression.GetActiveQuestsInBuffer().Contains(universe.unlocks.dailyQuestTutorialQuest) &&
					!DailyQuestTutorialCompleted() &&
					userProgression.questProgression.IsQuestStartedAndObjectivesCompleted(universe.unlocks.dailyQuestTutorialQuest);
			}
			return false;
		}







		public bool HeroSpellEquipTutorial()
		{

			// Once the shown flag is set this never returns true again; it is also false while the
			// weapon slot holds a non-empty item id.
			if (CheckFtueProgressFlag(FtueProgressionData.Flags.HeroSpellEquipTutorialShown)) return false;

			var equipment = userProgression.heroProgression.GetHeroProgress().equipment;

			if (equipment.ContainsKey(Content.EquipmentSlot.Weapon) && !string.IsNullOrEmpty(equipment[Content.EquipmentSlot.Weapon]))
			{
				return false;
			}


			// Otherwise the first owned item with a count above zero that CanEquip accepts for the
			// weapon slot, including its level requirement, makes this true.
			foreach (KeyValuePair<string, int> item in userProgression.itemProgression.GetAllItems())
			{
				var itemInstance = itemDatabase.GetItem(item.Key);
				if (item.Value > 0 && userProgression.heroProgression.CanEquip(itemInstance, Content.EquipmentSlot.Weapon))
				{
					return true;
				}
			}

			return false;

		}

		public bool RepeatBasicSkillsTutorial()
		{
			var trigger = universe.standardLocations.triggerRepeatBasicSkillsLocation;
			var nextLocation = universe.GetNextLocation(trigger);
			// Shown after the trigger location is beaten once on Easy, until the played flag is
			// set or the following location is beaten on Easy.
			return userProgression.locationProgression.HasCompletedOnce(trigger, Difficulty.Easy) && 
			!CheckFtueProgressFlag(FtueProgressionData.Flags.RepeatBasicSkillsPlayed) && 
			!userProgression.locationProgression.HasCompletedOnce(nextLocation, Difficulty.Easy);
		}

		public bool ShowFirstBonusLevelTutorial()
		{
			// Once the flag is set this stays false; before that it is true while the dwarven
			// dwellings location is reached and its timed state is NotStarted.
			if (!CheckFtueProgressFlag(FtueProgressionData.Flags.CrystalCavernsReached))
			{
				var locationStateResolver = userProgression.locationStateResolver;
				var location = universe.standardLocations.dwarvenDwellingsLocation;
				var state = locationStateResolver.GetLocationState(location);
				var stateAfterCompletion = locationStateResolver.GetLocationState(location);
				if (state.reached && stateAfterCompletion.timedLocationState == LocationStateResolver.LocationState.TimedLocationState.NotStarted)
					return true;
			}
			return false;
		}

		public void SetFirstBonusLevelTutorialShown()
		{
			SetFtueProgressFlag(FtueProgressionData.Flags.CrystalCavernsReached);
		}

		public bool HasCompletedOneHeroicLevel()
		{
			return userProgression.locationProgression.HasCompletedOneHeroicLevel();
		}

		public bool ShowPlayHeroicTutorial()
		{
			// Any completed heroic level ends this for good; before that it shows until the played
			// flag is set, provided the heroic tutorial location could be started on Medium.
			if (HasCompletedOneHeroicLevel())
				return false;
			if (!CheckFtueProgressFlag(FtueProgressionData.Flags.HeroicLevelPlayed) &&
			userProgression.locationProgression.WillBeAbleToStartLocation(universe.standardLocations.heroicTutorialLocation, Difficulty.Medium))
			{
				return true;
			}
			return false;
		}

		public void SetPlayHeroicTutorialShown()
		{
			SetFtueProgressFlag(FtueProgressionData.Flags.HeroicLevelPlayed);
		}

		public bool HasRaidedOneLevel()
		{
			return userProgression.locationProgression.HasRaidedAnyLevel();
		}

		public bool ShowRaidTutorial(out Location location)
		{
			location = null;
			// Requires the heroic flag to be set first; having raided any level or the shown flag
			// ends it.
			if (HasRaidedOneLevel() || CheckFtueProgressFlag(FtueProgressionData.Flags.RaidTutorialShown) || !CheckFtueProgressFlag(FtueProgressionData.Flags.HeroicLevelPlayed))
				return false;

			var locationStateResolver = userProgression.locationStateResolver;
			var locations = universe.locations;
			// Scans universe locations in list order, skipping dev ones unless settings enable
			// them, and returns the first with raid unlocked that can start on Medium; location
			// stays null whenever false is returned.
			for (int i = 0; i < locations.Count; i++)
			{
				if (!locations[i].dev || settings.IsDevLocationsEnabled())
				{
					var raidLocationState = locationStateResolver.GetLocationState(locations[i]);
					if (raidLocationState.raidUnlocked && userProgression.locationProgression.WillBeAbleToStartLocation(locations[i], Difficulty.Medium))
					{
						location = locations[i];
						return true;
					}
				}
			}
			return false;
		}

		public void SetRaidTutorialShown()
		{
			SetFtueProgressFlag(FtueProgressionData.Flags.RaidTutorialShown);
		}

		public void SetNavigateBackToMap(bool backToMap)
		{
			this.backToMap = backToMap;
		}

		/// <summary>
		/// Checks to see if we're navigating back to the map
		/// </summary>
		public bool BackToMap() {
			return backToMap;
		}

		public void SetFtueProgressFlag(FtueProgressionData.Flags flag)
		{
			// Writes into the record cached at construction, then saves all user progression data.
			ftueProgressionData.SetFlag(flag);
			userProgression.userProgressionData.Save();
		}

		public bool CheckFtueProgressFlag(FtueProgressionData.Flags flag)
		{
			// Reads through GetFtueProgress rather than the cached field.
			return GetFtueProgress().CheckFlag(flag);
		}

		public FtueProgressionData GetFtueProgress()
		{
			return userProgression.userProgressionData.GetFtueProgress();
		}

        public bool LevelUpTutorial()
        {
			// Player levels up to and including 2 count as level-up tutorial time.
			return userProgression.heroProgression.GetPlayerLevel() <= 2;
        }

        public int ShowNextLocationMarkerTutorial()
        {
			// Returns a stage code: 1 until the second location is beaten on Easy, 2 until the
			// stop location is beaten on Easy, and -1 once both are.
			if (!userProgression.locationProgression.HasCompletedOnce(universe.standardLocations.secondLocation, Difficulty.Easy))
			{
				return 1;
			} else if(!userProgression.locationProgression.HasCompletedOnce(universe.standardLocations.locationMarkerTutorialStopLocation, Difficulty.Easy))
			{
				//Show the next location marker tutorial
				return 2;
			}
			return -1;
        }

        public bool FollowDragon()
        {
			var firstLocationDone = userProgression.locationProgression.HasCompletedOnce(universe.standardLocations.firstLocation, Difficulty.Easy);
			var secondLocationDone = userProgression.locationProgression.HasCompletedOnce(universe.standardLocations.secondLocation, Difficulty.Easy);
			var followedDragonOnMap = ftueProgressionData.CheckFlag(FtueProgressionData.Flags.FollowedDragonOnMap);
			// True only after the first location and before the second is beaten, both on Easy,
			// and only until the follow flag is set.
			return firstLocationDone && !secondLocationDone && !followedDragonOnMap;
        }
    }
}
