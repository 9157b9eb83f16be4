/*
 * Applies server data to the local UserProgressionData. ApplyEventData and SetProgression return
 * at once when syncing is off; DoApplyEventData skips that check and is what the mock sender
 * calls. SetProgression parses a player-state JSON, sets the server time offset, rebuilds hero
 * sections and PUG dungeons from the snapshot, and saves once at the end. Each hero section is
 * applied only when it is present, and most are cleared and refilled. A few local-only values,
 * such as unit train starts and the last selected difficulty, are carried over from the state that
 * existed before.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using TeltaRex.Client.API;
using TeltaRex.Core;
using TeltaRex.Core.Logging;
using landetor.Client.Conversion;
using landetor.Client.DTO;
using landetor.Client.DTO.Events.GameEvents.Response;
using landetor.Client.DTO.GameEvents.Common;
using landetor.Client.DTO.PlayerState;
using landetor.Content;
using landetor.Game;
using landetor.Scripts;
using landetor.UserProgress.Data;
using landetor.UserProgress;
using static landetor.UserProgress.Data.UserProgressionData;
using Event = landetor.Client.DTO.Events.GameEvents.Response.Event;
using PugData = landetor.UserProgress.Data.UserProgressionData.PugData;

namespace landetor.Client.ResponseProcessing
{
    public class GameStateSynchronizer : IGameStateSynchronizer
    {
        /// <summary>
        /// One converter instance is shared by every event list this synchronizer deserializes.
        /// </summary>
        private readonly EventResponseConverter eventResponseConverter = new EventResponseConverter();
        private readonly UserProgressionData userProgressionData;
        private readonly Settings settings;
        private readonly BuildSettings buildSettings;
        private readonly Universe universe;
        private readonly EnergySettings energySettings;
        
        public delegate void OnSyncWarning (string message);
        /// <summary>
        /// Starts with an empty handler, so Invoke never meets a null delegate when no one has
        /// subscribed.
        /// </summary>
        public event OnSyncWarning onSyncWarning = (string message) => {};

        public GameStateSynchronizer(Settings settings, BuildSettings buildSettings, Universe universe, UserProgressionData userProgressionData)
        {
            this.settings = settings;
            this.buildSettings = buildSettings;
            this.universe = universe;
            // Cached from universe once; ApplyEnergyDataFromServer copies its usage limit into
            // every energy update.
            energySettings = universe.energySettings;
            this.userProgressionData = userProgressionData;
        }

        /// <summary>
        /// Deserializes the JSON list with EventResponseConverter and hands each event to
        /// HandleEventResponse in list order; an empty list does nothing.
        /// </summary>
        internal void DoApplyEventData(string eventList)
        {
            var events = JsonConvert.DeserializeObject<List<Event>>(eventList, eventResponseConverter);
            foreach (var @event in events)
            {
                HandleEventResponse(@event);
            }
        }

        /// <summary>
        /// Stamps the current client time on the energy status, and does so regardless of the sync
        /// setting.
        /// </summary>
        public void OnAnyServerGameResponse()
        {
            userProgressionData.energyStatus.OnServerActivity(TimeManager.CurrentClientTimeUtc());
        }

        /// <summary>
        /// Entry point for batch responses; it is ignored entirely while Settings.DontSync()
        /// returns true.
        /// </summary>
        public void ApplyEventData(string eventList)
        {
            if (settings.DontSync())
            {
                return;
            }
            DoApplyEventData(eventList);
        }

        /// <summary>
        /// Replaces local progression from a player-state snapshot; a null section leaves that part
        /// of the local state as it was. One save at the end covers the hero data and every
        /// dungeon.
        /// </summary>
        public void SetProgression(string playerState)
        {
            if (settings.DontSync())
            {
                return;
            }

            var playerStateDto = PlayerStateTranslator.FromJson(playerState);

            //Set server time offset
            TimeManager.SetServerTime(playerStateDto.timestamp.ToDateTimeUtcFromUnixMs().Value, DateTime.UtcNow);

            // The offset is set before any section is applied, so every ConvertToClientTime call
            // below runs after it is in place.
            if (playerStateDto.hero != null)
            {
                ApplyHeroDataFromServer(playerStateDto.hero);
            }

            if (playerStateDto.dungeons != null)
            {
                foreach (Dungeon dungeon in playerStateDto.dungeons)
                {
                    // Only dungeons typed PUG are applied; other dungeon types are skipped.
                    if (dungeon.dungeonType == "PUG")
                    {
                        ApplyDungeonPugDataFromServer(dungeon);
                    }
                }
            }
            

            userProgressionData.Save();
        }

        /// <summary>
        /// Marks each COMPLETED dungeon location as completed on Easy, with -1 as the level
        /// version. It then replaces the dungeon's PugData with a fresh copy of the server's
        /// participants and attempts. Attempt times are read from Unix milliseconds as UTC. Each
        /// attempt type must be an exact PugAttemptType name, because this Enum.Parse call is
        /// case-sensitive and throws on an unknown name.
        /// </summary>
        private void ApplyDungeonPugDataFromServer(Dungeon dungeon)
        {
            // The progress entry is keyed by the dungeon id, while completion is set per dungeon
            // location id.
            LocationProgressionData locationProgressionData = userProgressionData.GetOrCreateLocationProgress(dungeon.dungeonId);
            foreach (var dungeonLocation in dungeon.dungeonLocations)
            {
                if (dungeonLocation.locationStatus == "COMPLETED")
                {
                    userProgressionData.SetLocationCompleted(dungeonLocation.dungeonLocationId, Game.Difficulty.Easy, -1);
                }
            }

            // A new PugData each time, so attempts from an earlier sync are not kept.
            locationProgressionData.pugData = new PugData();
            locationProgressionData.pugData.participantUserIds = dungeon.pugData.participantUserIds;
            locationProgressionData.pugData.pugId = dungeon.pugData.pugId;
            foreach (var pugAttempt in dungeon.pugData.pugAttempts)
            {
                var representationalPugAttempt = new PugData.PugAttempt();
                representationalPugAttempt.locationId = pugAttempt.locationId;
                representationalPugAttempt.createdOn = pugAttempt.createdOn.ToDateTimeUtcFromUnixMs().Value;
                representationalPugAttempt.pugAttemptType = (PugData.PugAttempt.PugAttemptType)Enum.Parse(typeof(PugData.PugAttempt.PugAttemptType), pugAttempt.pugAttemptType);
                representationalPugAttempt.userId = pugAttempt.userId;
                
                locationProgressionData.pugData.pugAttempts.Add(representationalPugAttempt);
            }
            
        }

        /// <summary>
        /// Copies the max energy and the delay, then sets the current amount as of the server's
        /// last threshold time converted to client time. The predicted-use limit comes from the
        /// local EnergySettings, not from the server.
        /// </summary>
        private void ApplyEnergyDataFromServer(EnergyPlayerStateDto energyStatus)
        {
            userProgressionData.energyStatus.maxEnergy = energyStatus.maxAmount;

            userProgressionData.energyStatus.energyDelayInMinutes = energyStatus.energyDelayInMinutes;
            DateTime energyUpdatedAtClientTime = energyStatus.lastUpdatedThreshold.ToDateTimeUtcFromUnixMs().Value.ConvertToClientTime();
            userProgressionData.energyStatus.SetEnergy(energyUpdatedAtClientTime, energyStatus.currentAmount);
            userProgressionData.energyStatus.maxPredictedEnergyUseageAllowed = energySettings.maxPredictedEnergyUseageAllowed;
        }

        /// <summary>
        /// Registers the unit, then overwrites its rank, statues and rune slots from the server.
        /// Statues become a two-entry list, left then right. Rune slots are copied into a new list,
        /// so the server DTO's list is not shared.
        /// </summary>
        private void ApplyUnitDataFromServer(landetor.Client.DTO.Common.UnitPlayerStateDto unit)
        {
            userProgressionData.AddUnit(unit.unitId);
            UnitProgress unitProgress = userProgressionData.GetUnitProgress(unit.unitId);
            unitProgress.rank = unit.rank;
            unitProgress.statues = new List<string> {unit.statues.Left, unit.statues.Right};
            unitProgress.filledRuneSlots = new List<int>();
            foreach (var runeSlot in unit.filledRuneSlots)
            {
                unitProgress.filledRuneSlots.Add(runeSlot);                
            }
        }

        /// <summary>
        /// Applies each non-null hero section in turn, after always setting XP. Items, equipment,
        /// units, reward schedules and the lineup are cleared and refilled here, and energy is
        /// reset before the server values go in. Quests and experiments reset inside their helpers,
        /// and progress clears locations only when the server sends a location list.
        /// </summary>
        private void ApplyHeroDataFromServer(HeroPlayerStateDto hero)
        {
            userProgressionData.heroProgress.xp = hero.experience;

            if (hero.inventory != null)
            {
                // Checked only in dev builds, and before ClearItems, because the comparison needs
                // the local items still in place.
                if (buildSettings.devBuild && CheckForItemDiscrepency(hero.inventory.items, userProgressionData.GetAllItems()))
                {
                    onSyncWarning.Invoke("Server-Client item discrepancy found. More info in the logs. Let someone know.");
                }

                userProgressionData.ClearItems();
                foreach (PlayerItemPlayerStateDto item in hero.inventory.items)
                {
                    ApplyItemDataFromServer(item);
                }
            }

            if (hero.energy != null)
            {
                // Reset with the universe and the current time before the server values are
                // written over it.
                userProgressionData.energyStatus.Reset(universe, TimeManager.CurrentClientTimeUtc());
                ApplyEnergyDataFromServer(hero.energy);
            }

            if (hero.equipment != null)
            {
                userProgressionData.heroProgress.equipment.Clear();            
                ApplyEquipmentDataFromServer(hero.equipment);
            } 

            if (hero.quests != null)
            {
                
                ApplyQuestDataFromServer(hero.quests);
            }
            
            if (hero.units != null)
            {
                // Keeps the old UnitProgress objects so their trainStart survives the clear. For
                // example, with local units A and B and server units A and C, A gets its old
                // trainStart back, B is dropped, and C keeps whatever AddUnit gave it.
                var unitProgressions = new List<UnitProgress>();
                foreach (var unitProgress in userProgressionData.units.Values)
                {
                    unitProgressions.Add(unitProgress);
                }
                
                //Clearing units each time to remove units that the server don't have.
                userProgressionData.units.Clear();
                foreach (var unit in hero.units.units)
                {
                    ApplyUnitDataFromServer(unit);
                }

                // Only units the server still has get their local train start back.
                foreach (var unitProgress in unitProgressions)
                {
                    if (userProgressionData.units.ContainsKey(unitProgress.unitId))
                    {
                        userProgressionData.units[unitProgress.unitId].trainStart = unitProgress.trainStart;    
                    }
                }
            }

            if (hero.progress != null)
            {
                ApplyProgressDataFromServer(hero.progress);
            }

            if (hero.rewardSchedules != null)
            {
                // Rebuilt from the server list keyed by schedule id; if an id repeats, the later
                // entry wins because the indexer overwrites.
                userProgressionData.rewardScheduleProgressionData.Clear();
                foreach (var rewardSchedule in hero.rewardSchedules.rewardSchedules)
                {
                    var scheduledRewardData = new RewardScheduleProgressionData();
                    scheduledRewardData.rewardScheduleId = rewardSchedule.rewardScheduleId;
                    scheduledRewardData.numClaimedRewards = rewardSchedule.numClaimedRewards;
                    // Stored in client time, like the other server timestamps applied here.
                    scheduledRewardData.lastClaimedTime = rewardSchedule.lastClaimedOn.ToDateTimeUtcFromUnixMs().Value.ConvertToClientTime();
                    userProgressionData.rewardScheduleProgressionData[rewardSchedule.rewardScheduleId] = scheduledRewardData;

                }
            }

            // A snapshot without a lineup section leaves the local lineup as it is.
            if (hero.lineup != null && hero.lineup.unitLineup != null)
            {
                // Emptied before ResponseDtoTranslator.ApplyUnitLineup writes into it, so no entry
                // from the old lineup remains.
                userProgressionData.lineup.Clear();
                ResponseDtoTranslator.ApplyUnitLineup(hero.lineup, userProgressionData.lineup);
            }
            if (hero.experiments != null)
            {
                ApplyExperimentDataFromServer(hero.experiments);
            }
        }

		/// <summary>
		/// Resets experiment progress and appends one entry per server experiment, with its id,
		/// group index and acknowledged flag, in server order.
		/// </summary>
		private void ApplyExperimentDataFromServer(ExperimentsDto experiments)
		{
		    userProgressionData.experimentProgressionData.Reset();
			foreach (var experiment in experiments.experiments)
			{
			    var experimentData = new UserProgressionData.ExperimentProgressionData.ExperimentData();
                experimentData.experimentId = experiment.experimentId;
                experimentData.groupIndex = experiment.groupIndex;
                experimentData.acknowledged = experiment.acknowledged;
			    userProgressionData.experimentProgressionData.experiments.Add(experimentData);
			}
		}

        /// <summary>
        /// Resets quest progress and rebuilds one entry per server quest. completed is set only for
        /// status CLAIMED and started only for ACTIVE, so any other status leaves both false.
        /// </summary>
        private void ApplyQuestDataFromServer(QuestsPlayerStateDto quests)
        {
            userProgressionData.questProgression.Reset();
            foreach (var serverQuest in quests.quests)
            {
                var qProgress = new QuestProgressionData.QuestProgress();
                qProgress.completed = serverQuest.questStatus == "CLAIMED";
                qProgress.started = serverQuest.questStatus == "ACTIVE";
                qProgress.lastCompletedOn = serverQuest.claimedOn.ToDateTimeUtcFromUnixMs().ConvertToClientTime();
                qProgress.claimedOnce = serverQuest.claimedOnce;
                // Totals add up across objectives of the same type: two PlayLocations objectives
                // with 2 and 3 played locations add 5 to numCompletedLocations. Slot-or-upgrade
                // objectives are OR-ed together, so a single slotted or upgraded objective sets
                // upgradedAUnit.
                foreach (var objective in serverQuest.objectives)
                {
                    if(objective.type == "PlayLocations")
                    {
                        qProgress.numCompletedLocations += objective.playedLocations;
                    }
                    if(objective.type == "SlotOrUpgradeUnit")
                    {
                        qProgress.upgradedAUnit |= (objective.slotted || objective.upgraded);
                    }
                    if (objective.type == "RaidLocations")
                    {
                        qProgress.numRaids += objective.raidCount;
                    }
                }
                userProgressionData.questProgression.questsProgress.Add(serverQuest.questId, qProgress);
            }
        }

        private bool CheckForUnitProgressDiscrepency(landetor.Client.DTO.Common.UnitsDto serverUnitProgress, Dictionary<string, UnitProgress> localUnitProgress)
        {
            return false;
        }

        /// <summary>
        /// Compares server item amounts with a copy of the local items and logs every mismatch
        /// rather than stopping at the first. An empty local inventory counts as no discrepancy.
        /// Server items with amount 0 or less are ignored, and so are leftover local items with
        /// amount 0 or less. Example: local {a:3, b:1} and server [a:3, c:2] gives true, warning
        /// that c is missing on the client and b is missing from the server.
        /// </summary>
        private bool CheckForItemDiscrepency(List<PlayerItemPlayerStateDto> serverItems, Dictionary<string, int> localItems)
        {
            var foundDiscrepency = false;

            if (localItems.Count == 0)
            {
                return false;
            }
            
            // Matched entries are removed from this copy, so what remains afterwards is the local
            // items the server did not list; the caller's dictionary is left untouched.
            var localItemsCopy = new Dictionary<string, int>(localItems);
            foreach (var serverItem in serverItems)
            {
                if(serverItem.amount > 0)
                {
                    int localAmount;
                    if (localItemsCopy.TryGetValue(serverItem.itemId, out localAmount))
                    {
                        if (serverItem.amount != localAmount)
                        {
                            SPLogger.LogWarning("Server and client has different amounts of item with id: " + serverItem.itemId + " srv: " + serverItem.amount + " cln: " + localAmount );
                            foundDiscrepency = true;
                        }
                        localItemsCopy.Remove(serverItem.itemId);
                    }
                    else
                    {
                        SPLogger.LogWarning("Server had item which is missing on client: " + serverItem.itemId);
                        foundDiscrepency = true;
                    }
                }
                
            }

            foreach (var localItemPair in localItemsCopy)
            {
                if (localItemPair.Value > 0)
                {
                    SPLogger.LogWarning("Client had item which is missing from server: " + localItemPair.Key + " amount: " + localItemPair.Value);
                    foundDiscrepency = true;
                }
            }
            return foundDiscrepency;
        }

        /// <summary>
        /// Rebuilds locations only when the server sends a list; otherwise the local locations
        /// stay. The old entries are copied first so per-location local data can be passed on, and
        /// unlocks are refreshed once all locations are in.
        /// </summary>
        private void ApplyProgressDataFromServer(ProgressPlayerStateDto progress)
        {
            if (progress.locations != null)
            {
                var oldLocationsCopy = new Dictionary<string, LocationProgressionData>(userProgressionData.locations);
                userProgressionData.ClearLocations();
                
                foreach (landetor.Client.DTO.PlayerState.LocationPlayerStateDto locationPlayerStateDto in progress.locations)
                {
                    LocationProgressionData oldLocationProgress;
                    // TryGetValue leaves oldLocationProgress null for a location that was not
                    // known locally.
                    oldLocationsCopy.TryGetValue(locationPlayerStateDto.locationId, out oldLocationProgress);
                    ApplyWorldLocationDataFromServer(locationPlayerStateDto, oldLocationProgress);
                }
                userProgressionData.RefreshUnlocksAdditive();
            }
        }

        /// <summary>
        /// Sets only the slots the server filled; the caller cleared equipment first, so a slot
        /// missing here ends up empty.
        /// </summary>
        private void ApplyEquipmentDataFromServer(landetor.Client.DTO.Common.EquipmentDto equipment)
        {
            if (equipment.equipmentItems.feet != null)
                userProgressionData.heroProgress.equipment[EquipmentSlot.Feet] = equipment.equipmentItems.feet.itemId;
            if (equipment.equipmentItems.hands != null)
                userProgressionData.heroProgress.equipment[EquipmentSlot.Hands] = equipment.equipmentItems.hands.itemId;
            if (equipment.equipmentItems.head != null)
                userProgressionData.heroProgress.equipment[EquipmentSlot.Head] = equipment.equipmentItems.head.itemId;
            if (equipment.equipmentItems.waist != null)
                userProgressionData.heroProgress.equipment[EquipmentSlot.Waist] = equipment.equipmentItems.waist.itemId;
            if (equipment.equipmentItems.weapon != null)
                userProgressionData.heroProgress.equipment[EquipmentSlot.Weapon] = equipment.equipmentItems.weapon.itemId;
            if (equipment.equipmentItems.body != null)
                userProgressionData.heroProgress.equipment[EquipmentSlot.Body] = equipment.equipmentItems.body.itemId;

        }

        /// <summary>
        /// The encounter index is used as the difficulty: encounter i is marked under
        /// (Difficulty)i, so the list order must match the enum's order. Raid data is read only
        /// from the encounter at index 1, and raids on other encounters are ignored.
        /// lastSelectedDifficulty is the one value carried over from the old entry.
        /// </summary>
        private void ApplyWorldLocationDataFromServer(LocationPlayerStateDto locationPlayerStateDto, LocationProgressionData oldLocationProgress)
        {
            LocationProgressionData locationProgressionData = userProgressionData.GetOrCreateLocationProgress(locationPlayerStateDto.locationId);
            if (oldLocationProgress != null)
            {
                locationProgressionData.lastSelectedDifficulty = oldLocationProgress.lastSelectedDifficulty;
            }
            
            if (locationPlayerStateDto.encounters != null)
            {
                for (var i = 0; i < locationPlayerStateDto.encounters.Count; i++)
                {
                    EncounterPlayerStateDto encounter = locationPlayerStateDto.encounters[i];
                    if (encounter.completed)
                    {
                        userProgressionData.SetLocationCompleted(locationPlayerStateDto.locationId, (Game.Difficulty) i, encounter.lastPlayedLevelVersion);
                    }

                    EncounterPlayerStateDto.RaidDto raid = encounter.raid;
                    if (raid != null && i == 1)
                    {
                        var raidState = new LocationProgressionData.RaidState();
                        locationProgressionData.raidState = raidState;
                        raidState.firstRaidedOn = raid.firstRaidedOn.ToDateTimeUtcFromUnixMs().ConvertToClientTime();
                        raidState.numRaids = raid.numRaids;
                        raidState.numRestarts = raid.numRestarts;
                        raidState.raidedOnce = raid.raidedOnce;
                        if (raidState.raidedOnce)
                        {
                            // Only ever set to true here; this method does not clear it for
                            // locations that have not raided.
                            userProgressionData.hasRaidedAnyLocation = true;
                        }
                    }
                    
                    // Called for every encounter, completed or not, so the completed-once flag is
                    // written even when it is false.
                    userProgressionData.SetLocationCompletedOnce(locationProgressionData, (Game.Difficulty) i, encounter.completedOnce);
                }
            }

            // The parse is case-insensitive, so the lock status name may differ in case from the
            // enum member, but an unknown name makes Enum.Parse throw.
            locationProgressionData.lockInformation.lockStatus = (LockInformation.LockStatus) Enum.Parse(typeof(LockInformation.LockStatus), locationPlayerStateDto.@lock.lockStatus, true);
            locationProgressionData.lockInformation.startedOn = locationPlayerStateDto.@lock.startedOn.ToDateTimeUtcFromUnixMs().ConvertToClientTime();
        }

        private void ApplyItemDataFromServer(PlayerItemPlayerStateDto item)
        {
            // Called only after ClearItems, so the item store starts empty before the server
            // amounts go in.
            userProgressionData.AddItem(item.itemId, item.amount);
        }

        /// <summary>
        /// Delegates to SetStartState on the progression data, regardless of the sync setting.
        /// </summary>
        public void ResetProgression()
        {
            userProgressionData.SetStartState();
        }


        private void HandleEventResponse(Event eventData)
        {
        }
    }
}
