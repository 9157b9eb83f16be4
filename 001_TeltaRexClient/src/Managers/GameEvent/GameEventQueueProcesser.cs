/*
 * Keeps an ordered, file-persisted queue of game events per user and delivers it to the game
 * service in batches from a coroutine that polls every 50 ms. A batch of up to 50 events goes out
 * when at least 50 are queued or a flush has been forced, the user has both a session id and a
 * user id, and the retry tracker is not cooling down. Events leave the queue only after the server
 * accepts their batch. A full game-state sync is requested by flag and runs only on an empty
 * queue; a new event arriving mid-sync marks it interrupted so it repeats later. The isSending
 * flag allows one request at a time, and replies tagged with another user id only start a retry
 * wait.
 */
using System.Collections;
using System.Collections.Generic;
using TeltaRex.Client.API;
using TeltaRex.Client.API.BatchResponse;
using TeltaRex.Client.API.DataTypes;
using TeltaRex.Client.Session;
using TeltaRex.Client.Retries;
using TeltaRex.Core;
using TeltaRex.Core.Logging;
using TeltaRex.Core.SaveLoading;
using TeltaRex.Client.Web;
using TeltaRex.Client.Web.DTO.GameEvent;
using TeltaRex.Client.Web.DTO.Response;
using TeltaRex.Client.Web.DTO;

using Newtonsoft.Json;

using System;
using UnityEngine;

namespace TeltaRex.Client.Managers.GameEvent
{
    public class GameEventQueueProcesser
    {
        public delegate void GameEventError(Error error);
        public event GameEventError onGameEventError
        {
            add => gameEventErrorInvoker += value;
            remove => gameEventErrorInvoker -= value;
        }
        /// <summary>
        /// Each invoker starts as a no-op lambda, so raising it needs no null check.
        /// </summary>
        private GameEventError gameEventErrorInvoker = error => { };

        public delegate void FullSyncError(Error error);
        public event FullSyncError onFullSyncError
		{
			add => fullSyncErrorInvoker += value;
			remove => fullSyncErrorInvoker -= value;
		}
		private FullSyncError fullSyncErrorInvoker = error => { };

        public delegate void GameEventWarning(string message);
		public event GameEventWarning onGameEventWarning
		{
			add => gameEventWarningInvoker += value;
			remove => gameEventWarningInvoker -= value;
		}
		private GameEventWarning gameEventWarningInvoker = message => { };

        private readonly GameServiceClient gameServiceClient;
        private readonly IBatchResponseProcesser batchResponseProcesser;
        private readonly IGameStateSynchronizer gameStateSynchronizer;
        private readonly IClientSaveData saveData;
        private readonly string installId;
        private readonly string universeVersion;

        private GameEventQueue gameEventQueue;
        private readonly int queuePollTimeMillis = 50;
        /// <summary>
        /// The send threshold, which through maxBatchSize is also the largest batch size.
        /// </summary>
        private readonly int queueFlushThreshold = 50;
        private readonly RetryTracker retryTracker;
        private readonly GameEventBatchCallbackDispatcher gameEventBatchCallbackDispatcher;

        /// <summary>
        /// Set to the current queue length by ForceQueueFlush, and any positive value lets
        /// ShouldSendEvent send below the threshold. After each accepted batch it is reset to what
        /// remains. For example, 120 queued with a forced flush gives 120, then 70, then 20 and
        /// finally 0.
        /// </summary>
        private int numberOfEventsToFlush;
        private bool isSending;
        private bool failedLastSend;
        private bool doFullSync;
        private bool fullSyncInterrupted;
        private bool isSendingFullSync;
        private string userId;
        private long currentQueueLappNummer;

        /// <summary>
        /// An empty or null user id leaves just the anonymous name, which is how events queued
        /// before login share one file.
        /// </summary>
        private string filename
        {
            get
            {
                return saveData.GetUserData().userId + anonymousFilename;
            }
        }

        private string anonymousFilename
        {
            get
            {
                return "_game_event_queue.json";
            }
        }

        private int maxBatchSize
        {
            get
            {
                return queueFlushThreshold;
            }
        }

        /// <summary>
        /// Running numbers are issued in order and events leave from the front, so every number at
        /// or below this value has been accepted. Example: 10 events added in total with 3 still
        /// queued gives 7.
        /// </summary>
        private long lastSentQueueLappNummer
        {
            get
            {
                return currentQueueLappNummer - GetQueueSize();
            }
        }

