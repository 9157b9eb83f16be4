/*
 * Stands in for the server-facing event sender by answering each game event locally. SendGameEvent
 * builds a fake response JSON for the event type and hands it straight to the event's callback. It
 * then reports server activity and applies an empty event list through the GameStateSynchronizer,
 * so the same post-response path runs as with a real batch. Responses to scheduled-reward claims
 * and raids are derived from the local UserProgression, which must be assigned before such events
 * arrive; the other types only draw fresh seeds from SeedGenerator.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using TeltaRex.Client.API.DataTypes;
using TeltaRex.Core;
using TeltaRex.Core.Logging;
using landetor.Client.DTO.Events.GameEvents.Request;
using landetor.Client.DTO.Events.GameEvents.Response;
using landetor.Client.ResponseProcessing;
using landetor.Client.Services;
using landetor.UserProgress;

namespace landetor.Client.Mock
{
    public class MockGameEventSender : IGameEventSender
    {
        /// <summary>
        /// May be null; SendGameEvent checks it before each use.
        /// </summary>
        private readonly GameStateSynchronizer gameStateSynchronizer;
        /// <summary>
        /// Public and not set by the constructor; CLAIM_SCHEDULED_REWARD and RAID_LOCATION events
        /// dereference it, so it must be assigned before either of them is sent.
        /// </summary>
        public UserProgression userProgression;
        private readonly ILogger iLogger;

        public MockGameEventSender(GameStateSynchronizer gameStateSynchronizer, ILogger iLogger)
        {
            this.gameStateSynchronizer = gameStateSynchronizer;
            this.iLogger = iLogger;
        }

        /// <summary>
        /// Predicts the server's answer to a scheduled-reward claim. It reads the schedule id from
        /// the event JSON, counts the rewards already claimed at the current client time, and
        /// reports that count plus one, stamped with the current time in milliseconds since 1970.
        /// For example, if two rewards are claimed now, the response says 3.
        /// </summary>
        private ClaimScheduledRewardResponseDto CreateClaimScheduleRewardResponseFromSentGameEvent(GameEvent gameEvent)
        {
            var rewardScheduleProgressionModel = this.userProgression.rewardScheduleProgression;
            var claimScheduledRewardResponseDto = new ClaimScheduledRewardResponseDto();

            var claimScheduledRewardEventData = JsonConvert.DeserializeObject<ClaimScheduledRewardEventData>(gameEvent.eventData);
            var rewardScheduleId = claimScheduledRewardEventData.rewardScheduleId;

            var rewardSchedule = rewardScheduleProgressionModel.GetRewardSchedule(rewardScheduleId);
            var numClaimedScheduledRewards = rewardScheduleProgressionModel.GetNumClaimedScheduledRewards(TimeManager.CurrentClientTimeUtc(), rewardSchedule, rewardScheduleProgressionModel.GetRewardScheduleProgressionData(rewardSchedule));
            //+1 because we are talking about what it will be after we processed the event
            claimScheduledRewardResponseDto.numClaimedRewards = numClaimedScheduledRewards + 1;
            claimScheduledRewardResponseDto.lastClaimedOn = TimeManager.CurrentClientTimeUtc().ToMillisSince1970();
            claimScheduledRewardResponseDto.rewardScheduleId = rewardScheduleId;

            return claimScheduledRewardResponseDto;
        }

        /// <summary>
        /// Answers synchronously: the callback runs before this method returns, and the return
        /// value is always 0. The sendItNow and resetGameEventRetryTimer flags are not read.
        /// </summary>
        public long SendGameEvent(GameEvent gameEvent, bool sendItNow, bool resetGameEventRetryTimer)
        {
            if (gameEvent.callback != null)
            {
                // An event type that no case below matches leaves this empty string as the
                // response passed to the callback.
                var responseData = string.Empty;
                var expectedResponseType = gameEvent.gameEventType;
                switch (expectedResponseType)
                {
                    case "START_LOCATION":
                        var startLocationResponseDto = new StartLocationResponseDto();
                        // Each seed is a separate SeedGenerator draw, so gameplay and unit loot
                        // get independent values.
                        startLocationResponseDto.gameplaySeed = SeedGenerator.GetSeed();
                        startLocationResponseDto.unitLootSeed = SeedGenerator.GetSeed();
                        responseData = JsonConvert.SerializeObject(startLocationResponseDto);
                        break;
                    case "CLAIM_SCHEDULED_REWARD":
                        var claimScheduledRewardResponseDto = this.CreateClaimScheduleRewardResponseFromSentGameEvent(gameEvent);
                        responseData = JsonConvert.SerializeObject(claimScheduledRewardResponseDto);
                        break;
                    case "COMPLETE_LOCATION":
                        var completeLocationResponseDto = new CompleteLocationResponseDto();
                        completeLocationResponseDto.rewardSeed = SeedGenerator.GetSeed();
                        responseData = JsonConvert.SerializeObject(completeLocationResponseDto);
                        break;
                    case "PURCHASE_PRODUCT":
                        // Only the product id is echoed back from the request; the reward seed is
                        // a new draw.
                        var eventData = JsonConvert.DeserializeObject<PurchaseProductEventData>(gameEvent.eventData);
                        var purchaseProductResponseDto = new PurchaseProductResponseDto
                        {
                            productId = eventData.productId,
                            rewardSeed = SeedGenerator.GetSeed()
                        };
                        responseData = JsonConvert.SerializeObject(purchaseProductResponseDto);
                        break;
                    case "CLAIM_QUEST":
                        // Echoes the quest id from the request next to a fresh reward seed.
                        var claimQuestRequestData = JsonConvert.DeserializeObject<ClaimQuestEventData>(gameEvent.eventData);
                        var claimQuestResponseDto = new ClaimQuestResponseDto
                        {
                            questId = claimQuestRequestData.questId,
                            rewardSeed = SeedGenerator.GetSeed()
                        };
                        responseData = JsonConvert.SerializeObject(claimQuestResponseDto);
                        break;
                    case "RAID_LOCATION":
                        var raidLocationRequestData = JsonConvert.DeserializeObject<RaidLocationEventData>(gameEvent.eventData);
                        // May be null for a location with no progress; the raid-state lines below
                        // check for that before reading it.
                        var locationProgressionData = this.userProgression.userProgressionData.GetLocationProgress(raidLocationRequestData.locationId);
                        var fakeResponse = new RaidLocationResponseDto();
                        fakeResponse.raidState = new RaidStateDto();
                        // The count from the raid progression plus one, so the response shows the
                        // state after this raid; for example, 4 raids so far gives numRaids 5.
                        fakeResponse.raidState.numRaids = this.userProgression.raidProgression.GetNumRaidsAndUpdateRaidState(locationProgressionData, TimeManager.CurrentClientTimeUtc()) + 1;
                        fakeResponse.raidState.firstRaidedOn = (locationProgressionData != null && locationProgressionData.raidState != null 
                                                                && locationProgressionData.raidState.firstRaidedOn.HasValue) 
                                                                ? locationProgressionData.raidState.firstRaidedOn.Value.ToMillisSince1970() 
                                                                : DateTime.Now.AddMinutes(-1).ToMillisSince1970(); //if we don't have a first raid date, set it to the past
                        // Falls back to 0 restarts when the location or its raid state is missing.
                        fakeResponse.raidState.numRestarts = locationProgressionData != null && locationProgressionData.raidState != null ? locationProgressionData.raidState.numRestarts : 0;
                        fakeResponse.rewardSeed = SeedGenerator.GetSeed();
                        responseData = JsonConvert.SerializeObject(fakeResponse);
                        break;
                }

                // Called with null as the second argument in every case.
                gameEvent.callback(responseData, null);

            }

            iLogger.LogDebug("Playing with 'dont sync'. No game-event to send.");

            // Runs whether or not the event had a callback, so energy tracking sees activity for
            // every sent event.
            if (gameStateSynchronizer != null)
            {
                gameStateSynchronizer.OnAnyServerGameResponse();
            }

            // An empty list is serialized to JSON, so DoApplyEventData deserializes no events and
            // handles nothing. It goes through DoApplyEventData, which, unlike ApplyEventData,
            // does not stop when syncing is off.
            var eventList = new List<Event>();
           
            var eventListString = JsonConvert.SerializeObject(eventList);
            if (gameStateSynchronizer != null)
            {
                gameStateSynchronizer.DoApplyEventData(eventListString);
            }

            return 0;
        }
    }
}
