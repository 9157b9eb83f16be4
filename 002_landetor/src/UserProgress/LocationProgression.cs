/*
 * Tracks a player's runs through game locations and updates progress data, energy, crusade
 * stamina, hero rating and loot. StartLocation builds a snapshot of the hero and one unit per
 * element, then TryStartLocation checks stamina, spends energy and starts either online through
 * the game event service or offline with local seeds. The public CompleteLocation hands off to a
 * private overload that marks completion and sends the complete or fail event, then derives loot
 * from the returned reward seed. State lives in the shared UserProgressionData, and ignoreSave
 * lets callbacks that run mid-method skip saving because the method saves once at its end.
 */
using System;
using System.Collections.Generic;
using landetor.Assets.Source.Client.Response;
using Newtonsoft.Json;
using TeltaRex.Client;
using TeltaRex.Client.API.DataTypes;
using TeltaRex.Core;
using TeltaRex.Core.Logging;
using landetor.Client.DTO.Events.GameEvents.Request;
using landetor.Client.Data;
using landetor.Client.DTO.Events.GameEvents.Request;
using landetor.Client.DTO.Events.GameEvents.Response;
using landetor.Client.Response;
using landetor.Client.Services;
using landetor.Game;
using landetor.GameLogic.Data;
using landetor.Menu;
using landetor.Scripts;
using landetor.UserProgress.Data;
using landetor.Content;
using landetor.GameLogic;
using landetor.Game.Loot;
using landetor.GameLogic.Board.Unit;
using UnityEngine;
using UnitData = landetor.Client.Data.UnitData;

namespace landetor.UserProgress
{
	public class LocationProgression
	{
		private readonly UserProgression userProgression;
		private readonly UserProgressionData userProgressionData;
		private readonly Universe universe;
		private readonly GameEventService gameEventService;
		private readonly FtueTrackingService ftueTrackingService;
		private readonly OnlineResolver onlineResolver;
		private readonly Settings settings;
		private readonly ItemDatabase itemDatabase;

		/// <summary>
		/// Signature of the event raised when a run ends; victory is false for a failed run.
		/// </summary>
		public delegate void OnLocationCompleted (Location location, Difficulty difficulty, bool victory);

		static OnLocationCompleted rw;

		/// <summary>
		/// Starts with an empty handler so the event can be invoked without a null check even when
		/// nothing has subscribed.
		/// </summary>
		public event OnLocationCompleted onLocationCompleted = delegate
        {

        };

		/// <summary>
		/// While true, callbacks fired during TryStartLocation or the public CompleteLocation skip
		/// their own Save, because those methods call Save once after the callbacks and then set
		/// this back to false. Callbacks that arrive later, after the reset, save for themselves.
		/// </summary>
		bool ignoreSave = true;

		public LocationProgression(UserProgression userProgression, UserProgressionData userProgressionData,
			Universe universe, GameEventService gameEventService, FtueTrackingService ftueTrackingService, BuildSettings buildSettings,
			Settings settings, ItemDatabase itemDatabase)
		{
			this.userProgression = userProgression;
			this.userProgressionData = userProgressionData;
			this.universe = universe;
			this.gameEventService = gameEventService;
			this.ftueTrackingService = ftueTrackingService;
			this.settings = settings;
			this.itemDatabase = itemDatabase;
			onlineResolver = new OnlineResolver(buildSettings);
		}

		/// <summary>
		/// Crusade stamina each unit pays to start a crusade location and gets back if an online
		/// start fails.
		/// </summary>
		private static readonly int staminaCost = 1;

