/*
 * Runs raids on locations: it checks and spends a raid ticket and energy, saves, then asks the
 * game event service to carry out the raid. On success, the service's seed drives local loot
 * generation, the location's raid state is copied from the response, xp is granted and
 * onLocationRaided fires, which QuestProgression listens to. On failure the ticket and energy are
 * given back. Raid state is tied to the scheduler slot of the first raid: UpdateRaidState clears
 * it once that slot has passed, and a purchased restart resets it.
 */
using System;
using TeltaRex.Client.API.DataTypes;
using TeltaRex.Core;
using TeltaRex.Core.Logging;
using landetor.Client.Services;
using landetor.Content;
using landetor.Game;
using landetor.Game.Loot;
using landetor.UserProgress.Data;

namespace landetor.UserProgress {

	public class RaidProgression {
		public delegate void OnLocationRaided(Location location, Difficulty difficulty);
		/// <summary>
		/// Starts with an empty handler, so it can be raised without a null check.
		/// </summary>
		public event OnLocationRaided onLocationRaided = (a,b) => {};
		public delegate void RaidLocationCallback(int xpGained, GameEventFailure gameEventFailure);

		public enum RaidLocationResult {
			NotEnoughEnergy,
			NotEnoughRaidTickets,
			Ok
		}

		private readonly UserProgression userProgression;
		private readonly Universe universe;
		private readonly GameEventService gameEventService;
		private readonly UserProgressionData userProgressionData;
		private readonly Settings settings;

		public RaidProgression(UserProgression userProgression, UserProgressionData userProgressionData, Universe universe, GameEventService gameEventService, Settings settings) {
			this.userProgression = userProgression;
			this.userProgressionData = userProgressionData;
			this.universe = universe;
			this.gameEventService = gameEventService;
			this.settings = settings;
		}

		/// <summary>
		/// Tickets are checked before energy, so with neither the result is NotEnoughRaidTickets.
		/// Both early failures invoke raidLocationCallback directly, which therefore must not be
		/// null. Ok only means the request was sent; the outcome arrives in the callback.
		/// </summary>
		public RaidLocationResult RaidLocation(Location location, Difficulty difficulty, bool addDelayedLoot, RaidLocationCallback raidLocationCallback) {
			SPLogger.LogDebug("Raiding location: " + location.id);
			DateTime clientNow = TimeManager.CurrentClientTimeUtc();

			Item raidTicketItem = universe.standardItems.raidTicketItem;
			// Each raid needs and consumes one ticket.
			int ticketsPerRaid = 1;
			
			bool hasEnoughTickets = userProgression.itemProgression.GetAmountOf(raidTicketItem.id) >= ticketsPerRaid;
			if (!hasEnoughTickets && !settings.IsCheatMode()) {
				raidLocationCallback(0, new GameEventFailure("TOO_FEW_ITEMS", null));
				return RaidLocationResult.NotEnoughRaidTickets;
			}

			int levelEnergyCost = location.GetEnergyCost((int) difficulty);

			bool hasEnoughEnergy = userProgression.energyProgression.CanSpendEnergy(levelEnergyCost, clientNow);
			if (!hasEnoughEnergy && !settings.IsCheatMode()) {
				raidLocationCallback(0, new GameEventFailure("NOT_ENOUGH_ENERGY", null));
				return RaidLocationResult.NotEnoughEnergy;
			}

			// Cheat mode tops up whatever is missing so the spending below succeeds.
			if (settings.IsCheatMode()) {
				if (!hasEnoughTickets) {
					userProgression.itemProgression.Cheat_AddItem(raidTicketItem.id, ticketsPerRaid);
				}
				if (!hasEnoughEnergy) {
					userProgression.energyProgression.Cheat_Energy(35);
				}

			}

			// The ticket and energy are spent and saved before the request; the failure branch
			// gives them back.
			userProgression.itemProgression.TryConsumeItemLocally(raidTicketItem.id, ticketsPerRaid, false);
			userProgression.energyProgression.SpendEnergy(levelEnergyCost, clientNow);
			userProgressionData.Save();

			gameEventService.RaidLocation(location.id, location.GetExperimentLevel().data.id, difficulty, (response, failure) => {
				var xp = 0;
				if (failure == null) {
					EncounterReward encounterReward = location.GetReward(difficulty);
					LootRewardResult createdLoot = new LevelLootDecider(encounterReward, true, response.rewardSeed).GetLevelLoot();
					userProgression.itemProgression.AddLootLocally(createdLoot.everything, "RaidLocation, all level loot", false);
					
					if (addDelayedLoot) {
						userProgression.rewardInboxProgression.AddDelayedLoot(createdLoot);
					}

					LocationProgressionData locationProgression = userProgression.locationProgression.GetOrCreateLocationProgress(location);
					// Creates the raid state on the first raid; counts and the first raid time
					// come from the server response, with the time converted to client time.
					LocationProgressionData.RaidState raidState = locationProgression.raidState ?? (locationProgression.raidState = new LocationProgressionData.RaidState());
					raidState.numRaids = response.raidState.numRaids;
					raidState.numRestarts = response.raidState.numRestarts;
					raidState.firstRaidedOn = TimeManager.ConvertToClientTime(response.raidState.firstRaidedOn);
					raidState.raidedOnce = true;
					userProgression.locationProgression.SetLocationRaided();
					userProgression.heroProgression.ChangeExperienceLocally(encounterReward.lootReward.xp);
					xp = encounterReward.lootReward.xp;
					userProgressionData.Save();
					
					onLocationRaided(location, difficulty);
				} else {
					userProgression.itemProgression.AddItemLocally(raidTicketItem.id, 1, false);
					userProgression.energyProgression.AddEnergy(location.GetEnergyCost((int) difficulty), clientNow);
					userProgressionData.Save();
				}

				if (DelegateHelper.IsValidCallback(raidLocationCallback)) {
					raidLocationCallback(xp, failure);
				}
			});
			return RaidLocationResult.Ok;
		}