        public bool processGameEvents = true;

        private const string currentQueueLappNummerFilename = "currentQueueLappNummer.file";
        
		public GameEventQueueProcesser
        (
            GameServiceClient gameServiceClient,
            IBatchResponseProcesser batchResponseProcesser,
            IGameStateSynchronizer gameStateSynchronizer,
            ICoroutineStarter coroutineStarter,
            IClientSaveData saveData,
            string installId,
            string universeVersion)
        {
            this.gameServiceClient = gameServiceClient;
            this.batchResponseProcesser = batchResponseProcesser;
            this.gameStateSynchronizer = gameStateSynchronizer;
            this.saveData = saveData;
            this.installId = installId;
            this.universeVersion = universeVersion;
            userId = saveData.GetUserData().userId;
            
            RegisterEvents();

            // A missing file starts the count at 0; Convert.ToInt64 throws if the stored text is
            // not a number.
            currentQueueLappNummer = Convert.ToInt64(SaveLoad.LoadOrGetDefaultString(currentQueueLappNummerFilename, "0"));

            LoadGameEventQueue();
            retryTracker = new RetryTracker(coroutineStarter);
            gameEventBatchCallbackDispatcher = new GameEventBatchCallbackDispatcher();
            // The queue and the retry tracker must exist before the coroutine starts, because the
            // loop reads them on every tick, the first one included.
            coroutineStarter.StartChildCoroutine(ProcessQueue());
        }

        private void RegisterEvents()
        {
            // This is a plain assignment, so it replaces any other handler on
            // onGetGameStateCompleted.
            gameServiceClient.onGetGameStateCompleted = OnFullSync;
            saveData.onUserDataSaved += OnUserDataPossiblyUpdated;
        }

        public bool IsMyMessageSent(long queueLappNummer)
        {
            return lastSentQueueLappNummer >= queueLappNummer;
        }

        /// <summary>
        /// The queue file and the counter file are both rewritten on every add, so a restart keeps
        /// both. Example: with the counter at 41, the event gets number 42.
        /// </summary>
        public long AddToQueue(API.DataTypes.GameEvent gameEvent)
        {
            gameEventQueue.gameEvents.Add(gameEvent);
            SaveLoad.SaveJson(filename, gameEventQueue);
            currentQueueLappNummer++;
            SaveLoad.SaveString(currentQueueLappNummerFilename, currentQueueLappNummer.ToString());

            // We got new event to send, cancel the full sync, we will do a new full sync once the message queue is empty.
            if (isSendingFullSync)
            {
                fullSyncInterrupted = true;
                ForceQueueFlush();
                SPLogger.LogDebug("Interrupting full sync.");
            }

            return currentQueueLappNummer;
        }

        public void ForceQueueFlush()
        {
            numberOfEventsToFlush = gameEventQueue.gameEvents.Count;
        }

        public void AddFullSyncToEndOfQueue()
        {
            doFullSync = true;
        }

        public int GetQueueSize()
        {
            return gameEventQueue.gameEvents.Count;
        }

        public bool IsAtHighestRetryInterval()
        {
            return retryTracker.IsAtHighestRetryLength();
        }

        private void OnUserDataPossiblyUpdated(string newUserId)
        {
            // Only a switch to a non-empty id counts; a change to an empty id keeps the current
            // queue and user id.
            var userIdHasChanged = userId != newUserId && !string.IsNullOrEmpty(newUserId);
            if (userIdHasChanged)
            {
                SPLogger.LogDebug($"User id changed. Previous: {userId}, new: {newUserId}");

                // This probably happens after game has been loaded, we need to move all messages
                // from the previous queue to the new queue
                if (string.IsNullOrEmpty(userId))
                {
                    // Events queued while anonymous are appended after those already in the new
                    // user's file and saved under the new name, and the anonymous file is reset to
                    // an empty queue. LoadGameEventQueue takes its file name from the save data,
                    // so the new id must already be saved there.
                    List<API.DataTypes.GameEvent> currentQueue = gameEventQueue.gameEvents;
                    LoadGameEventQueue();
                    gameEventQueue.gameEvents.AddRange(currentQueue);
                    SaveLoad.SaveJson(filename, gameEventQueue);
                    SaveLoad.SaveJson(anonymousFilename, new GameEventQueue());
                }
                else
                    LoadGameEventQueue(); // The ProcessQueue-coroutine will now flush the previous queue-file to server. Then we will load the new file.

                userId = newUserId;
            }
        }

