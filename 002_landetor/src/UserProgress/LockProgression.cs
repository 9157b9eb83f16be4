/*
 * Handles the client side of unlocking a location's lock. It sends the unlock through
 * GameEventService and, when the service answers without a failure, applies the unlock to local
 * progression. It also serves lock progression data, taking it from an active replay's start state
 * while one is running.
 */
using landetor.Client.Services;
using landetor.UserProgress.Data;
using landetor.Game;
using UnityEngine;
using TeltaRex.Core.Logging;
using TeltaRex.Client.API.DataTypes;

namespace landetor.UserProgress
{
	public class LockProgression
	{
		readonly GameEventService gameEventService;
		readonly UserProgressionData userProgressionData;
		readonly UserProgression userProgression;

		public LockProgression(UserProgression userProgression, UserProgressionData userProgressionData, GameEventService gameEventService){
			this.userProgression = userProgression;
			this.userProgressionData = userProgressionData;
			this.gameEventService = gameEventService;	
		}

        #region Unlocks

        /// <summary>
        /// The caller's callback runs only after local state has been updated. It is called on both
        /// success and failure, and receives the failure object.
        /// </summary>
        public void UnlockLock(Location location, GameEventService.UnlockLockCompleted unlockLockCallback)
        {
			gameEventService.UnlockLock(location.id, new GameEventService.UnlockLockCompleted(delegate (GameEventFailure failure){
				OnUnlockLockComplete(location, failure, unlockLockCallback);
			}));
        }

		/// <summary>
		/// On success, a location that needs no item, or whose item is consumed locally, is
		/// auto-completed when it has no encounter. The lock is recorded as unlocked either way,
		/// and crusade locations also reset crusade stamina.
		/// </summary>
		void OnUnlockLockComplete(Location location, GameEventFailure gameEventFailure, GameEventService.UnlockLockCompleted unlockLockCallback){
			if (gameEventFailure == null) {
				bool contentUnlocked = false;
				SPLogger.LogDebug("Unlocking lock for location: " + location.id);

				//First we check if it is unlocked by item, if so we unlock for free
				if ((location.unlockCriteria.unlockedByItem == null || userProgression.itemProgression.TryConsumeItemLocally(location.unlockCriteria.unlockedByItem.id,1))) {
					bool levelHasEncounter = location.GetExperimentLevel ();
					if (!levelHasEncounter) {
						contentUnlocked = true;
					}
				}
				// The lock is marked unlocked before the auto-complete runs.
				userProgressionData.UnlockLock(location.id);
				if (contentUnlocked) {
					SPLogger.LogDebug("Autocompleting location because there was no encounter when unlocking lock: " + location.id);
					userProgression.locationProgression.CompleteLocationWithoutLevel(location);
				}
				//reset crusade stamina
				if (location.crusade) {
					userProgression.locationProgression.ResetCrusadeStamina ();
				}

			}
			unlockLockCallback(gameEventFailure);
		}

		public UserProgressionData.LockProgressionData GetLockProgressionData(){
			// While a replay is active, its recorded start state takes precedence over live
			// progression.
			if (ApplicationModel.activeReplay) {
				return ApplicationModel.activeReplay.startState.lockProgressionData;
			}
			return userProgressionData.unlockProgress;
		} 

		public bool IsUnlocked(Lock lockCriteria){
			return userProgressionData.IsUnlocked(lockCriteria);
		}
		#endregion
	}
}
