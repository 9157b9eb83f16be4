/*
 * Tracks the player's quests: it works out which quests are active, starts daily quests on its
 * own, counts kills, location completions, raids and unit upgrades toward objectives, and claims
 * rewards. The progress records live in the shared UserProgressionData, which this code reads,
 * changes and saves. Init and SetGameEvents must be called to subscribe to level-up,
 * location-completion, raid and unit-kill events. Each handler works out the active quests again
 * and moves matching objectives forward with on-screen notifications. A claim either applies
 * rewards at once with a locally generated seed, or waits for the game event service when the
 * reward requires being online.
 */
using System;
using System.Collections.Generic;
using TeltaRex.Client.API.DataTypes;
using TeltaRex.Core;
using TeltaRex.Core.Logging;
using landetor.Client.Services;
using landetor.Client.Util;
using landetor.Content;
using landetor.Game;
using landetor.Game.Events;
using landetor.Game.Loot;
using landetor.Menu;
using landetor.UserProgress.Data;
using UnityEngine;
using QuestProgressionData = landetor.UserProgress.Data.UserProgressionData.QuestProgressionData;
using SchedulerSlot = landetor.UserProgress.Data.UserProgressionData.SchedulerSlot;
using ScheduleInformation = landetor.UserProgress.Data.UserProgressionData.ScheduleInformation;

namespace landetor.UserProgress {

	public class QuestProgression {
		/// <summary>
		/// Invoked when a claim finishes: false once rewards were applied, true when an online
		/// claim failed.
		/// </summary>
		public delegate void OnClaimQuestCompleted(bool error);

		private readonly UserProgressionData userProgressionData;
		private readonly GameServices gameServices;
		private readonly Universe universe;
		private readonly Settings settings;
		private readonly UserProgression userProgression;
		/// <summary>
		/// Reused buffer for GetActiveQuestsInBuffer, so the returned list is overwritten by the next call
		/// and must not be held onto.
		/// </summary>
		private readonly List<Quest> activeQuestsBuffer = new List<Quest>();
		/// <summary>
		/// Set when ClaimQuest issues a request. For an online claim it stays set until the service
		/// callback runs, so GetClaimingOnlineQuest reports the pending claim. For an offline claim
		/// it is cleared right after the request is issued.
		/// </summary>
		private Quest claimingOnlineQuest;
		/// <summary>
		/// Must be assigned before any event handler shows a notification, since
		/// ShowQuestNotification dereferences it.
		/// </summary>
		public MenuSystems menuSystems;
		/// <summary>
		/// Kept so that passing the same instance to SetGameEvents again does not subscribe
		/// OnUnitKilled a second time.
		/// </summary>
		private GameEvents gameEvents;

		public QuestProgression(UserProgression userProgression, UserProgressionData userProgressionData,
		                        GameServices gameServices, Universe universe, Settings settings) {
			this.userProgression = userProgression;
			this.gameServices = gameServices;
			this.universe = universe;
			this.settings = settings;
			this.userProgressionData = userProgressionData;
		}

		/// <summary>
		/// Adds the handlers without checking for earlier subscriptions; a second call would make
		/// every count and notification happen twice per event.
		/// </summary>
		public void Init() {
			GlobalEvents.onPlayerLeveledUp += OnPlayerLeveledUp;
			userProgression.locationProgression.onLocationCompleted += OnLocationCompleted;
			userProgression.raidProgression.onLocationRaided += OnLocationRaided;
		}

		public void SetGameEvents(GameEvents gameEvents) {
			// Only a different instance subscribes; the handler on the previous instance is left
			// in place.
			if (this.gameEvents != gameEvents) {
				this.gameEvents = gameEvents;
				gameEvents.onUnitKilled += OnUnitKilled;
			}
		}

		void ShowQuestNotification(Quest quest, string notification) {
			menuSystems.NotificationView.ShowNotification("Quest: " + quest.GetDisplayName(), notification, 5);
		}

