/*
 * Holds the player's whole saved progress, serialized as JSON: locations, items, units and lineup,
 * quests, hero, unlock flags and several sub-records. Create loads or creates the main file and
 * attaches the content Universe; unlock checks, start state and hero level all read from that
 * Universe. Mutating methods usually save straight away, and many take a save flag so callers can
 * batch several changes and save once. LoadProfile and LoadProfileRawData first Reset, then fill
 * in the stored data, then recompute the unlock flags from the completed locations. Unlock flags
 * are also turned on one location at a time as locations are completed.
 */
using System;
using System.Collections.Generic;
using JetBrains.Annotations;
using Newtonsoft.Json;
using TeltaRex.Core;
using TeltaRex.Core.SaveLoading;
using landetor.Content;
using landetor.Game;
using landetor.GameLogic.Board.Unit;

namespace landetor.UserProgress.Data
{
    [Serializable]
    public class UserProgressionData
    {
        [Serializable]
        public class UnitProgress
        {
            public string unitId;

            public int rank;

            public int crusadeStamina;

            /// <summary>
            /// Null means the unit is not training; a value is the UTC client time training began.
            /// </summary>
            public DateTime? trainStart;

            public List<int> filledRuneSlots = new List<int>();

            public List<string> statues = new List<string>();

            /// <summary>
            /// A second call while training keeps the first start time, so the elapsed time is not
            /// restarted.
            /// </summary>
            public void StartTraining()
            {
                if (trainStart == null)
                {
                    trainStart = TimeManager.CurrentClientTimeUtc();
                }
            }

            /// <summary>
            /// Raises the rank by one even when no training was running; the rank change also
            /// empties filledRuneSlots.
            /// </summary>
            public void CompleteTraining()
            {
                if (trainStart != null)
                {
                    trainStart = null;
                }

                ChangeRank(rank + 1);
            }

            public void SkipTrainingTime()
            {
                if (trainStart != null)
                {
                    // Moves the start 100 days into the past, so any check of elapsed training
                    // time against this start sees it as long over; it does nothing when not
                    // training.
                    trainStart = TimeManager.CurrentClientTimeUtc() - new TimeSpan(100, 0, 0, 0);
                }
            }

            /// <summary>
            /// Only slot values 0 and 1 pass this check.
            /// </summary>
            public bool IsValidStatueSlot(StatueSlot statueSlot)
            {
                return (int)statueSlot >= 0 && (int)statueSlot < 2;
            }

            /// <summary>
            /// The slot is not checked here. The list is padded with nulls up to the slot index, so
            /// setting slot 1 on an empty list gives [null, itemId].
            /// </summary>
            public void SetStatue(StatueSlot statueSlot, string itemId)
            {
                while (statues.Count <= (int)statueSlot)
                {
                    statues.Add(null);
                }

                statues[(int)statueSlot] = itemId;
            }

            public void RemoveStatue(StatueSlot statueSlot)
            {
                // An index past the list end is ignored, and the list keeps its length: the entry
                // becomes null rather than being removed.
                if (IsValidStatueSlot(statueSlot) && (int)statueSlot < statues.Count)
                {
                    statues[(int)statueSlot] = null;
                }
            }

            public bool IsRuneSlotFilled(int runeSlotLevel)
            {
                return filledRuneSlots.Contains(runeSlotLevel);
            }

            public bool IsAnyRuneSlotFilled()
            {
                return filledRuneSlots.Count > 0;
            }

            /// <summary>
            /// Changing rank always clears the filled rune slots, even when the new rank equals the
            /// old one.
            /// </summary>
            public void ChangeRank(int rank)
            {
                this.rank = rank;
                filledRuneSlots.Clear();
            }
        }

        [Serializable]
        public class ScheduleInformation
        {
            public int openForMinutesMinimum;
            public List<SchedulerSlot> schedulerSlots;
        }

        [Serializable]
        public struct SchedulerSlot
        {
            public DateTime scheduledAvailabilityFrom;
            public DateTime scheduledAvailabilityTo;

            public TimeSpan GetLenght()
            {
                return scheduledAvailabilityTo - scheduledAvailabilityFrom;
            }

