/*
 * Decides whether the universe's timed reward schedules can be claimed or should be shown, and
 * records claims and dismissals per schedule in a dictionary owned by the saved progression data.
 * A reward is claimable only when ftueProgression reports daily rewards unlocked, the schedule is
 * active, this period's claims are fewer than its rewards, and the last claim fell in an earlier
 * slot. Claims go through the game event service; only after a successful response does the client
 * store the returned count and time, grant the matching item locally and save. Times are stored in
 * client time and converted to server time before slot comparisons.
 */
using System;
using System.Collections.Generic;
using landetor.Client;
using landetor.Client.Services;
using landetor.Content;
using landetor.Game;
using landetor.Game.Loot;
using landetor.UserProgress.Data;
using TeltaRex.Client.API.DataTypes;
using UnityEngine;
using TeltaRex.Core.Logging;
using TeltaRex.Core;

namespace landetor.UserProgress 
{
    public class RewardScheduleProgression
    {
        readonly UserProgressionData userProgressionData;
        readonly UserProgression userProgression;
        readonly GameEventService gameEventService;
        readonly Universe universe;
        /// <summary>
        /// This is the same dictionary instance as
        /// userProgressionData.rewardScheduleProgressionData, so adding or removing entries here
        /// changes what Save writes.
        /// </summary>
        readonly Dictionary<string, RewardScheduleProgressionData> rewardScheduleProgressionDataDictionary;

        public RewardScheduleProgression(UserProgression userProgression, UserProgressionData userProgressionData, GameEventService gameEventService, Universe universe) 
        {
            this.userProgression = userProgression;
            this.userProgressionData = userProgressionData;
            this.gameEventService = gameEventService;
            this.universe = universe;
            rewardScheduleProgressionDataDictionary = userProgressionData.rewardScheduleProgressionData;
        }