		/// <summary>
		/// Cheat path that starts a location and, once the start succeeds, completes it as a
		/// victory with no kills. The cheat flag sends both steps down the offline branch. Loot,
		/// rating and experience are then applied locally, and only for locations that have an
		/// experiment level.
		/// </summary>
		public void Cheat_SetLocationStartedAndCompleted(Location location, Difficulty difficulty, GameEventService.StartLocationCompleted locationStartedCallback = null, GameEventService.CompleteLocationCompleted locationCompletedCallback = null)
		{
			userProgression.experimentsProgression.AssignToGroupIfLocationIsInExperiment(location);

			// cheat and ignore limits
			if (!userProgression.energyProgression.CanSpendEnergy(location.GetEnergyCost((int) difficulty), TimeManager.CurrentClientTimeUtc()))
			{
				userProgression.energyProgression.Cheat_Energy(35);
			}
			
			var lootSeed = SeedGenerator.GetSeed();
			// Both flags are read before the start and completion run, because completion marks
			// the location completed and would flip them.
			var completedOnceOnDifficulty = userProgression.locationProgression.HasCompletedOnce(location, difficulty);
			var wasCompletedBefore = userProgressionData.IsLocationCompletedOnce(location.id);
			// The decider is built from the same seed that is passed to CompleteLocation, so the
			// loot added locally matches the seed that is reported.
			var lootDecider = new LevelLootDecider(location.GetReward(difficulty), completedOnceOnDifficulty, lootSeed);

			StartLocation(location, null, difficulty, (startLocationResponse, failure) =>
			{
				if (DelegateHelper.IsValidCallback(locationStartedCallback))
				{
					locationStartedCallback(startLocationResponse, failure);
				}

				if (failure == null)
				{
					onLocationCompleted(location, difficulty, true);
					CompleteLocation(location, true, difficulty, new List<EnemyKilledData>(), null, lootSeed, startLocationResponse.gameRoundId, (completeLocationResponse, completeLocationFailure) =>
					{
						if (completeLocationFailure == null)
						{
							var experimentLevel = location.GetExperimentLevel();
							if (experimentLevel != null)
							{
								userProgression.itemProgression.AddLootLocally(lootDecider.GetLevelLoot().everything, "Cheat_SetLocationStartedAndCompleted", true);
								
								var crusadeTier = location.crusade ? userProgression.heroProgression.GetHeroProgress().crusadeTier : 0;
								var locationPower = location.GetEncounterPower(difficulty, universe, crusadeTier, userProgression.heroProgression.GetPlayerLevel());
								// Rating moves halfway toward the encounter power and never drops:
								// with power 120 and rating 100 it gains (int)(20 * 0.5) = 10,
								// while with power 80 it gains max(-20, 0) * 0.5 = 0.
								userProgression.heroProgression.GetHeroProgress().rating +=
									(int)(Math.Max(locationPower - userProgression.heroProgression.GetHeroProgress().rating, 0) * 0.5f);
								
								if (!wasCompletedBefore)
								{
									ftueTrackingService.TrackCompleteLocation(location.id, (int) difficulty);
									userProgression.locationProgression.GetLocationProgress(location).firstTimeCompletedJustNow = true;
									userProgression.heroProgression.ChangeExperienceLocally(experimentLevel.GetReward((int) difficulty).firstTimeLootReward.xp, true);
								}
								userProgression.heroProgression.ChangeExperienceLocally(experimentLevel.GetReward((int) difficulty).lootReward.xp, true);
							}
						}

						if (DelegateHelper.IsValidCallback(locationCompletedCallback))
						{
							locationCompletedCallback(completeLocationResponse, completeLocationFailure);
						}
					}, null, true);
				}
				else
				{
					SPLogger.LogWarning("Start location failed, with failure type: " + failure.failureType);
				}
			}, true);
		}

		/// <summary>
		/// Cheat that completes the current location as a victory and then starts the next one. The
		/// next start only runs after the completion reports no failure. A failure is only logged,
		/// and the start callback is not called.
		/// </summary>
		public void Cheat_CompleteLevelAndStartNext(string completeLocationId, string nextLocationId, Difficulty difficulty, string currentLocationGameRoundId, GameEventService.StartLocationCompleted startLocationCallback = null)
		{
			var lootSeed = SeedGenerator.GetSeed();
			var completeLocation = universe.GetLocation(completeLocationId);
			var nextLocation = universe.GetLocation(nextLocationId);

			userProgression.experimentsProgression.AssignToGroupIfLocationIsInExperiment(nextLocation);
			
			if (string.IsNullOrEmpty(currentLocationGameRoundId))
			{
				// First time (we dont have a game round since we havent played before) just start next level (there will be no loot reward since its first time completed)
				StartLocation(nextLocation, null, difficulty, startLocationCallback, true);
				return;
			}
			
			CompleteLocation(completeLocation, true, difficulty, new List<EnemyKilledData>(), null, lootSeed, currentLocationGameRoundId, (completeLocationResponse, failure) =>
			{
				if (failure == null)
				{
					StartLocation(nextLocation, null, difficulty, startLocationCallback, true);
				}
				else
				{
					SPLogger.LogWarning("Complete location location failed, with failure type: " + failure.failureType);
				}
			}, null, true);
		}