            public bool InSlot(DateTime time)
            {
                // Both ends are inclusive, so a time equal to scheduledAvailabilityTo still counts
                // as in the slot.
                return time >= scheduledAvailabilityFrom && time <= scheduledAvailabilityTo;
            }
        }

        [Serializable]
        public class QuestProgressionData
        {
            /// <summary>
            /// Keyed by quest id; an entry exists only after GetOrCreateQuestProgress has been
            /// called for that id.
            /// </summary>
            public Dictionary<string, QuestProgress> questsProgress = new Dictionary<string, QuestProgress>();

            [Serializable]
            public class QuestProgress
            {
                public bool completed;
                public bool started;
                public DateTime? lastCompletedOn;
                public Dictionary<string, int> killedUnits = new Dictionary<string, int>();
                public int numCompletedLocations;
                public int numRaids;
                /// <summary>
                /// Marked to be left out of JSON, so these slots are not written to the save and
                /// are empty after loading.
                /// </summary>
                [JsonIgnore]
                public List<SchedulerSlot> schedulerSlots = new List<SchedulerSlot>();
                public bool claimedOnce;
                public bool upgradedAUnit;

                /// <summary>
                /// claimedOnce and schedulerSlots are left untouched, so a quest that was completed
                /// before keeps claimedOnce after being reset or restarted.
                /// </summary>
                public void Reset()
                {
                    completed               = false;
                    started                 = false;
                    lastCompletedOn         = null;
                    killedUnits             = new Dictionary<string, int>();
                    numCompletedLocations   = 0;
                    numRaids                = 0;
                    upgradedAUnit           = false;
                }

                public void ResetAndStart()
                {
                    Reset();

                    started = true;
                }

                /// <summary>
                /// Finishing a quest clears started, so IsUnlocked's "quest is active" check fails
                /// from here on, while its "quest completed" check passes.
                /// </summary>
                public void Complete(DateTime now)
                {
                    lastCompletedOn = now;
                    started         = false;
                    completed       = true;
                    claimedOnce     = true;
                }
            }

            public void Reset()
            {
                // A new dictionary replaces the old one, so references to the old dictionary held
                // elsewhere keep the earlier entries.
                questsProgress = new Dictionary<string, QuestProgress>();
            }

            /// <summary>
            /// The new entry is stored under questId before it is returned, so later
            /// GetQuestProgress calls find the same object.
            /// </summary>
            public QuestProgress GetOrCreateQuestProgress(string questId)
            {
                var prog = GetQuestProgress(questId);

                if (prog == null)
                {
                    prog = new QuestProgress();
                    questsProgress[questId] = prog;
                }

                return prog;
            }


            /// <summary>
            /// Returns null when the quest id has no entry; nothing is created.
            /// </summary>
            public QuestProgress GetQuestProgress(string questId)
            {
                QuestProgress prog;
                questsProgress.TryGetValue(questId, out prog);
                return prog;
            }
        }

        [Serializable]
        public class LockInformation
        {
            public enum LockStatus
            {
                Locked,
                Unlocked
            }

            public LockStatus lockStatus;
            public DateTime? startedOn;
            
        }

        [Serializable]
        public class ExperimentProgressionData
        {
            public class ExperimentData
            {
                public string experimentId;
                public int groupIndex;
                public bool acknowledged;
            }

            public List<ExperimentData> experiments = new List<ExperimentData>();

            public void Reset()
            {
                experiments.Clear();
            }
        }

        [Serializable]
        public class PugData
        {
            [Serializable]
            public class PugAttempt
            {
                public enum PugAttemptType
                {
                    START,
                    FAILED,
                    COMPLETED
                }

                public string userId;
                public PugAttemptType pugAttemptType;
                public DateTime createdOn;
                /// <summary>
                /// May be null.
                /// </summary>
                [CanBeNull]
                public string locationId;
            }

            public string pugId;
            public List<string> participantUserIds;
            public List<PugAttempt> pugAttempts = new List<PugAttempt>();
        }

        [Serializable]
        public class HeroProgressionData
        {
            public int crusadeTier;
            public int rating;
            public int xp;
            public string name;
            public string avatar;