        public bool IsSending()
        {
            return isSending;
        }

        public bool FailedLastSend()
        {
            return failedLastSend;
        }

        public void ResetRetryTimer()
        {
            retryTracker.ResetRetryCount();
        }

        private void LoadGameEventQueue()
        {
            gameEventQueue = SaveLoad.LoadOrCreateJson<GameEventQueue>(filename);
        }

        /// <summary>
        /// Each pass does at most one full sync or one batch, then waits 0.05 s. SendBatchOfEvents
        /// only starts the request, and isSending stays true until the response handler's finally
        /// block clears it, so passes in between send nothing.
        /// </summary>
        private IEnumerator ProcessQueue()
        {
            while (true)
            {
                // A due full sync takes the pass instead of a batch; ShouldDoFullSync already
                // requires an empty queue.
                if (ShouldDoFullSync() && !isSending)
                {
                    DoFullSync();
                    yield return new WaitForSeconds(GetWaitingTimeInSeconds());
                }
                else
                {
                    bool userHasSessionId = !string.IsNullOrEmpty(SessionHandler.SessionId);
                    bool userHasUserId = !string.IsNullOrEmpty(saveData.GetUserData().userId);
                    if (userHasSessionId && !userHasUserId)
                    {
                        SPLogger.LogWarning("You have a session id but no user Id. How did this happen.");
                    }

                    if (ShouldSendEvent() && !isSending)
                    {
                        var gameEventsToSend = PeekFromQueue();
                        // An empty peek waits once, and the continue skips the second wait below.
                        if (gameEventsToSend.Count == 0)
                        {
                            yield return new WaitForSeconds(GetWaitingTimeInSeconds());
                            continue;
                        }

                        SendBatchOfEvents(gameEventsToSend);
                    }

                    // Force sleep regardless whether or not we send.
                    yield return new WaitForSeconds(GetWaitingTimeInSeconds());
                }
            }
        }

        /// <summary>
        /// 50 / 1000f gives 0.05 seconds between passes.
        /// </summary>
        private float GetWaitingTimeInSeconds()
        {
            return queuePollTimeMillis / 1000f;
        }

        /// <summary>
        /// Both flags are cleared in OnFullSync's finally block, while doFullSync stays set until a
        /// successful, uninterrupted reply.
        /// </summary>
        private void DoFullSync()
        {
            SPLogger.LogDebug("DOING FULL SYNC");
            isSending = true;
            isSendingFullSync = true;
            gameServiceClient.GetGameState(saveData.GetUserData().userId, SessionHandler.SessionId, universeVersion);
        }

        /// <summary>
        /// Replies for another user id change nothing but still clear the sending flags. On an
        /// interrupted sync the server progression is discarded and the flag stays set, so the sync
        /// repeats after the new events leave the queue. On error the retry tracker starts its
        /// wait, and doFullSync stays set so the sync is tried again afterwards.
        /// </summary>
        private void OnFullSync(string serverUserProgression, string sentUserId, Error error)
        {
            try
            {
                var isMyOwnMessage = sentUserId == userId;
                if (isMyOwnMessage)
                {
                    var fullSyncWasInterruptedByOtherMessage = fullSyncInterrupted;
                    if (fullSyncWasInterruptedByOtherMessage)
                    {
                        fullSyncInterrupted = false;
                        AddFullSyncToEndOfQueue();
                    }

                    if (error == null)
                    {
                        retryTracker.ResetRetryCount();
                        failedLastSend = false;
                        if (!fullSyncWasInterruptedByOtherMessage)
                        {
                            gameStateSynchronizer.OnAnyServerGameResponse();
                            gameStateSynchronizer.SetProgression(serverUserProgression);
                            doFullSync = false;
                        }
                    }
                    else
                    {
                        retryTracker.TriggerWaitForRetry(); // We wait some seconds before retry, because the server is maybe down for now.
                        failedLastSend = true;
                        fullSyncErrorInvoker.Invoke(error);
                    }
                }
            }
            finally
            {
                isSending = false;
                isSendingFullSync = false;
            }
        }