		// raidable levels can be started before having completed them once, dealing less damage to the player
		// it is important to consider this when fetching a location's progress vs starting the location
		private void ReturnRaidableLocationAttempt(Location location, Difficulty difficulty)
		{
			var locationProgress = GetLocationProgress(location);
			if (IsRaidable(location, difficulty) && userProgression.raidProgression.UpdateRaidState(locationProgress, TimeManager.ServerTimeUtc()) && locationProgress.raidState.numRaids > 0)
			{
				locationProgress.raidState.numRaids--;
			}
		}

		/// <summary>
		/// Handles the end of a normal run. The completion flags are captured before the private
		/// overload marks the location completed. On a win, the kill loot, the level loot seeded
		/// from the response's rewardSeed and the loot from every chest dropped by killed units are
		/// added together. On a loss, only the kill loot is added.
		/// </summary>
		public void CompleteLocation(Location location, bool victory, Difficulty difficulty, LevelPlayData levelPlayData, LootResult enemiesKilledLoot, List<EnemyKilledData> enemiesKilled, int xpGained, string gameRoundId, GameEventService.CompleteLocationCompleted onCompleteLocationCompleted)
		{
			onLocationCompleted(location, difficulty, victory);

			int rewardSeed = SeedGenerator.GetSeed();
			var wasCompletedBefore = userProgressionData.IsLocationCompletedOnce(location.id);
			var wasCompletedBeforeOnDifficulty = HasCompletedOnce(location, difficulty);
			
			if (!victory)
			{
				// Called before the completion is sent, so a lost raid does not use up an attempt.
				ReturnRaidableLocationAttempt(location, difficulty);
			}

			ignoreSave = true;
			CompleteLocation(location, victory, difficulty, enemiesKilled, levelPlayData, rewardSeed, gameRoundId, (completeLocationResponse, failure) =>
			{
				if (failure == null)
				{
					var locationReward = location.GetReward(difficulty);
					// The seed comes from the response: the server's seed when playing online, or
					// rewardSeed echoed back by the offline branch. Both level loot and chest loot
					// therefore follow from that one seed.
					var levelLootDecider = new LevelLootDecider(locationReward, wasCompletedBeforeOnDifficulty, completeLocationResponse.rewardSeed);
					var levelLoot = levelLootDecider.GetLevelLoot();
					var chests = new List<Chest>();
					for (int count = 0; count < enemiesKilled.Count; count++)
					{
						var enemyKilled = enemiesKilled[count];
						// Only killed units whose dropsChest evaluates true add a chest, and one
						// chest is added per such kill.
						if (enemyKilled.unit.dropsChest)
						{
							chests.Add(enemyKilled.unit.dropsChest);
						}
					}
					var calculator = new LootCalculator(completeLocationResponse.rewardSeed);
					var chestLoot = calculator.GenerateLoot(chests);
					userProgression.itemProgression.AddLootLocally(enemiesKilledLoot, "CompleteLocation, enemies killed");
					userProgression.itemProgression.AddLootLocally(levelLoot.everything, "CompleteLocation, all level loot");
					userProgression.itemProgression.AddLootLocally(chestLoot.everything, "CompleteLocation, extra chests loot");
					userProgression.rewardInboxProgression.AddDelayedLoot(levelLoot, chestLoot.chests);

					if (DelegateHelper.IsValidCallback(onCompleteLocationCompleted))
					{
						onCompleteLocationCompleted(completeLocationResponse, null);
					}

					if (!ignoreSave)
					{
						userProgressionData.Save();
					}
				}
				else
				{
					if (DelegateHelper.IsValidCallback(onCompleteLocationCompleted))
					{
						onCompleteLocationCompleted(null, failure);
					}
				}
			}, delegate(GameEventFailure failure)
			{
				if (failure == null)
				{
					userProgression.itemProgression.AddLootLocally(enemiesKilledLoot, "FailLocation, enemies killed");
					userProgressionData.Save();
				}
			});

			if (victory)
			{
				// Uses the value read before completion. Reading it now would already see the
				// location as completed.
				if (!wasCompletedBefore)
				{
					ftueTrackingService.TrackCompleteLocation(location.id, (int) difficulty);
					userProgression.locationProgression.GetLocationProgress(location).firstTimeCompletedJustNow = true;
				}
				userProgression.heroProgression.ChangeExperienceLocally(xpGained);
				var crusadeTier = location.crusade ? userProgression.heroProgression.GetHeroProgress().crusadeTier : 0;
				var locationPower = location.GetEncounterPower(difficulty, universe, crusadeTier, userProgression.heroProgression.GetPlayerLevel());
				// Same halfway-to-power rating bump as the cheat path; crusade locations feed the
				// current crusade tier into the power.
				userProgression.heroProgression.GetHeroProgress().rating += (int) (Math.Max(locationPower - userProgression.heroProgression.GetHeroProgress().rating, 0) * 0.5f);
			}
			
			userProgressionData.Save();
			ignoreSave = false;
		}