            // Note: As it might be considered very bad practice, we're redifining the
            // GetHashCode and Equals for the base class. The issue is that the Dictionary
            // here explicitly uses the object type itself to find items in the Dictionary.
            // We've experienced issues where all items was null even though there where
            // items present in the Dictionary.
            private class EquipmentSlotComparer : IEqualityComparer<EquipmentSlot>
            {
                public bool Equals(EquipmentSlot x, EquipmentSlot y)
                {
                    // Keys match by the == operator of EquipmentSlot.
                    return x == y;
                }

                public int GetHashCode(EquipmentSlot obj)
                {
                    // Every key hashes to 0, so all entries share one bucket and each lookup
                    // compares against every stored slot with Equals above.
                    return 0;
                }
            }
            
            static readonly EquipmentSlotComparer comparer = new EquipmentSlotComparer();

            /// <summary>
            /// The comparer must be kept on every dictionary built for equipment, which is why
            /// Clone passes it again.
            /// </summary>
            public Dictionary<EquipmentSlot, string> equipment = new Dictionary<EquipmentSlot, string>(comparer);
            
            public void Reset()
            {
                equipment.Clear();
                crusadeTier = 0;
                rating      = 0;
                xp          = 0;
                name        = null;
                avatar      = null;
            }

            /// <summary>
            /// The equipment dictionary is copied, so editing equipment on the clone or the
            /// original leaves the other as it was.
            /// </summary>
            public HeroProgressionData Clone()
            {
                // name and avatar are strings, so sharing them between the copy and the original
                // is enough.
                return new HeroProgressionData
                       {
                           equipment     = new Dictionary<EquipmentSlot, string>(equipment, comparer),
                           crusadeTier   = crusadeTier,
                           rating        = rating,
                           xp            = xp,
                           name          = name,
                           avatar        = avatar
                       };
            }
        }

        [Serializable]
        public class LockProgressionData
        {
            public bool unlocked2x2;
            public bool unlockedDelete;
            public bool unlockedWalls;
            public bool unlockedReinforce;
            public bool unlockedColorBomb;
            public bool unlockedTL;

            public void Reset()
            {
                unlocked2x2         = false;
                unlockedDelete      = false;
                unlockedWalls       = false;
                unlockedReinforce   = false;
                unlockedColorBomb   = false;
                unlockedTL          = false;
            }

            public LockProgressionData Clone()
            {
                // All six unlock flags are copied, so changes on the copy leave the original
                // unchanged.
                return new LockProgressionData
                       {
                           unlocked2x2         = unlocked2x2,
                           unlockedDelete      = unlockedDelete,
                           unlockedWalls       = unlockedWalls,
                           unlockedReinforce   = unlockedReinforce,
                           unlockedColorBomb   = unlockedColorBomb,
                           unlockedTL          = unlockedTL
                       };
            }
        }

        public Dictionary<string, LocationProgressionData> locations = new Dictionary<string, LocationProgressionData>();
        /// <summary>
        /// The dictionary is private, yet it is saved because of the attribute. Code outside
        /// reaches it through AddItem, TryConsumeItem, GetAmountOf and GetAllItems.
        /// </summary>
        [JsonProperty]
        readonly Dictionary<string, int>                   items     = new Dictionary<string, int>();

        public string latestPlayedLocation;
        public string latestCompletedLocation;

        public bool appStarted;
        public bool shownEndOfGameMessage;
        public bool hasCompleteOneHeroicLevelOnce;
        public bool hasRaidedAnyLocation;

        /// <summary>
        /// This private field has no JSON attribute, so it is not saved. Create sets it after
        /// loading, and every method that reads content or unlock definitions needs it set.
        /// </summary>
        Universe universe;

        public Dictionary<string, UnitProgress>     units  = new Dictionary<string, UnitProgress>();

        public Dictionary<UnitElement, string> lineup = new Dictionary<UnitElement, string>();
        public EnergyProgressionData           energyStatus = new EnergyProgressionData();