		/// <summary>
		/// Resets local progress to a freshly started state, asks the service to reset the same
		/// quest id, then saves.
		/// </summary>
		public void Debug_ResetQuestStatus(Quest quest) {
			QuestProgressionData.QuestProgress questProgress = userProgressionData.questProgression.GetOrCreateQuestProgress(quest.id);
			questProgress.ResetAndStart();
			gameServices.gameEventService.Cheat_ResetQuestStatus(quest.id);
			userProgressionData.Save();
		}

		/// <summary>
		/// Reads progress through userProgression.questProgression. The result is true only at the
		/// claim location and only when the quest is started with every objective complete.
		/// </summary>
		public bool CanClaimAtLocation(Quest quest, Location location) {
			if (quest.GetClaimLocation() == location) {
				QuestProgressionData.QuestProgress progress = userProgression.questProgression.GetQuestProgress(quest.id);
				return userProgression.questProgression.IsQuestStartedAndObjectivesCompleted(quest, progress);
			}

			return false;
		}

		public bool CanStartAtLocation(Quest quest, Location location) {
			if (quest.startCriteria.location == location) {
				QuestProgressionData.QuestProgress progress = userProgression.questProgression.GetQuestProgress(quest.id);
				// A quest with no progress record counts as not started.
				return !(progress != null && progress.started);
			}

			return false;
		}

		/// <summary>
		/// Variant of GetActiveQuests that allocates nothing; like it, the call can start and save
		/// daily quests.
		/// </summary>
		public List<Quest> GetActiveQuestsInBuffer() {
			activeQuestsBuffer.Clear();
			UpdateActiveQuests(activeQuestsBuffer);
			return activeQuestsBuffer;
		}

		public List<Quest> GetActiveQuests() {
			List<Quest> activeQuests = new List<Quest>();

			UpdateActiveQuests(activeQuests);

			return activeQuests;
		}

		/// <summary>
		/// Walks every quest in the universe and appends those that can be started, or that are
		/// started and not yet completed. A daily quest that can start is started right here
		/// without its own save, and one save follows the loop if any was started, so just asking
		/// for active quests can change and persist progress. Quests that can start but are not
		/// daily are listed yet stay unstarted. Dev-only quests are skipped unless dev quests are
		/// enabled.
		/// </summary>
		private void UpdateActiveQuests(List<Quest> activeQuests) {
			bool changed = false;
			for (int i = 0; i < universe.quests.Count; i++) {
				Quest quest = universe.quests[i];

				if (quest.devOnly && !settings.IsDevQuestsEnabled()) {
					continue;
				}

				QuestProgressionData.QuestProgress progress = GetQuestProgress(quest.id);
				if (CanStartQuest(quest, progress)) {
					if (quest.IsDailyQuest()) {
						StartQuest(quest, false);
						changed = true;
					}

					activeQuests.Add(quest);
				} else if (QuestIsInStartedState(progress)) {
					activeQuests.Add(quest);
				}
			}

			if (changed) {
				userProgressionData.Save();
			}
		}

		/// <summary>
		/// Keeps started, uncompleted quests that have at least one KillEnemyUnitTypes objective;
		/// the break stops a quest from being added once per kill objective.
		/// </summary>
		private List<Quest> GetStartedKillQuests() {
			List<Quest> list = new List<Quest>();
			List<Quest> activeQuests = GetActiveQuests();
			foreach (var quest in activeQuests) {
				QuestProgressionData.QuestProgress progress = GetQuestProgress(quest.id);
				if (QuestIsInStartedState(progress)) {
					for (int i = 0; i < quest.objectives.Count; i++) {
						if (quest.objectives[i].questObjectiveType == QuestObjective.QuestObjectiveType.KillEnemyUnitTypes) {
							list.Add(quest);
							break;
						}
					}
				}
			}

			return list;
		}

		/// <summary>
		/// Finds started quests whose objectives are all complete and whose end has no location. It
		/// uses the shared buffer, so it overwrites any list earlier returned by
		/// GetActiveQuestsInBuffer.
		/// </summary>
		public List<Quest> GetCompletableQuestsWithNoEndLocationSet() {
			List<Quest> quests = new List<Quest>();
			var activeQuests = GetActiveQuestsInBuffer();
			for (int i = 0; i<activeQuests.Count;i++) {
				var quest = activeQuests[i];
				if (IsQuestStartedAndObjectivesCompleted(quest)) {
					if (quest.end.location == null) {
						quests.Add(quest);
					}
				}
			}

			return quests;
		}