        /// <summary>
        /// Age is the number of milliseconds from creation to the current client time; an event
        /// created 2.5 seconds ago gets 2500. Events whose createdOn does not convert keep their
        /// previous age.
        /// </summary>
        private void SetAgeOnGameEvents(List<API.DataTypes.GameEvent> gameEvents)
        {
            foreach(var gameEvent in gameEvents)
            {
                var gameEventCreated = gameEvent.createdOn.ToDateTimeUtcFromUnixMs();
                if (gameEventCreated.HasValue)
                {
                    gameEvent.age = CalculateAge(gameEventCreated.Value, TimeManager.CurrentClientTimeUtc());
                }
            }
        }

        private long CalculateAge(DateTime createdOn, DateTime utcNow)
        {
            return Convert.ToInt64((utcNow - createdOn).TotalMilliseconds);
        }

        /// <summary>
        /// isSending is set first so the coroutine cannot start another batch. With
        /// processGameEvents off, nothing is sent and the batch is handed back as a fake error
        /// under the current user id, which takes the failure path and keeps the events queued. An
        /// exception while serializing or starting the request clears isSending, so a later pass
        /// retries the same events.
        /// </summary>
        private void SendBatchOfEvents(List<API.DataTypes.GameEvent> gameEvents)
        {
            try
            {
                isSending = true;
                if (processGameEvents)
                {
                    SetAgeOnGameEvents(gameEvents);
                    string jsonRequestBody = GameEventsSerializer.SerializeEventList(gameEvents, installId);
                    // The request is tagged with the saved user id, and HandleGameEventResponse
                    // compares the id returned in the callback with the userId field.
                    gameServiceClient.GameEventBatch(jsonRequestBody, saveData.GetUserData().userId, SessionHandler.SessionId, 
                        (gameEventResultData, userIdParam, error) =>
                        {
                            HandleGameEventResponse(error, gameEvents, gameEventResultData, userIdParam);
                        }
                        
                    );
                }
                else
                {
                    HandleGameEventResponse(Error.FakeError(), gameEvents, string.Empty, userId);
                }
            }
            catch (Exception e)
            {
                SPLogger.LogError($"Encountered exception when sending batch of gameEvents: {e.Message}");
                isSending = false;
            }
        }

        /// <summary>
        /// On success the sent events are removed, retries are reset and per-event callbacks run
        /// before the batch response is handled. On error the events stay queued until the retry
        /// wait ends. A reply for another user also only starts a retry wait.
        /// </summary>
        private void HandleGameEventResponse
        (
            Error error,
            List<API.DataTypes.GameEvent> gameEventsSent,
            string gameEventResultData,
            string sentUserId)
        {
            try
            {
                bool isMyOwnMessage = sentUserId == userId;
                if (isMyOwnMessage)
                {
                    if (error == null)
                    {
                        RemoveFromQueue(gameEventsSent);
                        // Sets the flush count to the remaining events, so they keep going out in
                        // further batches without waiting for the threshold.
                        ForceQueueFlush();
                        retryTracker.ResetRetryCount();
                        failedLastSend = false;

                        var failures = gameEventBatchCallbackDispatcher.DispatchCallbacks(
                            gameEventsSent,
                            JsonConvert.DeserializeObject<GameEventResults>(gameEventResultData)
                        );

                        IBatchResponse batchResponse = batchResponseProcesser.DeserializeBatchResponse(gameEventResultData);

                        // It is possible to play with being a few seconds ahead of the server, so we always should force a total sync to be certain that the state is
                        // without any possible cheating.
                        bool willUpdatePlayerState = batchResponseProcesser.WillUpdatePlayerState(batchResponse);
                        bool aMessageFailed = failures.Count > 0; 
                        if (aMessageFailed || willUpdatePlayerState)
						{
							if (failures.Count > 0)
                            {
								// Failures that are all of type AGED_MESSAGE are not reported;
								// otherwise the warning carries the first failure's type.
								if (!OnlyIgnoreableErrors(failures))
								{
									SPLogger.LogWarning("There was (a) message(s) with warning(s). Look above in the log(s).");
									gameEventWarningInvoker.Invoke(failures[0].failureType);
								}
							}
							if (willUpdatePlayerState)
							{
								SPLogger.LogWarning("Batch result contained player state.");
							}
                            // The count was just reset to the remaining events, so a full sync is
                            // scheduled only when events are still queued, for example 70 left
                            // after a 50-event batch.
                            if (numberOfEventsToFlush > 0)
                            {
                                AddFullSyncToEndOfQueue();
                            }
                        }

                        // While a full sync is pending, the batch response is not applied;
                        // otherwise it is processed directly here.
                        if (!doFullSync)
						{
							batchResponseProcesser.ProcessBatchResponse(batchResponse);
						}
                    }
                    else
                    {
                        retryTracker.TriggerWaitForRetry(); // We wait some seconds before retry, because the server is maybe down for now.
                        failedLastSend = true;
                        gameEventErrorInvoker.Invoke(error);
                    }
                }
                else
                {
                    retryTracker.TriggerWaitForRetry();
                }
            }
            finally
            {
                isSending = false;
            }
        }