        public QuestProgressionData                      questProgression      = new QuestProgressionData();
        public HeroProgressionData                       heroProgress          = new HeroProgressionData();
        public LockProgressionData                       unlockProgress        = new LockProgressionData();
        public FtueProgressionData                       ftueProgressionData   = new FtueProgressionData();
        public RewardInboxProgressionData                rewardInboxProgressionData = new RewardInboxProgressionData();
        public ExperimentProgressionData                 experimentProgressionData = new ExperimentProgressionData();
        public Dictionary<string, RewardScheduleProgressionData> rewardScheduleProgressionData = new Dictionary<string, RewardScheduleProgressionData>();
        public List<string>				newItems = new List<string>();
        public List<string>				oldItems = new List<string>();

        private static readonly string userProgressionFilename = "user_progression.json";

        /// <summary>
        /// The universe is attached before SetStartState runs, because the start state reads energy
        /// settings and starting equipment from it.
        /// </summary>
        public static UserProgressionData Create(Universe universe)
        {
            bool isNew;
            var progression = SaveLoad.LoadOrCreateJson<UserProgressionData>(userProgressionFilename, out isNew);
            progression.universe = universe;

            // A loaded file keeps its stored state; only a new one gets the start state, and
            // SetStartState also saves it at once.
            if (isNew)
            {
                progression.SetStartState();
            }

            return progression;
        }

        public void Save()
        {
            // The notification shows only when Globals and its menu systems exist, so saving still
            // works before the menus are set up.
            var globals = Globals.GetDontCreate();
            if (globals != null && globals.menuSystems != null)
            {
                globals.menuSystems.NotificationView.ShowDevInfoNotification("Save");
            }
           

            SaveLoad.SaveJson(userProgressionFilename, this);
        }

        /// <summary>
        /// Writes to a file named after the profile, not to the main progression file; Save goes on
        /// writing to the main file.
        /// </summary>
        public void SaveProfile(string name)
        {
            SaveLoad.SaveJson(name + ".json", this);
        }

        public void LoadProfile(string name)
        {
            // Reset runs first so that anything the profile file does not contain is left at its
            // reset value instead of keeping the previous player's data.
            Reset();

            var n = this;

            SaveLoad.LoadJson(name + ".json", ref n);

            // Unlock flags are recomputed with plain assignment from the loaded completed
            // locations, so flags the loaded data does not support are switched off.
            RefreshUnlocks();
        }

        public void LoadProfileRawData(string json)
        {
            Reset();

            var n = this;

            // Json.NET fills the existing instance in place; the universe reference set earlier
            // stays, since it is not part of the JSON.
            JsonConvert.PopulateObject(json,n);

            RefreshUnlocks();
        }

        /// <summary>
        /// energyStatus is not reset here; SetStartState resets it on its own.
        /// </summary>
        void Reset()
        {
            appStarted = false;
            shownEndOfGameMessage = false;

            // locations gets a new dictionary while the other collections are cleared in place.
            locations = new Dictionary<string, LocationProgressionData>();
            latestPlayedLocation = string.Empty;
            latestCompletedLocation = string.Empty;
            // Squad
            units.Clear();
            lineup.Clear();
            items.Clear();
            questProgression.Reset();
            heroProgress.Reset();
            unlockProgress.Reset();
            ftueProgressionData.Reset();
            rewardScheduleProgressionData.Clear();
            rewardInboxProgressionData.Reset();
            experimentProgressionData.Reset();
            
            newItems.Clear();
            oldItems.Clear();

            hasCompleteOneHeroicLevelOnce = false;
            hasRaidedAnyLocation = false;
        }

        public void SetStartState()
        {
            // After everything is cleared, energy is reset against the universe at the current UTC
            // client time. Then each starting equipment item is placed in its slot, and the result
            // is saved.
            Reset();

            // Energy
            energyStatus.Reset(universe, TimeManager.CurrentClientTimeUtc());

            // Starting equipment
            var startEquipment = universe.playerStartState.equipment;
            for (var i = 0; i < startEquipment.Count; i++)
            {
                // Dictionary.Add throws if two starting items resolve to the same slot under the
                // == comparer.
                heroProgress.equipment.Add(startEquipment[i].GetEquipmentData().slot, startEquipment[i].id);
            }

            Save();
        }