		/// <summary>
		/// Buys the restartRaid product in the pre-game context. Only a successful purchase
		/// restarts the location's raid state, and the callback receives the error flag either way.
		/// </summary>
		public bool RestartRaid(Location location, ProductProgression.OnPurchaseComplete callback) {
			ProductProgression productProgression = userProgression.productProgression;
			Location location1 = location;
			return productProgression.PurchaseProduct(universe.products.restartRaid, ProductProgression.PurchaseContext.PreGame, false, location1, false, error => {
				if (!error) {
					SetRaidRestarted(location);
				}

				if (DelegateHelper.IsValidCallback(callback)) {
					callback(error);
				}
			});
		}

		public UserProgressionData.SchedulerSlot GetLastRaidedSlot(LocationProgressionData locationProgress) {
			// Requires raidState.firstRaidedOn to be set, since .Value throws otherwise.
			return SchedulerFactory.GetSchedulerSlot(universe.raidConfiguration.scheduler, TimeManager.ConvertToServerTime(locationProgress.raidState.firstRaidedOn.Value));
		}

		/// <summary>
		/// True while server time is still inside the slot of the first raid. Once outside it, the
		/// raid state is reset without saving and the result is false. Missing progress, raid state
		/// or first raid time also give false.
		/// </summary>
		public bool UpdateRaidState(LocationProgressionData locationProgress, DateTime serverTime) {
			if (locationProgress != null && locationProgress.raidState != null && locationProgress.raidState.firstRaidedOn != null) {
				UserProgressionData.SchedulerSlot lastRaidedSlot = GetLastRaidedSlot(locationProgress);
				if (lastRaidedSlot.InSlot(serverTime)) {
					return true;
				}

				locationProgress.raidState.Reset();
			}

			return false;
		}

		/// <summary>
		/// Gives 0 when there is no raid state in the current slot, including right after a reset.
		/// </summary>
		public int GetNumRaidsAndUpdateRaidState(LocationProgressionData locationProgress, DateTime serverTime) {
			if (UpdateRaidState(locationProgress, serverTime)) {
				return locationProgress.raidState.numRaids;
			}

			return 0;
		}

		public int GetMaxRaids() {
			return universe.raidConfiguration.numRaidsPerRestart;
		}

		private void SetRaidRestarted(Location location) {
			LocationProgressionData locationProgress = userProgression.locationProgression.GetLocationProgress(location);
			// Missing progress is ignored silently, while a missing raid state only logs a
			// warning.
			if (locationProgress != null) {
				if (locationProgress.raidState != null){
					locationProgress.raidState.Restart();
					userProgressionData.Save();
				} else {
					SPLogger.LogWarning("Trying to reset raid state when raidState is null for location: " + location.id);	
				}
			}
		}
	}
}