        /// <summary>
        /// True when every failure has type AGED_MESSAGE. An empty list also gives true, though the
        /// caller passes only non-empty lists.
        /// </summary>
        private static bool OnlyIgnoreableErrors(List<GameEventFailure> potentialFailures)
        {
            bool onlyIgnoreableErrorsInBatch = true;

            foreach(var potentialFailure in potentialFailures) 
            {
                if (potentialFailure.failureType != "AGED_MESSAGE") 
                {
                    onlyIgnoreableErrorsInBatch = false;
                }
            }
            return onlyIgnoreableErrorsInBatch;
        }

        private bool ShouldDoFullSync()
        {
            bool noMessagesInQueue = this.gameEventQueue.gameEvents.Count == 0;
            bool userHasSessionId = !string.IsNullOrEmpty(SessionHandler.SessionId);
            // All four must hold: an empty queue, a session id, a requested sync and no retry
            // cooldown.
            return noMessagesInQueue && userHasSessionId && doFullSync && !retryTracker.WaitForRetry;
        }

        private bool ShouldSendEvent()
        {
            bool userHasSessionId = !string.IsNullOrEmpty(SessionHandler.SessionId);
            bool userHasUserId = !string.IsNullOrEmpty(saveData.GetUserData().userId);
            // Example: 12 queued with no forced flush keeps waiting. 12 queued after
            // ForceQueueFlush, or 50 queued, are sent once both ids are present and no retry wait
            // is running.
            bool queueHasEnoughMessages =
                    this.gameEventQueue.gameEvents.Count >= queueFlushThreshold || // We have many messages queued up, it is time to send
                    numberOfEventsToFlush > 0; // We have forced a flush

            return queueHasEnoughMessages && userHasSessionId && userHasUserId && !retryTracker.WaitForRetry; // Last condition because we want to cooldown if we failed last time.
        }

        /// <summary>
        /// GetRange returns a new list of the first events, at most 50, so 73 queued gives 50. The
        /// events stay in the queue until the server accepts them.
        /// </summary>
        private List<API.DataTypes.GameEvent> PeekFromQueue()
        {
            int amountToSend = Math.Min(gameEventQueue.gameEvents.Count, maxBatchSize);
            return gameEventQueue.gameEvents.GetRange(0, amountToSend);
        }

        /// <summary>
        /// List.Remove drops the first equal element for each sent event, then the shortened queue
        /// is saved.
        /// </summary>
        private void RemoveFromQueue(List<API.DataTypes.GameEvent> gameEventsToRemove)
        {
            foreach (API.DataTypes.GameEvent gameEvent in gameEventsToRemove)
            {
                gameEventQueue.gameEvents.Remove(gameEvent);
            }
            SaveLoad.SaveJson(filename, gameEventQueue);
        }

        /// <summary>
        /// With the field null, replies tagged with a real user id no longer count as this client's
        /// own.
        /// </summary>
        public void Debug_ClearUserId()
        {
            this.userId = null;
        }

        /// <summary>
        /// The running counter is not touched, so after clearing, IsMyMessageSent reports every
        /// issued number as sent.
        /// </summary>
        public void Debug_ClearMessages()
        {
            gameEventQueue.gameEvents.Clear();
            SaveLoad.SaveJson(filename, gameEventQueue);
        }
    }
}