        /// <summary>
        /// Saves only when a new entry is created and save is true; an existing entry is returned
        /// without saving.
        /// </summary>
        public LocationProgressionData GetOrCreateLocationProgress(string locationId, bool save = true)
        {
            LocationProgressionData locationData;

            if (!locations.TryGetValue(locationId, out locationData))
            {
                locationData             = new LocationProgressionData();
                locations[locationId]    = locationData;

                if (save)
                {
                    Save();
                }
            }

            return locationData;
        }

        public void StartLocation(string locationId, DateTime clientNow, bool trainingLevel, int playedVersion = -1, bool save = true)
        {
            if (!trainingLevel)
            {
                latestPlayedLocation = locationId;
            }

            // The default save flag is used here, so a location entry created by this call is
            // saved even when save is false.
            var location = GetOrCreateLocationProgress(locationId);
            location.Start(clientNow);

            if (playedVersion >= 0)
            {
                location.playedVersion = playedVersion;
            }

            if (save)
            {
                Save();
            }
        }

        public void UnlockLock(string locationId)
        {
            // No save happens on creation, because the Save below always runs.
            var location = GetOrCreateLocationProgress(locationId, false);

            location.lockInformation.lockStatus = LockInformation.LockStatus.Unlocked;

            this.Save();
        }

        /// <summary>
        /// Unlike SetLocationCompleted, this sets the heroic flag only when completedOnce is true.
        /// Passing false never clears the flag.
        /// </summary>
        public void SetLocationCompletedOnce(LocationProgressionData locationProgress,
                                             Difficulty              difficulty,
                                             bool                    completedOnce)
        {
            // Any difficulty above Easy counts as heroic.
            if (completedOnce && difficulty > Difficulty.Easy)
            {
                hasCompleteOneHeroicLevelOnce = true;
            }

            locationProgress.SetCompletedOnce(difficulty, completedOnce);
        }

        /// <summary>
        /// Resolves the id through the universe. A location that does not resolve makes the
        /// overload below return false, the same value as for a location that was not yet
        /// completed.
        /// </summary>
        public bool SetLocationCompleted(string locationId, Difficulty difficulty, int lastPlayedVersion = -1, bool save = true)
        {
            return SetLocationCompleted(universe.GetLocation(locationId), difficulty, lastPlayedVersion, save);
        }

        /// <summary>
        /// Returns whether the location counted as completed before this call. Example: the first
        /// completion returns false and a repeat returns true, while the stored completion and lock
        /// status are updated both times.
        /// </summary>
        public bool SetLocationCompleted(Location location, Difficulty difficulty, int lastPlayedVersion = -1, bool save = true)
        {
            // Relies on Location's conversion to bool; when it fails, nothing is changed and
            // nothing is saved.
            if (!location)
            {
                return false;
            }

            if (difficulty > Difficulty.Easy)
            {
                hasCompleteOneHeroicLevelOnce = true;
            }

            // Unlock flags tied to this location switch on before the progress entry is read or
            // created.
            UnlockUnlocks(location.id);

            var locationProgress = GetOrCreateLocationProgress(location.id, save);
            // This is read before SetCompleted below, which would otherwise make it true every
            // time.
            bool wasAlreadyCompleted = locationProgress.IsCompletedNow();
            
            locationProgress.SetCompleted(difficulty);
            
            locationProgress.timedLocationState = LocationStateResolver.LocationState.TimedLocationState.Completed;

            // Available unlocks the location after completion, while Locked and Hidden both store
            // Locked.
            switch (location.afterCompleteState)
            {
                case Location.AfterCompleteState.Available:
                    locationProgress.lockInformation.lockStatus = LockInformation.LockStatus.Unlocked;
                    break;
                case Location.AfterCompleteState.Locked:
                    locationProgress.lockInformation.lockStatus = LockInformation.LockStatus.Locked;
                    break;
                case Location.AfterCompleteState.Hidden:
                    locationProgress.lockInformation.lockStatus = LockInformation.LockStatus.Locked;
                    break;
                // An unknown value throws after the completion state has been set in memory and
                // before the save below.
                default:
                    throw new ArgumentOutOfRangeException();
            }

            if (lastPlayedVersion >= 0)
            {
                locationProgress.playedVersion = lastPlayedVersion;
            }

            latestCompletedLocation = location.id;

            if (save)
            {
                Save();
            }

            // The return value comes from the check made before completion, not from the state
            // after it.
            return wasAlreadyCompleted;
        }