		/// <summary>
		/// Shared completion step. On a win it marks the location completed with the current
		/// experiment level version, or -1 for cheats; a non-cheat win requires GetExperimentLevel
		/// to be non-null. It sends a complete or a fail event. A loss calls
		/// failLocationCompletedCallback without a validity check, so a caller passing victory
		/// false must supply it.
		/// </summary>
		private void CompleteLocation(Location location, bool victory, Difficulty difficulty, List<EnemyKilledData> enemiesKilled, LevelPlayData levelPlayData, int offlineRewardSeed, string gameRoundId, GameEventService.CompleteLocationCompleted completeLocationCompletedCallback, GameEventService.FailLocationCompleted failLocationCompletedCallback, bool cheat = false)
		{
			if (victory)
			{
				var levelVersion = cheat ? -1 : location.GetExperimentLevel().GetCurrentVersion();
				userProgressionData.SetLocationCompleted(location, difficulty, levelVersion, save: false);
			}

			var reward = location.GetReward(difficulty);
			if (victory)
			{
				// Rewards flagged requiresOnline wait for the server's response, which supplies
				// the reward seed. Every other win, including every cheat, reports the locally
				// generated seed at once.
				if (reward.requiresOnline && !cheat)
				{
					gameEventService.CompleteLocation(location.id, levelPlayData, enemiesKilled, null, cheat, gameRoundId, (completeLocationResponse, failure) =>
					{
						if (DelegateHelper.IsValidCallback(completeLocationCompletedCallback))
						{
							if (failure == null)
							{
								completeLocationCompletedCallback(completeLocationResponse, null);
							}
							else
							{
								completeLocationCompletedCallback(null, failure);
							}
						}
					});
				}
				else
				{
					gameEventService.CompleteLocation(location.id, levelPlayData, enemiesKilled, offlineRewardSeed, cheat, gameRoundId);//this is to push the events needed when offline
					if (DelegateHelper.IsValidCallback(completeLocationCompletedCallback))
					{
						// Wraps the local seed in a response so callers can read rewardSeed the
						// same way in both branches.
						completeLocationCompletedCallback(new CompleteLocationResponse(offlineRewardSeed), null);
					}
				}
			}
			else
			{
				gameEventService.FailLocation(location.id, levelPlayData, enemiesKilled, gameRoundId);
				failLocationCompletedCallback(null);
			}
		}

		/// <summary>
		/// Sends the dungeon start event for this location without a completion callback.
		/// </summary>
		public void StartPug(Location location)
		{
			gameEventService.StartDungeon(location.id, null);
		}

		/// <summary>
		/// Finishing a crusade dungeon raises the hero's crusade tier, which raises encounter power
		/// in later rating bumps, and refills every unit's crusade stamina.
		/// </summary>
		public void CompleteDungeon(Location dungeonLocation)
		{
			if (dungeonLocation.crusade)
			{
				userProgression.heroProgression.GetHeroProgress().crusadeTier++;
				ResetCrusadeStamina();
			}
		}

		/// <summary>
		/// A null location or missing progress counts as not completed; the difficulty defaults to
		/// Easy.
		/// </summary>
		public bool HasCompletedOnce(Location location, Difficulty atDifficulty = Difficulty.Easy)
		{
			if (location == null)
			{
				return false;
			}

			var locationProgress = userProgressionData.GetLocationProgress(location.id);
			if (locationProgress != null)
			{
				return locationProgress.HasCompletedOnce(atDifficulty);
			}
			return false;
		}

		public bool HasRaidedOnce(Location location)
		{
			var locationProgress = userProgressionData.GetLocationProgress(location.id);
			if (locationProgress != null && locationProgress.raidState != null)
			{
				return locationProgress.raidState.raidedOnce;
			}
			return false;
		}


