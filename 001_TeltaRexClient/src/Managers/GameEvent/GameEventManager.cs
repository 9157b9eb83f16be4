/*
 * Thin facade over GameEventQueueProcesser that the rest of the client calls to queue game events,
 * flush them, request a full game-state sync and check delivery. The constructor subscribes once
 * to the processer's error, warning and full-sync error events and re-raises them through its own
 * invokers, so subscribers attach here rather than to the processer. Only the debug method that
 * fails the next batch read goes to GameServiceClient directly.
 */
using TeltaRex.Client.API.DataTypes;
using TeltaRex.Client.Web;

namespace TeltaRex.Client.Managers.GameEvent
{
	public class GameEventManager
	{
		private readonly GameEventQueueProcesser gameEventQueueProcesser;
		private readonly GameServiceClient gameServiceClient;

		/// <summary>
		/// The custom add/remove accessors store handlers in a private invoker that starts as a
		/// no-op lambda, so forwarding never needs a null check.
		/// </summary>
		public event GameEventQueueProcesser.GameEventError onGameEventError
		{
			add => gameEventErrorInvoker += value;
			remove => gameEventErrorInvoker -= value;
		}
		public event GameEventQueueProcesser.FullSyncError onFullSyncError
		{
			add => fullSyncErrorInvoker += value;
			remove => fullSyncErrorInvoker -= value;
		}
		public event GameEventQueueProcesser.GameEventWarning onGameEventWarning
		{
			add => gameEventWarningInvoker += value;
			remove => gameEventWarningInvoker -= value;
		}

		private GameEventQueueProcesser.GameEventError gameEventErrorInvoker = error => { };
		private GameEventQueueProcesser.FullSyncError fullSyncErrorInvoker = error => { };
		private GameEventQueueProcesser.GameEventWarning gameEventWarningInvoker = message => { };

		public GameEventManager(GameEventQueueProcesser gameEventQueueProcesser, GameServiceClient gameServiceClient)
		{
			this.gameEventQueueProcesser = gameEventQueueProcesser;
			this.gameServiceClient = gameServiceClient;

			gameEventQueueProcesser.onGameEventError += OnGameEventError;
			gameEventQueueProcesser.onGameEventWarning += OnGameEventWarning;
			gameEventQueueProcesser.onFullSyncError += OnFullSyncError;
		}

		private void OnGameEventWarning(string message)
		{
			gameEventWarningInvoker(message);
		}

		private void OnGameEventError(Error error)
		{
			gameEventErrorInvoker(error);
		}

		private void OnFullSyncError(Error error)
		{
			fullSyncErrorInvoker(error);
		}

		/// <summary>
		/// Returns the event's running queue number, which can be passed to IsMyMessageSent later.
		/// Forcing a flush marks every queued event for sending without waiting for the size
		/// threshold.
		/// </summary>
		public long GameEvent(API.DataTypes.GameEvent gameEvent, bool forceFlushBuffer)
		{
			var queueLappNummer = gameEventQueueProcesser.AddToQueue(gameEvent);
			if (forceFlushBuffer)
				gameEventQueueProcesser.ForceQueueFlush();
			return queueLappNummer;
		}

		public int GetGameEventQueueSize()
		{
			return gameEventQueueProcesser.GetQueueSize();
		}

		public bool IsMyMessageSent(long queueLappNummer)
		{
			return gameEventQueueProcesser.IsMyMessageSent(queueLappNummer);
		}

		/// <summary>
		/// The full sync only runs once the queue is empty, so the forced flush sends the queued
		/// events first and the sync follows them.
		/// </summary>
		public void SyncGameState()
		{
			gameEventQueueProcesser.AddFullSyncToEndOfQueue();
			gameEventQueueProcesser.ForceQueueFlush();
		}
		
		public void ForceQueueFlush()
		{
			gameEventQueueProcesser.ForceQueueFlush();
		}

		public void ResetRetryTimer()
		{
			gameEventQueueProcesser.ResetRetryTimer();
		}

		public void Debug_ClearMessages()
		{
			gameEventQueueProcesser.Debug_ClearMessages();
		}

		public void Debug_FailToReadResponseOfNextBatch()
		{
			gameServiceClient.Debug_FailToReadResponseOfNextBatch();
		}

		public bool IsRetryTrackerAtMaxRetryInterval()
		{
			return gameEventQueueProcesser.IsAtHighestRetryInterval();
		}

		/// <summary>
		/// When false, batches are not sent; the processer treats each one as failed and keeps the
		/// events queued.
		/// </summary>
		public void SetProcessGameEvents(bool processGameEvents)
		{
			gameEventQueueProcesser.processGameEvents = processGameEvents;
		}
	}
}