        /// <summary>
        /// Each flag is ORed, so flags only turn on. Every unlock location except the reinforce one
        /// is dereferenced, so it must be set in the universe. A null reinforce location unlocks
        /// reinforce on the first completion of any location.
        /// </summary>
        private void UnlockUnlocks(string locationId)
        {
            var unlocks = universe.unlocks;
            unlockProgress.unlocked2x2          |= unlocks.unlock2x2AfterLocation.id            == locationId;
            unlockProgress.unlockedColorBomb    |= unlocks.unlockColorBombAfterLocation.id      == locationId;
            unlockProgress.unlockedDelete       |= unlocks.unlockDeleteAfterLocation.id         == locationId;
            unlockProgress.unlockedReinforce    |= unlocks.unlockReinforceAfterLocation == null || unlocks.unlockReinforceAfterLocation.id == locationId;
            unlockProgress.unlockedTL           |= unlocks.unlockTLAfterLocation.id              == locationId;
            unlockProgress.unlockedWalls        |= unlocks.unlockWallsAfterLocation.id           == locationId;
        }

        /// <summary>
        /// Plain assignment lets flags turn off. For example, a location reset to not started and
        /// then refreshed clears the flag tied to it, while RefreshUnlocksAdditive would keep it.
        /// </summary>
        private void RefreshUnlocks()
        {
            var unlocks = universe.unlocks;
            unlockProgress.unlocked2x2          = IsLocationCompleted(unlocks.unlock2x2AfterLocation.id);
            unlockProgress.unlockedColorBomb    = IsLocationCompleted(unlocks.unlockColorBombAfterLocation.id);
            unlockProgress.unlockedDelete       = IsLocationCompleted(unlocks.unlockDeleteAfterLocation.id);
            unlockProgress.unlockedReinforce    = unlocks.unlockReinforceAfterLocation == null || IsLocationCompleted(unlocks.unlockReinforceAfterLocation.id);
            unlockProgress.unlockedTL           = IsLocationCompleted(unlocks.unlockTLAfterLocation.id);
            unlockProgress.unlockedWalls        = IsLocationCompleted(unlocks.unlockWallsAfterLocation.id);
        }

        // Moved this to a function instead of editing RefreshUnlocks() as there are
        // places where RefreshUnlocks() is called twice while gameservice is ready.
        // This function is additive only.
        public void RefreshUnlocksAdditive()
        {
            var unlocks = universe.unlocks;
            unlockProgress.unlocked2x2       |= IsLocationCompleted(unlocks.unlock2x2AfterLocation.id);
            unlockProgress.unlockedColorBomb |= IsLocationCompleted(unlocks.unlockColorBombAfterLocation.id);
            unlockProgress.unlockedDelete    |= IsLocationCompleted(unlocks.unlockDeleteAfterLocation.id);
            unlockProgress.unlockedReinforce |= unlocks.unlockReinforceAfterLocation == null || IsLocationCompleted(unlocks.unlockReinforceAfterLocation.id);
            unlockProgress.unlockedTL        |= IsLocationCompleted(unlocks.unlockTLAfterLocation.id);
            unlockProgress.unlockedWalls     |= IsLocationCompleted(unlocks.unlockWallsAfterLocation.id);
        }

        /// <summary>
        /// An unknown id is ignored and no save happens here.
        /// </summary>
        public void ResetLocation(string locationId)
        {
            LocationProgressionData locationProgress;

            if (locations.TryGetValue(locationId, out locationProgress))
            {
                locationProgress.SetLocationToNotStarted();
            }
        }

        /// <summary>
        ///     Returns true if the location has had its unlock criteria fulfilled.
        /// </summary>
        public bool IsUnlocked(Location location)
        {
            if (location != null)
            {
                return IsUnlocked(location.unlockCriteria);
            }

            return false;
        }