		public bool IsStoryQuestStartedOnLocation(Quest quest, Location location) {
			return quest.IsStoryQuest() && quest.startCriteria.location == location;
		}

		public bool IsStoryQuestClaimableOnLocation(Quest quest, Location location) {
			return quest.IsStoryQuest() && quest.GetClaimLocation() == location;
		}

		public bool IsStoryQuestStartedOrCompleted(Quest quest) {
			QuestProgressionData.QuestProgress progress = userProgressionData.questProgression.GetOrCreateQuestProgress(quest.id);
			return quest.IsStoryQuest() && progress != null && (progress.started || progress.completed);
		}

		/// <summary>
		/// Completes the progress at the current client time. Xp goes either to the reward inbox as
		/// delayed xp or straight to the hero. Loot is generated from the seed and always added
		/// locally, and it is also recorded as delayed loot when asked. Then it saves, reports
		/// success to the callback and requests a red dot update.
		/// </summary>
		private void HandleClaimQuestResponse(Quest quest, int rewardSeed, bool addDelayedReward, OnClaimQuestCompleted claimQuestCompletedCallback) {
			QuestProgressionData.QuestProgress progress = userProgressionData.questProgression.GetOrCreateQuestProgress(quest.id);
			progress.Complete(TimeManager.CurrentClientTimeUtc());
			if (addDelayedReward) {
				userProgression.rewardInboxProgression.AddDelayedXp(quest.reward.lootReward.xp);
			} else {
				userProgression.heroProgression.ChangeExperienceLocally(quest.reward.lootReward.xp);
			}

			LootRewardResult lootRewardResult = userProgression.itemProgression.GenerateAndAddLootLocally(quest.reward.lootReward,
				rewardSeed, "claimQuest", false);
			if (addDelayedReward) {
				userProgression.rewardInboxProgression.AddDelayedLoot(lootRewardResult);
			}

			userProgressionData.Save();
			ClaimQuestCallback(claimQuestCompletedCallback, false);
			GlobalEvents.RequestRedDotUpdate();
		}

		/// <summary>
		/// The callback runs only if DelegateHelper.IsValidCallback accepts it; ClaimQuest passes
		/// null by default.
		/// </summary>
		private void ClaimQuestCallback(OnClaimQuestCompleted claimQuestCompletedCallback, bool failed) {
			if (DelegateHelper.IsValidCallback(claimQuestCompletedCallback)) {
				claimQuestCompletedCallback(failed);
			}
		}