		/// <summary>
		/// Every difficulty above Easy can be raided.
		/// </summary>
		public static bool IsRaidableDifficulty(Difficulty atDifficulty)
		{
			return atDifficulty > Difficulty.Easy;
		}

		/// <summary>
		/// A location can be raided on a difficulty only after it has been completed once on that
		/// same difficulty.
		/// </summary>
		public bool IsRaidable(Location location, Difficulty atDifficulty)
		{
			if (!IsRaidableDifficulty(atDifficulty))
			{
				return false;
			}
			return HasCompletedOnce(location, atDifficulty);
		}

		/// <summary>
		/// Returns the first unit in list order with the given element, or null when none matches
		/// or the list is null.
		/// </summary>
		private static landetor.Game.UnitType GetUnitOfElement(List<landetor.Game.UnitType> units, landetor.GameLogic.Board.Unit.UnitElement element)
		{
			if (units != null)
			{
				for (int i = 0; i < units.Count; i++)
				{
					var unitType = units[i];
					if (unitType.data.element == element)
					{
						return unitType;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Builds the start snapshot for one unit from its rank and filled rune slots; a unit with
		/// no progress or no slots gets an empty slot list.
		/// </summary>
		private UnitData GetUnitData(landetor.Game.UnitType unitType)
		{
			if (unitType == null)
			{
				return null;
			}

			var unitProgress = userProgression.unitProgression.GetUnitProgress(unitType.data.id);
			var unitRank = UnitProgression.GetUnitRank(unitType, unitProgress);
			var runeSlots = unitProgress != null && unitProgress.filledRuneSlots != null ? unitProgress.filledRuneSlots : new List<int>();

			return new UnitData(unitType.data.id, unitRank, runeSlots);
		}

		/// <summary>
		/// Starting point for a normal run: generates a game round id, builds the hero and unit
		/// snapshot, and passes both to TryStartLocation. Returns false when that refuses the
		/// start. Start tracking is only sent the first time a location is started, judged from
		/// progress read before the attempt.
		/// </summary>
		public bool StartLocation(Location location, List<landetor.Game.UnitType> playerUnits, Difficulty difficulty, GameEventService.StartLocationCompleted onStartLocationCompleted, bool cheat = false)
		{
			var gameRoundId = IdGenerator.GenerateId();
			var locationProgress = userProgressionData.GetLocationProgress(location.id);
			var wasStartedBefore = locationProgress != null && locationProgress.started;

			// Each element slot gets at most one unit; with a null playerUnits every slot is null
			// and the snapshot carries no units.
			var unitRed = GetUnitOfElement(playerUnits, landetor.GameLogic.Board.Unit.UnitElement.RED);
			var unitGreen = GetUnitOfElement(playerUnits, landetor.GameLogic.Board.Unit.UnitElement.GREEN);
			var unitYellow = GetUnitOfElement(playerUnits, landetor.GameLogic.Board.Unit.UnitElement.YELLOW);
			var unitPurple = GetUnitOfElement(playerUnits, landetor.GameLogic.Board.Unit.UnitElement.PURPLE);
			var heroStats = userProgression.heroProgression.GetHeroStats();
			// Equipment is added to the stats before the snapshot is taken, so the reported level
			// and health include it.
			heroStats.AddAllEquipment(userProgression, itemDatabase);
			var startLocationInfo = new StartLocationInfo(
				heroStats.level,
				heroStats.health,
				GetUnitData(unitRed),
				GetUnitData(unitGreen),
				GetUnitData(unitYellow),
				GetUnitData(unitPurple)
			);

			if (!TryStartLocation(location, playerUnits, difficulty, gameRoundId, startLocationInfo, onStartLocationCompleted, cheat))
			{
				return false;
			}

			if (!wasStartedBefore)
			{
				// Skipped when the offline branch of TryStartLocation has just set the started
				// flag, because wasStartedBefore was read beforehand.
				ftueTrackingService.TrackStartLocation(location.id, (int) difficulty);
			}

			return true;
		}

		public bool IsLocationUnlocked(Location location)
		{
			return userProgressionData.IsUnlocked(location);
		}

		public bool IsLocationCompleted(string locationId)
		{
			return userProgressionData.IsLocationCompleted(locationId);
		}

		public bool IsLocationCompletedOnce(Location location)
		{
			return userProgressionData.IsLocationCompletedOnce(location.id);
		}

		public bool IsLocationStartedBefore(Location location)
		{
			var locationProgress = userProgressionData.GetLocationProgress(location.id);
			return locationProgress != null ? locationProgress.started : false;
		}

		public Location GetLastPlayedLocation()
		{
			// If the stored id does not resolve to a location, the universe's first standard
			// location is returned instead, so callers never receive null from here.
			var location = universe.GetLocation(userProgressionData.latestPlayedLocation);
			if (location == null)
			{
				return universe.standardLocations.firstLocation;
			}
			return location;
		}

		/// <summary>
		/// Refills one unit's crusade stamina to the universe-wide amount; a null unit progress is
		/// ignored.
		/// </summary>
		public void SetCrusadeStamina(UserProgressionData.UnitProgress unitProgress)
		{
			if (unitProgress != null)
			{
				unitProgress.crusadeStamina = universe.crusadeStamina;
			}
		}

		/// <summary>
		/// Refills stamina for every unit in the progress data and then saves once.
		/// </summary>
		public void ResetCrusadeStamina()
		{
			var units = userProgressionData.units;
			foreach (var data in units)
			{
				SetCrusadeStamina(data.Value);
			}
			userProgressionData.Save();
		}

		/// <summary>
		/// Non-crusade locations and a null unit list always pass. Otherwise every unit needs
		/// progress with at least staminaCost stamina, and one unit without progress fails the
		/// check.
		/// </summary>
		public bool HasStamina(Location location, List<landetor.Game.UnitType> units)
		{
			if (!location.crusade || units == null)
			{
				return true;
			}

			foreach (var unitType in units)
			{
				var unitProgress = userProgressionData.GetUnitProgress(unitType.data.id);
				if (unitProgress == null || unitProgress.crusadeStamina < staminaCost)
				{
					return false;
				}
			}

			return true;
		}

		/// <summary>
		/// Takes staminaCost from each listed unit on a crusade location; HasStamina is checked
		/// first in TryStartLocation, so every unit here has progress.
		/// </summary>
		private void ConsumeStamina(Location location, List<landetor.Game.UnitType> units)
		{
			if (!location.crusade || units == null)
			{
				return;
			}

			for (int i = 0; i < units.Count; i++)
			{
				var unitType = units[i];
				var unitProgress = userProgressionData.GetUnitProgress(unitType.data.id);
				unitProgress.crusadeStamina -= staminaCost;
			}
		}

		/// <summary>
		/// Reverses ConsumeStamina unit for unit after a failed online start.
		/// </summary>
		private void ReturnStamina(Location location, List<landetor.Game.UnitType> units)
		{
			if (!location.crusade || units == null)
			{
				return;
			}

			foreach (var unitType in units)
			{
				var unitProgress = userProgressionData.GetUnitProgress(unitType.data.id);
				unitProgress.crusadeStamina += staminaCost;
			}
		}

		public void ResetDungeon(Location dungeonLocation)
		{
			if (dungeonLocation != null)
			{
			}
		}

		/// <summary>
		/// Cheat runs always play offline, whatever the resolver decides.
		/// </summary>
		public bool ShouldPlayOnline(Location location, Difficulty difficulty, bool cheat)
		{
			return onlineResolver.ShouldPlayOnline(location, difficulty) && !cheat;
		}

		/// <summary>
		/// Checks stamina, spends energy and stamina, and starts the location either online or
		/// offline. Seeds are generated locally only offline, because online they come from the
		/// server. An online failure refunds the energy and stamina spent here.
		/// </summary>
		private bool TryStartLocation(Location location, List<landetor.Game.UnitType> playerUnits, Difficulty difficulty, string gameRoundId, StartLocationInfo startLocationInfo, GameEventService.StartLocationCompleted startLocationCompletedCallback, bool cheat = false)
		{
			if (!HasStamina(location, playerUnits))
			{
				return false;
			}

			var serverNow = TimeManager.ServerTimeUtc();
			var clientNow = TimeManager.CurrentClientTimeUtc();

			if (!userProgression.energyProgression.SpendEnergy(location.GetEnergyCost((int) difficulty), clientNow))
			{
				// In cheat mode, energy is topped up and spent again rather than refusing the
				// start.
				if (settings.IsCheatMode())
				{
					userProgression.energyProgression.Cheat_Energy(35);
					userProgression.energyProgression.SpendEnergy(location.GetEnergyCost((int) difficulty), clientNow);
				}
				else if (DelegateHelper.IsValidCallback(startLocationCompletedCallback))
				{
					startLocationCompletedCallback(null, new GameEventFailure("NOT_ENOUGH_ENERGY", null));
					return false;
				}
			}
			ignoreSave = true;
			ConsumeStamina(location, playerUnits);

			int? unityRandomSeed = null;
			int? webBaseRandomSeed = null;
			var playOnline = ShouldPlayOnline(location, difficulty, cheat);
			if (!playOnline)
			{
				unityRandomSeed = SeedGenerator.GetSeed();
				webBaseRandomSeed = SeedGenerator.GetSeed();
			}

			var experimentLevel = location.GetExperimentLevel();
			var levelVersion = cheat || experimentLevel == null ? -1 : experimentLevel.GetCurrentVersion();
			// The experiment level id is sent with spaces removed, and as an empty string when
			// there is no experiment level.
			var levelId = (experimentLevel != null ? location.GetExperimentLevel().data.id : string.Empty).Replace(" ", string.Empty);
			var isTrainingLevel = experimentLevel != null && location.GetExperimentLevel().data.trainingLevel;
			if (playOnline)
			{
				gameEventService.StartLocation(location.id, levelId, difficulty, levelVersion, cheat, gameRoundId, unityRandomSeed, webBaseRandomSeed, playOnline, ToStartLocationInfoDto(startLocationInfo), (startLocationResponse, failure) =>
				{		
					if (failure != null)
					{
						userProgression.energyProgression.AddEnergy(location.GetEnergyCost((int) difficulty), clientNow);
						ReturnStamina(location, playerUnits);
						if (!ignoreSave)
						{
							userProgressionData.Save();
						}
					}
					else
					{
						// After a successful online start, the raid state is copied from the
						// server, with its first-raid time converted to client time. It is cleared
						// when the server sends no raid state.
						var currentLocationProgress = GetOrCreateLocationProgress(location);
						if (startLocationResponse.raidState != null)
						{
							var raidState = currentLocationProgress.raidState;
							if (raidState == null)
							{
								raidState = new LocationProgressionData.RaidState();
								currentLocationProgress.raidState = raidState;
							}
							raidState.numRaids = startLocationResponse.raidState.numRaids;
							raidState.numRestarts = startLocationResponse.raidState.numRestarts;
							raidState.firstRaidedOn = TimeManager.ConvertToClientTime(startLocationResponse.raidState.firstRaidedOn);
						}
						else
						{
							currentLocationProgress.raidState = null;
						}
					}
					
					if (DelegateHelper.IsValidCallback(startLocationCompletedCallback))
					{
						// The location is only marked as started when a valid callback exists and
						// the server accepted the start.
						if (failure == null)
						{
							userProgressionData.StartLocation(location.id, serverNow, isTrainingLevel, levelVersion, save: false);
						}
						startLocationCompletedCallback(startLocationResponse, failure);
					}
					if (!ignoreSave)
					{
						userProgressionData.Save();
					}
				});
			}
			else
			{
				// Offline starts are marked started at once and report a built response with the
				// local seeds; both seeds are set because playOnline is false here.
				userProgressionData.StartLocation(location.id, serverNow, isTrainingLevel, levelVersion, save: false);
				gameEventService.StartLocation(location.id, levelId, difficulty, levelVersion, cheat, gameRoundId, unityRandomSeed, webBaseRandomSeed, playOnline, ToStartLocationInfoDto(startLocationInfo));
				if (DelegateHelper.IsValidCallback(startLocationCompletedCallback))
				{
					var startLocationResponse = new StartLocationResponse(new StartGameSeeds(unityRandomSeed.Value, webBaseRandomSeed.Value), gameRoundId, null);
					startLocationCompletedCallback(startLocationResponse, null);
				}
			}

			userProgressionData.Save();
			ignoreSave = false;

			return true;
		}

		/// <summary>
		/// Records a location as started and completed on Easy without playing it. Both steps save
		/// right away. Matching start and complete events share one game round id, with offline
		/// seeds and a reward seed of 0.
		/// </summary>
		public void CompleteLocationWithoutLevel(Location location)
		{
			userProgressionData.StartLocation(location.id, TimeManager.CurrentClientTimeUtc(), false, -1, true);
			userProgressionData.SetLocationCompleted(location, Difficulty.Easy, 1, true);

			var gameRoundId = IdGenerator.GenerateId();
			var unityRandomSeed = SeedGenerator.GetSeed();
			var webBaseRandomSeed = SeedGenerator.GetSeed();

			gameEventService.StartLocation(location.id, string.Empty, Difficulty.Easy, -1, false, gameRoundId, unityRandomSeed, webBaseRandomSeed, false);
			gameEventService.CompleteLocation(location.id, null, new List<EnemyKilledData>(), 0, false, gameRoundId);
		}

		/// <summary>
		/// Converts the start snapshot into the event payload; a null snapshot or null unit becomes
		/// null in the payload.
		/// </summary>
		private StartLocationEventData.StartLocationInfoDto ToStartLocationInfoDto(StartLocationInfo startLocationInfo)
		{
			if (startLocationInfo == null)
			{
				return null;
			}

			return new StartLocationEventData.StartLocationInfoDto(
				startLocationInfo.heroLevel,
				startLocationInfo.heroHp,
				ToUnitDataDto(startLocationInfo.unitRed),
				ToUnitDataDto(startLocationInfo.unitGreen),
				ToUnitDataDto(startLocationInfo.unitYellow),
				ToUnitDataDto(startLocationInfo.unitPurple));
		}

		private StartLocationEventData.UnitDataDto ToUnitDataDto(UnitData unitData)
		{
			if (unitData == null)
			{
				return null;
			}
			return new StartLocationEventData.UnitDataDto(unitData.unitId, unitData.unitRank, unitData.slotsFilled);
		}

		public LocationProgressionData GetLocationProgress(Location location)
		{
			return userProgressionData.GetLocationProgress(location.id);
		}

		public LocationProgressionData GetOrCreateLocationProgress(Location location)
		{
			return userProgressionData.GetOrCreateLocationProgress(location.id, true);
		}

		/// <summary>
		/// Saves only when the stored difficulty actually changes.
		/// </summary>
		public void SetSelectedDifficulty(Location location, int difficulty)
		{
			var locationProgress = userProgressionData.GetOrCreateLocationProgress(location.id, false);
			if (locationProgress.lastSelectedDifficulty != difficulty)
			{
				locationProgress.lastSelectedDifficulty = difficulty;
				userProgressionData.Save();
			}
		}

		/// <summary>
		/// Pre-check for the start button: the difficulty must be allowed by the location state,
		/// energy must be available, and the event service must accept the chosen online or offline
		/// mode. At the first step, Easy needs canStart, Medium needs canStartMedium, and Hard
		/// returns false.
		/// </summary>
		public bool WillBeAbleToStartLocation(Location location, Difficulty difficulty)
		{
			var locationState = userProgression.locationStateResolver.GetLocationState(location);

			//all the tiers must be completed to enter the next tiers
			if ((difficulty == Difficulty.Easy && !locationState.canStart) ||
			    (difficulty == Difficulty.Medium && !locationState.canStartMedium) ||
			    (difficulty == Difficulty.Hard))
			{
				return false;
			}

			var energyCost = location.GetEnergyCost((int) difficulty);
			if (!userProgression.energyProgression.CanSpendEnergy(energyCost, TimeManager.ServerTimeUtc()))
			{
				return false;
			}

			if (!userProgression.gameServices.gameEventService.CanStartLocation(!onlineResolver.ShouldPlayOnline(location, difficulty)))
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// Returns true only once: the first call after the end-of-game location is completed sets
		/// the shown flag and saves it.
		/// </summary>
		public bool ShowCompletedLastLocationMessage()
		{
			if (!userProgressionData.shownEndOfGameMessage && IsLocationCompletedOnce(universe.standardLocations.endOfGameLocation))
			{
				userProgressionData.shownEndOfGameMessage = true;
				userProgressionData.Save();
				return true;
			}
			return false;
		}

		public bool HasCompletedOneHeroicLevel()
		{
			return userProgressionData.hasCompleteOneHeroicLevelOnce;
		}

		/// <summary>
		/// Sets the flag in memory only; it is persisted by the next Save on the progress data.
		/// </summary>
		public void SetLocationRaided()
		{
			userProgressionData.hasRaidedAnyLocation = true;
		}

		public bool HasRaidedAnyLevel()
		{
			return userProgressionData.hasRaidedAnyLocation;
		}
	}
}