        /// <summary>
        /// Hero level is worked out from the hero's xp through the universe's player level table
        /// and then checked against the lock.
        /// </summary>
        public bool IsUnlocked(Lock lockCriteria)
        {
            if (lockCriteria != null)
            {
                int heroLevel = universe.playerLevelXpTable.data.GetLevel(heroProgress.xp);
                return IsUnlocked(lockCriteria, heroLevel);
            }

            return false;
        }

        /// <summary>
        /// The checks run in order and the first unmet one returns false. Completed-once locations,
        /// currently completed locations, the hero level range, the quest conditions and owning the
        /// item must all pass. A null lock returns false.
        /// </summary>
        public bool IsUnlocked(Lock lockCriteria, int heroLevel)
        {
            if (lockCriteria != null)
            {
                for (var index = 0; index < lockCriteria.requiredCompletedOnceLocations.Count; index++)
                {
                    var requiredCompletedOnce = lockCriteria.requiredCompletedOnceLocations[index];
                    if (!IsLocationCompletedOnce(requiredCompletedOnce.id))
                    {
                        return false;
                    }
                }

                for (var index = 0; index < lockCriteria.requiredCurrentlyCompletedLocations.Count; index++)
                {
                    var requiredCurrently = lockCriteria.requiredCurrentlyCompletedLocations[index];
                    if (!IsLocationCompleted(requiredCurrently.id))
                    {
                        return false;
                    }
                }

                if (heroLevel < lockCriteria.requiredHeroLevel)
                {
                    return false;
                }

                // The level cap counts only when it is positive and at least the required level.
                // Example: required 5 and max 10 blocks level 11. A max of 0, or a max of 3 with
                // required 5, sets no cap.
                if (lockCriteria.maxHeroLevel >= lockCriteria.requiredHeroLevel &&
                    lockCriteria.maxHeroLevel > 0 &&
                    heroLevel > lockCriteria.maxHeroLevel)
                {
                    return false;
                }

                // The quest must have a progress entry marked completed; a quest that never had an
                // entry fails.
                if (lockCriteria.unlockedByQuestCompleted)
                {
                    var questProgress = questProgression.GetQuestProgress(lockCriteria.unlockedByQuestCompleted.id);
                    if (questProgress == null ||
                        !questProgress.completed)
                    {
                        return false;
                    }
                }

                // Active means started and not yet completed, so finishing the quest locks this
                // again.
                if (lockCriteria.unlockedWhenQuestIsActive)
                {
                    var questProgress = questProgression.GetQuestProgress(lockCriteria.unlockedWhenQuestIsActive.id);
                    if (questProgress == null ||
                        !questProgress.started || questProgress.completed)
                    {
                        return false;
                    }
                }

                // The item must be held in an amount above zero.
                if (lockCriteria.itemOwned && GetAmountOf(lockCriteria.itemOwned.id) <= 0)
                {
                    return false;
                }

                return true;
            }

            return false;
        }

        [CanBeNull]
        public LocationProgressionData GetLocationProgress(string locationId)
        {
            LocationProgressionData locationData;

            if (locations.TryGetValue(locationId, out locationData))
            {
                return locationData;
            }

            return null;
        }

        /// <summary>
        /// Checks the current completion state, which ResetLocation can undo.
        /// IsLocationCompletedOnce checks whether it was ever completed.
        /// </summary>
        public bool IsLocationCompleted(string locationId)
        {
            var locationProgress = GetLocationProgress(locationId);

            if (locationProgress != null)
            {
                return locationProgress.IsCompletedNow();
            }

            return false;
        }

        public bool IsLocationCompletedOnce(string locationId)
        {
            var locationProgress = GetLocationProgress(locationId);

            if (locationProgress != null)
            {
                return locationProgress.IsCompletedOnce();
            }

            return false;
        }

        public bool IsAnyLocationCompleted()
        {
            foreach (var location in locations.Values)
            {
                if (location.IsCompletedNow())
                {
                    return true;
                }
            }

            return false;
        }

        public bool HasUnlockedUnit(string unitId)
        {
            return units.ContainsKey(unitId);
        }