		/// <summary>
		/// For each started quest with a SlotOrUpgradeUnit objective, the first upgrade sets
		/// upgradedAUnit and shows the quest's completionText; later upgrades change nothing. The
		/// indexer lookup is safe because a started state implies a record exists. Nothing is saved
		/// here.
		/// </summary>
		public void OnUnitUpgraded() {
			List<Quest> activeQuests = GetActiveQuests();
			for (int i = 0; i < activeQuests.Count; i++) {
				Quest quest = activeQuests[i];
				QuestProgressionData.QuestProgress progress = GetQuestProgress(quest.id);
				if (QuestIsInStartedState(progress)) {
					for (int j = 0; j < quest.objectives.Count; j++) {
						QuestObjective questObjective = quest.objectives[j];
						QuestObjective.QuestObjectiveType questObjectiveType = questObjective.questObjectiveType;
						if (questObjectiveType == QuestObjective.QuestObjectiveType.SlotOrUpgradeUnit) {
							if (!userProgressionData.questProgression.questsProgress[quest.id].upgradedAUnit) {
								userProgressionData.questProgression.questsProgress[quest.id].upgradedAUnit = true;
								ShowQuestNotification(quest, quest.completionText);
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Counts only units whose board side is Enemy. Each matching objective adds one to a count
		/// keyed by the unit type's data id. Notifications stop once the count passes killCount:
		/// with killCount 3, a fourth kill stores 4 but shows nothing. Counts are not saved here.
		/// </summary>
		private void OnUnitKilled(landetor.GameLogic.Board.Unit.Unit unit) {
			bool left = unit.board.side == GameLogic.Side.Enemy;
			if (left) {
				List<Quest> questsWithPropertyStartedKillEnemyUnitTypes = GetStartedKillQuests();
				foreach (var quest in questsWithPropertyStartedKillEnemyUnitTypes) {
					for (int i = 0; i < quest.objectives.Count; i++) {
						QuestObjective questObjective = quest.objectives[i];
						// The implicit bool test skips objectives with no killEnemy set.
						if (questObjective.killEnemy && questObjective.killEnemy == unit.type) {
							Dictionary<string, int> killedUnits = userProgressionData.questProgression.questsProgress[quest.id].killedUnits;
							if (killedUnits.ContainsKey(unit.type.data.id)) {
								killedUnits[unit.type.data.id]++;
							} else {
								killedUnits[unit.type.data.id] = 1;
							}

							if (killedUnits[unit.type.data.id] <= questObjective.killCount) {
								ShowQuestNotification(quest,
									"Killed: \"" + questObjective.killEnemy.GetDisplayNameUpper() +
									"\" " + killedUnits[unit.type.data.id] + "/" + questObjective.killCount);
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// A raid first counts as a won completion through OnLocationCompleted, so PlayLocations
		/// objectives move forward too. After that, numRaids rises once for each RaidLocation
		/// objective of every started quest. numRaids keeps rising past raidCount, but
		/// notifications stop there.
		/// </summary>
		public void OnLocationRaided(Location location, Difficulty difficulty) {
			OnLocationCompleted(location, difficulty, true);
			List<Quest> activeQuests = GetActiveQuests();
			foreach (var quest in activeQuests) {
				QuestProgressionData.QuestProgress progress = userProgression.questProgression.GetQuestProgress(quest.id);
				if (userProgression.questProgression.QuestIsInStartedState(progress)) {
					foreach (var questObjective in quest.objectives) {
						QuestObjective.QuestObjectiveType questObjectiveType = questObjective.questObjectiveType;
						if (questObjectiveType == QuestObjective.QuestObjectiveType.RaidLocation) {
							QuestProgressionData.QuestProgress questProgress = userProgressionData.questProgression.questsProgress[quest.id];
							questProgress.numRaids++;
							if (questProgress.numRaids <= questObjective.raidCount) {
								ShowQuestNotification(quest, "Raided " + questProgress.numRaids + "/" + questObjective.raidCount + " locations");
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Advances PlayLocations objectives only while numCompletedLocations is below
		/// completeNumLocations, so the count stops at the target. With target 3 and count 2, a
		/// relevant completion makes it 3 and shows "…: 3/3", and later completions are ignored.
		/// Nothing is saved here.
		/// </summary>
		public void OnLocationCompleted(Location location, Difficulty difficulty, bool victory) {
			List<Quest> activeQuests = GetActiveQuests();

			foreach (var quest in activeQuests) {
				QuestProgressionData.QuestProgress progress = userProgression.questProgression.GetQuestProgress(quest.id);
				if (userProgression.questProgression.QuestIsInStartedState(progress)) {
					foreach (var questObjective in quest.objectives) {
						QuestObjective.QuestObjectiveType questObjectiveType = questObjective.questObjectiveType;
						if (questObjectiveType == QuestObjective.QuestObjectiveType.PlayLocations) {
							if (progress.numCompletedLocations < questObjective.completeNumLocations) {
								if (WasARelevantLocationCompletion(questObjective, location, difficulty, victory)) {
									progress.numCompletedLocations++;
									string msg = string.IsNullOrEmpty(questObjective.progressText)
										? "Complete any level"
										: questObjective.progressText;
									ShowQuestNotification(quest, msg + ": " + progress.numCompletedLocations + "/" + questObjective.completeNumLocations);
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// All three checks must pass. A null or empty validLocations list accepts any location,
		/// otherwise the ids must match, and validDifficulties works the same way. Training
		/// experiment levels never count.
		/// </summary>
		private bool WasARelevantLocationCompletion(QuestObjective questObjective, Location location, Difficulty difficulty, bool victory) {
			if (location && location.GetExperimentLevel() && location.GetExperimentLevel().data.trainingLevel) {
				// Do not count training levels as part of quests
				return false;
			}

			bool validLocationCheck = true;
			if (questObjective.validLocations != null && questObjective.validLocations.Count > 0) {
				validLocationCheck = false;
				foreach (var validLocation in questObjective.validLocations) {
					if (location.id == validLocation.id) {
						validLocationCheck = true;
						break;
					}
				}
			}

			bool validDifficultyCheck = true;
			if (questObjective.validDifficulties != null && questObjective.validDifficulties.Count > 0) {
				validDifficultyCheck = false;
				foreach (var validDifficulty in questObjective.validDifficulties) {
					if (difficulty == validDifficulty) {
						validDifficultyCheck = true;
						break;
					}
				}
			}

			// With requiredLocationsComplete set and victory false this is false; with the flag
			// unset any outcome passes.
			bool requiredLocationCompleteCheck = !questObjective.requiredLocationsComplete || victory;

			return validLocationCheck && validDifficultyCheck && requiredLocationCompleteCheck;
		}

		public Quest GetClaimingOnlineQuest() {
			return claimingOnlineQuest;
		}

		/// <summary>
		/// Does nothing if the progress is already completed. An online claim (requiresOnline and
		/// not cheat) sends no local seed, and rewards are applied only in the service callback
		/// using response.rewardSeed; a failure reports true and grants nothing. Otherwise the
		/// callback body does nothing, and the rewards are applied below.
		/// </summary>
		public void ClaimQuest(Quest quest, bool addDelayedReward = false,
		                       OnClaimQuestCompleted claimQuestCompletedCallback = null, bool cheat = false) {
			QuestProgressionData.QuestProgress questProgress =
				userProgressionData.questProgression.GetOrCreateQuestProgress(quest.id);
			if (!questProgress.completed) {
				QuestReward reward = quest.reward;
				SPLogger.LogDebug("Claiming quest with id: " + quest.id);
				bool isOnline = reward.requiresOnline && !cheat;
				// An offline claim uses this seed both for the request and for generating loot
				// locally.
				int? localSeed = isOnline ? (int?) null : SeedGenerator.GetSeed();
				claimingOnlineQuest = quest;
				gameServices.gameEventService.ClaimQuest(quest.id, cheat, localSeed, isOnline, 
					(response, failure) => {
						if (isOnline) {
							claimingOnlineQuest = null;
							if (failure == null) {
								HandleClaimQuestResponse(quest, response.rewardSeed, addDelayedReward, claimQuestCompletedCallback);
							} else {
								ClaimQuestCallback(claimQuestCompletedCallback, true);
							}
						}
					});

				// The offline path applies rewards right after the request, without waiting for
				// the service.
				if (!isOnline) {
					claimingOnlineQuest = null;
					HandleClaimQuestResponse(quest, localSeed.Value, addDelayedReward, claimQuestCompletedCallback);
				}
			}
		}

		/// <summary>
		/// Unlike CanStartAtLocation, this hides dev-only quests unless cheat mode is on, and it
		/// ignores unlock, schedule and start criteria.
		/// </summary>
		public bool IsNewQuestAtLocation(Quest quest, Location location) {
			QuestProgressionData.QuestProgress questProgress = userProgression.questProgression.GetQuestProgress(quest.id);
			return (questProgress == null || !questProgress.started) &&
			       quest.startCriteria.location == location &&
			       (!quest.devOnly || settings.IsCheatMode());
		}

		public bool CanStartQuest(Quest quest) {
			QuestProgressionData.QuestProgress progress = userProgression.questProgression.GetQuestProgress(quest.id);
			return CanStartQuest(quest, progress);
		}

		/// <summary>
		/// Checks in this order: not started; not completed, unless it is a daily quest, which may
		/// start again after completion; unlock criteria met; start location absent or unlocked;
		/// and for scheduled quests, inside an active slot without a completion in that slot. A
		/// null record passes the first two checks.
		/// </summary>
		private bool CanStartQuest(Quest quest, QuestProgressionData.QuestProgress questProgress) {
			bool notStarted = questProgress == null || !questProgress.started;
			if (!notStarted) {
				return false;
			}

			bool notCompleted = questProgress == null || !questProgress.completed || quest.IsDailyQuest();
			if (!notCompleted) {
				return false;
			}

			bool unlocked = userProgression.lockProgression.IsUnlocked(quest.unlockCriteria);
			if (!unlocked) {
				return false;
			}

			bool startCriteria = HasQuestMetStartCriteria(quest.startCriteria);
			if (!startCriteria) {
				return false;
			}

			bool inScheduleAndNotCompletedForOpenSlot =
				QuestIsInScheduleAndNotAlreadyCompletedInThisSchedulerSlot(quest, questProgress);
			if (!inScheduleAndNotCompletedForOpenSlot) {
				return false;
			}

			return true;
		}

		private bool HasQuestMetStartCriteria(QuestStart questStartCriteria) {
			bool locationIsUnlocked = questStartCriteria.location == null
			                          || userProgression.locationProgression.IsLocationUnlocked(questStartCriteria.location);

			return locationIsUnlocked;
		}

		private bool QuestIsInScheduleAndNotAlreadyCompletedInThisSchedulerSlot(Quest quest,
		                                                                        QuestProgressionData.QuestProgress
			                                                                        questProgress) {
			// Quests without a scheduler skip the slot check entirely.
			if (!quest.unlockCriteria.scheduler) {
				return true;
			}

			DateTime serverNow = TimeManager.ServerTimeUtc();
			List<SchedulerSlot> schedulerSlots = null;
			if (questProgress != null) {
				// Cached slots are reused while SchedulerTools judges enough of them valid at
				// server time. Otherwise fresh slots are built and stored on the record without
				// saving; with no record they are built but not stored.
				if (!SchedulerTools.HasEnoughValidSchedulerSlots(questProgress.schedulerSlots, serverNow)) {
					ScheduleInformation schedulerInformation = SchedulerFactory
						.GetSchedulerInformationWithSchedulerSlots(quest.unlockCriteria.scheduler, serverNow);
					schedulerSlots = schedulerInformation.schedulerSlots;
					questProgress.schedulerSlots = schedulerInformation.schedulerSlots;
				} else {
					schedulerSlots = questProgress.schedulerSlots;
				}
			} else {
				ScheduleInformation schedulerInformation =
					SchedulerFactory.GetSchedulerInformationWithSchedulerSlots(quest.unlockCriteria.scheduler, serverNow);
				schedulerSlots = schedulerInformation.schedulerSlots;
			}

			SchedulerSlot? currentSchedulerSlot =
				SchedulerTools.GetActiveLocationSchedulerSlot(serverNow, schedulerSlots);

			// The last completion is converted to server time before comparing; with no record,
			// null is passed.
			return currentSchedulerSlot.IsBothInSchedulerSlot(serverNow,
				questProgress == null ? (DateTime?) null : TimeManager.ConvertToServerTime(questProgress.lastCompletedOn));
		}

		public bool IsQuestStartedAndObjectivesCompleted(Quest quest) {
			QuestProgressionData.QuestProgress progress = GetQuestProgress(quest.id);
			return IsQuestStartedAndObjectivesCompleted(quest, progress);
		}

		public bool QuestIsInStartedState(QuestProgressionData.QuestProgress questProgress) {
			return questProgress != null && questProgress.started && !questProgress.completed;
		}

		/// <summary>
		/// Every objective is evaluated with no early exit, and all must be complete; a started
		/// quest with no objectives counts as complete.
		/// </summary>
		public bool IsQuestStartedAndObjectivesCompleted(Quest quest, QuestProgressionData.QuestProgress questProgress) {
			if (questProgress == null || !questProgress.started) {
				return false;
			}

			bool ok = true;
			for (int i = 0; i < quest.objectives.Count; i++) {
				ok &= IsQuestObjectiveCompleted(quest.objectives[i], questProgress);
			}

			return ok;
		}

		/// <summary>
		/// Creates the record if needed. UpdateActiveQuests passes save false and saves once for
		/// the whole batch.
		/// </summary>
		public void StartQuest(Quest quest, bool save = true) {
			SPLogger.LogDebug("Starting quest with id: " + quest.id);
			gameServices.gameEventService.StartQuest(quest.id);
			QuestProgressionData.QuestProgress progress = userProgressionData.questProgression.GetOrCreateQuestProgress(quest.id);
			progress.ResetAndStart();
			if (save) {
				userProgressionData.Save();
			}
		}

		public QuestProgressionData.QuestProgress GetQuestProgress(string questId) {
			return userProgressionData.questProgression.GetQuestProgress(questId);
		}

		/// <summary>
		/// ReachPlayerLevel and CompleteAllDailyQuests ignore progress. Undefined counts as
		/// complete, and any other unlisted type throws ArgumentOutOfRangeException.
		/// </summary>
		public bool IsQuestObjectiveCompleted(QuestObjective questObjective, QuestProgressionData.QuestProgress progress) {
			QuestObjective.QuestObjectiveType questObjectiveType = questObjective.questObjectiveType;
			switch (questObjectiveType) {
				case QuestObjective.QuestObjectiveType.PlayLocations:
					if (progress == null) {
						return false;
					}

					return progress.numCompletedLocations >= questObjective.completeNumLocations;
				case QuestObjective.QuestObjectiveType.KillEnemyUnitTypes:
					if (progress == null) {
						return false;
					}

					int count;
					// TryGetValue leaves count at 0 for a type never killed, so killCount 2 with
					// no entry gives false.
					progress.killedUnits.TryGetValue(questObjective.killEnemy.data.id, out count);
					return count >= questObjective.killCount;

				case QuestObjective.QuestObjectiveType.ReachPlayerLevel:
					return userProgression.heroProgression.GetPlayerLevel() >= questObjective.reachPlayerLevel;

				case QuestObjective.QuestObjectiveType.CompleteAllDailyQuests:
					// Calling GetActiveQuests here can start and save daily quests. The objective
					// is met only when exactly one active, non-dev daily quest remains.
					List<Quest> activeQuests = GetActiveQuests();
					int numDailyQuests = 0;

					foreach (var quest in activeQuests) {
						if (!quest.devOnly && quest.IsDailyQuest()) {
							numDailyQuests++;
						}
					}

					if (numDailyQuests == 1) {
						return true;
					}

					return false;
				case QuestObjective.QuestObjectiveType.SlotOrUpgradeUnit:
					if (progress == null) {
						return false;
					}

					return progress.upgradedAUnit;
				case QuestObjective.QuestObjectiveType.RaidLocation:
					if (progress == null) {
						return false;
					}

					return progress.numRaids >= questObjective.raidCount;
				case QuestObjective.QuestObjectiveType.Undefined:
					return true;
				default:
					throw new ArgumentOutOfRangeException();
			}
		}

		/// <summary>
		/// Notifies for any objective of any active quest whose reachPlayerLevel equals the new
		/// level exactly, whatever the objective type or started state. Nothing is recorded, since
		/// ReachPlayerLevel completion is read live from the hero level.
		/// </summary>
		private void OnPlayerLeveledUp() {
			int playerLevel = userProgression.heroProgression.GetPlayerLevel();
			List<Quest> activeQuests = GetActiveQuests();
			foreach (var quest in activeQuests) {
				for (int i = 0; i < quest.objectives.Count; i++) {
					QuestObjective questObjective = quest.objectives[i];
					if (playerLevel == questObjective.reachPlayerLevel) {
						ShowQuestNotification(quest,
							"Reached level: " + questObjective.reachPlayerLevel);
					}
				}
			}
		}
	}
}