        /// <summary>
        /// Stops at the first claimable schedule; a schedule without a stored entry is passed as
        /// null and counts as never claimed.
        /// </summary>
        public bool CanClaimAnyScheduledReward()
        {
            if (!IsUnlocked())
            {
                return false;
            }
            var now = TimeManager.ServerTimeUtc();
            foreach(var rewardSchedule in universe.rewardSchedules)
            {
                RewardScheduleProgressionData rewardScheduleProgressionData;
                rewardScheduleProgressionDataDictionary.TryGetValue(rewardSchedule.id, out rewardScheduleProgressionData);
                if (CanClaimScheduledReward(now, rewardSchedule, rewardScheduleProgressionData))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// A dismissal hides the reward until a later slot begins; a schedule with no entry skips
        /// this check. The player level check in IsUnlocked is not applied here.
        /// </summary>
        public bool ShouldShowDailyReward(DateTime serverNow, RewardSchedule rewardSchedule)
        {
            var rewardScheduleProgressionData = GetRewardScheduleProgressionData(rewardSchedule);
            if(rewardScheduleProgressionData != null)
            {
                if (!rewardSchedule.IsInALaterSlot(TimeManager.ConvertToServerTime(rewardScheduleProgressionData.lastDismissedTime), serverNow))
                {
                    return false;
                }
            }


            return CanClaimScheduledReward(serverNow, rewardSchedule, rewardScheduleProgressionData);
        }

        public bool CanClaimScheduledReward(DateTime serverNow, RewardSchedule rewardSchedule, RewardScheduleProgressionData rewardScheduleProgressionData)
        {
            if (userProgression.ftueProgression.DailyRewardsUnlocked() && rewardSchedule.IsActive(serverNow))
            {
                if(rewardScheduleProgressionData == null)
                {
                    // With no stored entry there is no claim count or last claim time to check.
                    return true; // new schedule, can claim
                }

                // Once this period's claim count reaches the reward count, nothing more is
                // claimable until a new period starts.
                if(GetNumClaimedScheduledRewards(serverNow, rewardSchedule, rewardScheduleProgressionData) >= rewardSchedule.rewards.Count)
                {
                    return false; // Finnished all rewards
                }

                // For example, after a claim, a second attempt in the same slot is refused, and a
                // later slot makes it claimable again.
                if(rewardSchedule.IsInALaterSlot(TimeManager.ConvertToServerTime(rewardScheduleProgressionData.lastClaimedTime), serverNow))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Returns 0 when there is no entry or the last claim was in an earlier period, so the
        /// stored count resets for each new period.
        /// </summary>
        public int GetNumClaimedScheduledRewards(DateTime serverNow, RewardSchedule rewardSchedule, RewardScheduleProgressionData rewardScheduleProgressionData)
        {
            if(rewardScheduleProgressionData != null && rewardSchedule.IsInSamePeriod(TimeManager.ConvertToServerTime(rewardScheduleProgressionData.lastClaimedTime), serverNow))
            {
                return rewardScheduleProgressionData.GetNumClaimedRewards();
            }
            return 0;
        }

        /// <summary>
        /// Linear search over universe.rewardSchedules; returns null when no id matches.
        /// </summary>
        public RewardSchedule GetRewardSchedule(string rewardScheduleId)
        {
            foreach(var rewardSchedule in universe.rewardSchedules)
            {
                if(rewardSchedule.id == rewardScheduleId)
                {
                    return rewardSchedule;
                }
            }

            return null;
        }

        /// <summary>
        /// The cheat flag skips the local check; the final argument to the service is true only
        /// when that check failed, which happens only on the cheat path.
        /// </summary>
        public void ClaimScheduledReward(RewardSchedule rewardSchedule, GameEventService.ClaimScheduledRewardCompleted claimScheduledRewardCompletedCallback, bool cheat = false)
        {
            var canClaim = CanClaimScheduledReward(TimeManager.ServerTimeUtc(), rewardSchedule, GetRewardScheduleProgressionData(rewardSchedule));
            if (canClaim || cheat)
            {
                gameEventService.ClaimScheduledReward(rewardSchedule.id, (response, failure) =>
                {
                    if (failure == null)
                    {
                        // The entry is created on the first successful claim, not when the claim
                        // is sent.
                        var rewardScheduleProgressionData = GetOrAddRewardScheduleProgressionData(rewardSchedule.id);
                        SPLogger.LogDebug("Response numClaimedRewards: " + response.numClaimedRewards + " Response converted to client time: " + TimeManager.ConvertToClientTime(response.lastClaimedOn)  + " Response non-converted time " + response.lastClaimedOn);
                        SPLogger.LogDebug("Server time: " + TimeManager.ServerTimeUtc());
                        // The response's count and time overwrite local values; the time is
                        // converted to client time before it is stored.
                        rewardScheduleProgressionData.SetClaimed(response.numClaimedRewards, TimeManager.ConvertToClientTime(response.lastClaimedOn));
                        // The count includes this claim, so the reward index is one less; a
                        // response count of 3 grants rewards index 2.
                        var itemAmount = rewardSchedule.GetReward(response.numClaimedRewards - 1);
                        if(itemAmount != null)
                        {
                            userProgression.itemProgression.AddItemLocally(itemAmount.item.GetExperimentItem().id, itemAmount.amount, false);
                        }
                        userProgressionData.Save();
                    } 
                    else 
                    {
                        SPLogger.LogWarning("Failed to claim reward: " + failure.failureType + ", " + failure.failureData);
                    }
                    // The callback runs for both success and failure, after local state has been
                    // updated.
                    if(DelegateHelper.IsValidCallback(claimScheduledRewardCompletedCallback))
                    {
                        claimScheduledRewardCompletedCallback(response, failure);
                    }
                }, !canClaim);
            }
        }

        /// <summary>
        /// Sends the current period's claim count with the period start as last claim time, then
        /// mirrors that locally if an entry exists, so the last claim falls before the current slot
        /// whenever now is past the period's first slot.
        /// </summary>
        public void Cheat_NextScheduledReward(RewardSchedule rewardSchedule)
        {
            var now = TimeManager.ServerTimeUtc();
            var rewardScheduleProgressionData = GetRewardScheduleProgressionData(rewardSchedule);
            var startTime = rewardSchedule.GetPeriodStartTime(now);
            gameEventService.Cheat_CheatSetClaimedScheduledRewardsEvent(rewardSchedule.id, GetNumClaimedScheduledRewards(now, rewardSchedule, rewardScheduleProgressionData), TimeManager.ConvertToClientTime(startTime));
            if(rewardScheduleProgressionData != null)
            {
                rewardScheduleProgressionData.lastClaimedTime = TimeManager.ConvertToClientTime(startTime);
                userProgressionData.Save();
            }
        }
        
        public void Cheat_ResetRewardSchedule(RewardSchedule rewardSchedule)
        {
            gameEventService.Cheat_ResetRewardScheduleEvent(rewardSchedule.id);
            // Saves only when an entry was actually removed.
            if(rewardScheduleProgressionDataDictionary.Remove(rewardSchedule.id))
            {
                userProgressionData.Save();
            }
        }

        public RewardScheduleProgressionData GetRewardScheduleProgressionData(RewardSchedule rewardSchedule)
        {
            return GetRewardScheduleProgressionData(rewardSchedule.id);
        }

        /// <summary>
        /// Creates and registers an entry when none exists, so callers always get a non-null entry
        /// that Save will persist.
        /// </summary>
        RewardScheduleProgressionData GetOrAddRewardScheduleProgressionData(string rewardScheduleId)
        {
            RewardScheduleProgressionData rewardScheduleProgressionData;
            rewardScheduleProgressionDataDictionary.TryGetValue(rewardScheduleId, out rewardScheduleProgressionData);
            if(rewardScheduleProgressionData == null)
            {
                rewardScheduleProgressionData = new RewardScheduleProgressionData();
                rewardScheduleProgressionData.rewardScheduleId = rewardScheduleId;
                rewardScheduleProgressionDataDictionary.Add(rewardScheduleId, rewardScheduleProgressionData);
            }
            return rewardScheduleProgressionData;
        }

        RewardScheduleProgressionData GetRewardScheduleProgressionData(string rewardScheduleId)
        {
            RewardScheduleProgressionData rewardScheduleProgressionData;
            rewardScheduleProgressionDataDictionary.TryGetValue(rewardScheduleId, out rewardScheduleProgressionData);
            return rewardScheduleProgressionData;
        }

        public void DismissReward(RewardSchedule rewardSchedule)
        {
            var currentRewardProgressionDataEntry = GetOrAddRewardScheduleProgressionData(rewardSchedule.id);
            // Stored in client time; ShouldShowDailyReward converts it to server time before
            // comparing slots.
            currentRewardProgressionDataEntry.SetDismissed(TimeManager.CurrentClientTimeUtc());
            userProgressionData.Save();
        }

        /// <summary>
        /// Player level must reach the universe's daily reward unlock level;
        /// CanClaimAnyScheduledReward checks this before any schedule.
        /// </summary>
        public bool IsUnlocked()
        {
            return userProgression.heroProgression.GetPlayerLevel() >= universe.unlocks.dailyRewardUnlockLevel;
        }
    }
}