        public UnitProgress GetUnitProgress(string unitId)
        {
            // Returns null for a unit that has not been added, where AddUnit would create it.
            return units.ContainsKey(unitId) ? units[unitId] : null;
        }

        /// <summary>
        /// A unit already present is returned as is, without being saved again.
        /// </summary>
        public UnitProgress AddUnit(string unitId, bool save = true)
        {
            if (!units.ContainsKey(unitId))
            {
                var unitProgress = new UnitProgress();
                unitProgress.unitId = unitId;
                units.Add(unitId, unitProgress);

                if (save)
                {
                    Save();
                }

                return unitProgress;
            }
            else
            {
                return units[unitId];
            }
        }

        public void RemoveUnit(UnitType unit)
        {
            // This removes whatever unit sits in the lineup slot for this unit's element,
            // whichever id is stored there. The save happens only if the lineup or the units
            // changed.
            bool save = lineup.Remove(unit.data.element);

            if (units.Remove(unit.data.id))
            {
                save = true;
            }

            if (save)
            {
                Save();
            }
        }

        /// <summary>
        /// Counts add onto any existing amount. An id seen for the first time, present in neither
        /// newItems nor oldItems, is put in newItems unless it is a startup item.
        /// </summary>
        public void AddItem(string itemId, int amount = 1, bool save = true, bool isStartupItem = false)
        {
            if (items.ContainsKey(itemId))
            {
                items[itemId] += amount;
            }
            else
            {
                items.Add(itemId, amount);
            }

            if (!isStartupItem && !oldItems.Contains(itemId) && !newItems.Contains(itemId)) 
            {
                newItems.Add (itemId);
            }

            if (save)
            {
                Save();
            }
        }
		
		/// <summary>
		/// Moves an item from newItems to oldItems. After that it never goes back into newItems,
		/// even when more of it is added.
		/// </summary>
		public void ViewItem(string itemId) 
		{
			if (newItems.Contains(itemId)) 
				{
					newItems.Remove (itemId);
					oldItems.Add (itemId);
				}
		}

        public int GetAmountOf(string itemId)
        {
            return items.ContainsKey(itemId) ? items[itemId] : 0;
        }

        /// <summary>
        /// Example: owning 5 and consuming 5 removes the entry, so GetAmountOf returns 0. Owning 3
        /// and asking for 5 returns false and changes nothing.
        /// </summary>
        public bool TryConsumeItem(string itemId, int amount = 1, bool save = true)
        {
            if (items.ContainsKey(itemId))
            {
                int owned = items[itemId];
                if (owned >= amount)
                {
                    int newValue = owned - amount;

                    // Removing the entry at zero keeps the dictionary free of empty counts.
                    if (newValue <= 0)
                    {
                        items.Remove(itemId);
                    }
                    else
                    {
                        items[itemId] = newValue;
                    }

                    if (save)
                    {
                        Save();
                    }

                    return true;
                }
            }
            else if (amount == 0)
            {
                // If we want to use 0 gold and we don't have any, return success
                return true;
            }

            return false;
        }

        public FtueProgressionData GetFtueProgress()
        {
            return this.ftueProgressionData;
        }

        public void UpdateLineup(UnitElement unitElement, string newUnitId)
        {
            lineup[unitElement] = newUnitId;

            this.Save();
        }

        public void Cheat_RemoveUnitFromLineup(UnitElement unitElement)
        {
            lineup.Remove(unitElement);
            Save();
        }

        /// <summary>
        /// This is the live dictionary, not a copy. Edits made through it skip the newItems
        /// tracking and are not saved.
        /// </summary>
        public Dictionary<string, int> GetAllItems()
        {
            return items;
        }

        /// <summary>
        /// Nothing is saved here; the cleared items stay only in memory until the next Save.
        /// </summary>
        public void ClearItems()
        {
            items.Clear();
        }

        /// <summary>
        /// Unlock flags and the latest played and completed location ids are kept, and nothing is
        /// saved.
        /// </summary>
        public void ClearLocations()
        {
            hasCompleteOneHeroicLevelOnce = false;
            hasRaidedAnyLocation = false;
            locations.Clear();
        }
    }
}
