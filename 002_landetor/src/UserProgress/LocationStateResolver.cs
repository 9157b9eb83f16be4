/*
 * Works out, for each location, whether the player has reached it, can start it, has completed it
 * and can see it, using static location data, saved progression and the current server time.
 * RecalculateAllLocationStates walks the locations in their configured order and stores one
 * LocationState on each location's wrapper, reusing any object already there. The one-argument
 * GetLocationState reads that cached state and runs a full recalculation when it finds none. For
 * timed locations the resolver also refreshes the stored schedule slots, and it can reset the
 * saved played state to not started, saving progression when it does. Pug state is built
 * separately from the attempt log kept on the nearest dungeon entrance, and
 * LocationTimeStringBuilder turns schedule slots into a countdown string.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TeltaRex.Core;
using landetor.Content;
using landetor.Game;
using landetor.UserProgress.Data;
using landetor.Client.Util;
using TeltaRex.Core.Logging;
using SchedulerSlot = landetor.UserProgress.Data.UserProgressionData.SchedulerSlot;

namespace landetor.UserProgress
{
    public class LocationStateResolver
    {
        readonly UserProgression userProgression;
        readonly Universe universe;
        readonly UniverseDatabase universeDatabase;
        readonly Settings settings;
        /// <summary>
        /// Sorted by each location's order value in the constructor. A full recalculation walks
        /// this list, so nextLocation ends up as the last qualifying location in this order.
        /// </summary>
        readonly List<Location> orderedLocations = new List<Location>();
        readonly LocationTimeStringBuilder locationTimeStringBuilder;
        readonly ILogger logger;

        /// <summary>
        /// Set as a side effect of the five-argument GetLocationState whenever a location is
        /// reached, startable and not completed. Nothing in this class resets it, so it keeps the
        /// last such location even if that location stops qualifying.
        /// </summary>
        private Location nextLocation;

        public LocationStateResolver(UserProgression userProgression, Universe universe, UniverseDatabase universeDatabase, Settings settings, ILogger logger) {
            this.userProgression = userProgression;
            this.universe = universe;
            this.universeDatabase = universeDatabase;
            this.settings = settings;
            this.logger = logger;
            this.orderedLocations = universe.locations.OrderBy(x => x.order).ToList();
            locationTimeStringBuilder = new LocationTimeStringBuilder();
        }

        /// <summary>
        /// Snapshot of one location's shared attempt log: START counts per user, the user of the
        /// last COMPLETED attempt, the participant ids and a derived PlayedState.
        /// </summary>
        public class PugLocationState
        {
            public PlayedState currentState = PlayedState.NotStarted;
            public string levelChampion;
            public List<string> pugParticipants;
            public class PlayerAttempt{
                public string userId;
                public int numberOfAttempts;
            }
            public List<PlayerAttempt> attempts = new List<PlayerAttempt>();
            public enum PlayedState{
                SomeonePlaying, SomeoneCompleted, SomeoneFailed, SomeoneTimedOut, NotStarted
            }
        }

        public PugLocationState GetPugLocationState(Location location){
			
			// Pug data is stored on the dungeon entrance, not on the sub-location, so the entrance
			// is looked up first. Null is returned when there is no entrance, the entrance is not
			// a pug, or it has no progress or pug data.
			Location closestEntrance = universeDatabase.locationDatabase.GetClosestEntranceForLocationInDungeon (location);

			if (!closestEntrance || !closestEntrance.pug) {
				return null;
			}
			LocationProgressionData locationProgression = userProgression.locationProgression.GetLocationProgress (closestEntrance);
			if (locationProgression==null || locationProgression.pugData == null) {
				return null;
			}
			PugLocationState pugState = new PugLocationState ();
			UserProgressionData.PugData pugData = locationProgression.pugData;
			// Only START attempts for this location id are counted. For example, START(a),
			// START(a), FAILED(a), START(b) gives a:2 and b:1.
			Dictionary<string, int> playerAttempts = new Dictionary<string, int>();
			//How many times each player have attempted
			foreach(UserProgressionData.PugData.PugAttempt attempt in pugData.pugAttempts ){
				if (location.id == attempt.locationId) {
					bool isStartAttempt = attempt.pugAttemptType == UserProgressionData.PugData.PugAttempt.PugAttemptType.START;

					if (isStartAttempt) {
						if (!playerAttempts.ContainsKey (attempt.userId)) {
							playerAttempts [attempt.userId] = 1;
						}
						else {
							playerAttempts [attempt.userId]++;
						}
					}
				}
			}
			foreach(KeyValuePair<string, int> kv in playerAttempts){
				pugState.attempts.Add (new PugLocationState.PlayerAttempt(){numberOfAttempts = kv.Value, userId=kv.Key});
			}
			//Check if someone has the title
			foreach(UserProgressionData.PugData.PugAttempt attempt in pugData.pugAttempts ){
				bool complete = location.id == attempt.locationId && attempt.pugAttemptType == UserProgressionData.PugData.PugAttempt.PugAttemptType.COMPLETED;
				if (complete) {
					pugState.levelChampion = attempt.userId;
				}
			}

			//Participants
			pugState.pugParticipants = pugData.participantUserIds;
			//Check if there is an ongoing 5min attempt on the level
			pugState.currentState = GetPugLevelPlayedState (location, pugData);
			return pugState;
		}

		/// <summary>
		/// A COMPLETED attempt for this location ends the scan with SomeoneCompleted. A START
		/// inside the window gives SomeonePlaying. An older START gives SomeoneTimedOut unless
		/// SomeonePlaying was already seen. A FAILED attempt sets SomeoneFailed only while the
		/// result is NotStarted or SomeoneFailed, and a later START can still replace it. For
		/// example, [START 10 min ago, FAILED] gives SomeoneTimedOut, while [FAILED, START 2 min
		/// ago] gives SomeonePlaying.
		/// </summary>
		PugLocationState.PlayedState GetPugLevelPlayedState(Location location, UserProgressionData.PugData	 pugData){
			PugLocationState.PlayedState result = PugLocationState.PlayedState.NotStarted;
			//Check if there is an ongoing 5min attempt on the level
			foreach(UserProgressionData.PugData.PugAttempt attempt in pugData.pugAttempts ){
				if (location.id == attempt.locationId) {
					if (attempt.pugAttemptType == UserProgressionData.PugData.PugAttempt.PugAttemptType.COMPLETED) {
						result = PugLocationState.PlayedState.SomeoneCompleted;
						break;
					} else if (attempt.pugAttemptType == UserProgressionData.PugData.PugAttempt.PugAttemptType.START) {//Someone is attempting
						// The window is measured against client time, while location states use
						// server time.
						if (attempt.createdOn.AddMinutes (5) >= TimeManager.CurrentClientTimeUtc ()) {
							result = PugLocationState.PlayedState.SomeonePlaying;
						} else {
							if (result != PugLocationState.PlayedState.SomeonePlaying) {
								result = PugLocationState.PlayedState.SomeoneTimedOut;
							}
						}
					} 
					// Once the result is Playing or TimedOut, later FAILED attempts cannot
					// downgrade it to SomeoneFailed.
					if (result == PugLocationState.PlayedState.SomeonePlaying || result == PugLocationState.PlayedState.SomeoneTimedOut) {
						continue;
					}

					if (attempt.pugAttemptType == UserProgressionData.PugData.PugAttempt.PugAttemptType.FAILED) {
						result = PugLocationState.PlayedState.SomeoneFailed;
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Mutable result record. One instance per location is cached on the wrapper and rewritten
		/// in place on each recalculation, so anyone holding a reference sees the new values.
		/// </summary>
		public class LocationState{
			public bool reached; // reached means that you have completed the requirements to start a location, requirements meaning hero levels etc.
			public bool canStart; // can start is like reached but with the difference that it will be false if the locked is locked (for scheduler mostly), you might reach a scheduler location but still not be able to start it because it is not available at the time
			public bool canStartMedium;
			public string time;
			public bool visible;
			public TimedLocationState timedLocationState;
			public bool completed;
			public bool raidUnlocked;
			public bool raidCompleted;
			public UserProgressionData.LockInformation.LockStatus lockStatus;
			public LocationProgressionData locationProgress;

			public enum TimedLocationState{
				NotStarted,
				Started,
				Completed,
				Closed
			};
		}

		/// <summary>
		/// Computes a fresh state and does not write to the wrapper cache. The hero level is read
		/// from the XP table at the moment of the call.
		/// </summary>
		public LocationState GetLocationState(Location location, DateTime serverNow){
			int heroLevel = universe.playerLevelXpTable.data.GetLevel(userProgression.userProgressionData.heroProgress.xp);
			return GetLocationState(location, userProgression.locationProgression.GetLocationProgress(location), heroLevel, serverNow);
		}

		public Location GetNextLocation(){
			return nextLocation;
		}
		/// <summary>
		/// Consumes a one-shot flag: returns true only on the first call after the flag was set,
		/// then clears it, so the next call returns false.
		/// </summary>
		public bool DidCompleteFirstTime(LocationProgressionData locationProgress){
			if (locationProgress == null) {
				return false;
			}
			if (locationProgress.firstTimeCompletedJustNow) {
				locationProgress.firstTimeCompletedJustNow = false;
				return true;
			}
			return false;
		}

		/// <summary>
		/// Every location in one pass uses the same server time and hero level. Dev locations are
		/// skipped while dev locations are disabled, so their cached state keeps its previous
		/// value, or stays null if it was never computed.
		/// </summary>
		public void RecalculateAllLocationStates(){
			var serverNow = TimeManager.ServerTimeUtc();
			int heroLevel = universe.playerLevelXpTable.data.GetLevel(userProgression.userProgressionData.heroProgress.xp);

			for (int j = 0; j < orderedLocations.Count; j++) {
				Location location = orderedLocations[j];
				if (location.dev && !settings.IsDevLocationsEnabled())
				{
					continue;
				}
				// Passing the existing state makes the resolver reset and refill that same object
				// instead of allocating a new one.
				if (location.locationWrapper.locationState != null) {
					location.locationWrapper.locationState = GetLocationState (location, GetLocationProgress(location), heroLevel, serverNow, location.locationWrapper.locationState);
				} else {
					location.locationWrapper.locationState = GetLocationState (location, GetLocationProgress(location), heroLevel, serverNow);
				}
			}
		}

		LocationProgressionData GetLocationProgress(Location location){
			return userProgression.locationProgression.GetLocationProgress (location);
		}
		/// <summary>
		/// On a cache miss this recalculates every location, not just the one asked for. A dev
		/// location with dev locations disabled stays uncached, so null is returned for it.
		/// </summary>
		public LocationState GetLocationState(Location location){
			if (location.locationWrapper.locationState != null) {
				return location.locationWrapper.locationState;
			}
			RecalculateAllLocationStates ();
			return location.locationWrapper.locationState;
		}

		/// <summary>
		/// Resets every field, so a reused state carries nothing over from the previous
		/// calculation.
		/// </summary>
		void SetDefaultState(LocationState locationState){
			locationState.canStart = false;
			locationState.canStartMedium = false;
			locationState.completed = false;
			locationState.lockStatus = UserProgressionData.LockInformation.LockStatus.Locked;
			locationState.raidCompleted = false;
			locationState.raidUnlocked = false;
			locationState.reached = false;
			locationState.time = null;
			locationState.locationProgress = null;
			locationState.timedLocationState = LocationState.TimedLocationState.NotStarted;
			locationState.visible = false;
		}

		/// <summary>
		/// reached reflects the unlock criteria at the given hero level. canStart starts equal to
		/// reached and is then narrowed by the schedule slot and completion rules. With saved
		/// progress, the lock and timed state come from that progress. Without it, the lock status
		/// is Locked only when the unlock criteria have an active lock, and schedule slots are
		/// generated on the fly without being stored.
		/// </summary>
		public LocationState GetLocationState(Location location, LocationProgressionData locationProgress, int heroLevel, DateTime serverNow, LocationState existingState = null){
			bool cheatMode = settings.IsCheatMode ();
			LocationState locationState = null;
			if (existingState == null) {
				locationState = new LocationState();
			} else {
				locationState = existingState; 
			}
			SetDefaultState(locationState);
			locationState.locationProgress = locationProgress;
			locationState.reached = userProgression.userProgressionData.IsUnlocked(location.unlockCriteria, heroLevel);
			locationState.canStart = locationState.reached;

			if (locationProgress != null)
			{
				locationState.lockStatus = locationProgress.lockInformation.lockStatus;
				locationState.timedLocationState = locationProgress.timedLocationState;
				RaidProgression raidProgression = userProgression.raidProgression;

				// The raid unlocks after one Medium completion. It counts as completed once the
				// raid count at serverNow reaches GetMaxRaids, for example 3 of a maximum of 3. A
				// null raidState short-circuits to false without calling the count.
				locationState.raidUnlocked = locationProgress.HasCompletedOnce(Difficulty.Medium);
			    locationState.raidCompleted = locationProgress.raidState != null && raidProgression.GetNumRaidsAndUpdateRaidState(locationState.locationProgress, serverNow) >= raidProgression.GetMaxRaids();

				locationState.completed = locationProgress.IsCompletedNow();

				if (location.IsTimedEvent)
				{
					// The slots must be refreshed first, because the played-state update reads
					// locationScheduleInformation and needs it present and current. Both calls can
					// write to locationProgress.
					UpdateSchedulerInformationIfNeeded(location, locationProgress, serverNow);
					UpdateLocationPlayedStateIfNeeded(location, locationProgress, serverNow);
					// This is read after the update, so it already reflects any reset to
					// NotStarted.
					LocationState.TimedLocationState playedState = locationProgress.timedLocationState;
					// A completed dungeon entrance is reported as Started while any sub-location
					// is still uncompleted. This changes only the returned state, not the saved
					// progress.
					if (location.isDungeonEntrance && locationProgress.timedLocationState == LocationState.TimedLocationState.Completed) {
						if (!IsSubLocationsComplete(location)) {
							playedState = LocationState.TimedLocationState.Started;
							locationState.timedLocationState = playedState;
						}
					}

					locationState.time = locationTimeStringBuilder.GetLocationTimeString(playedState, locationProgress.locationScheduleInformation.schedulerSlots, locationProgress.locationScheduleInformation.openForMinutesMinimum, locationProgress.lockInformation.startedOn, serverNow);

					// Being reached is not enough for a timed location: it needs an active slot
					// that contains serverNow.
					SchedulerSlot? activeLocationSchedulerSlot =  SchedulerTools.GetActiveLocationSchedulerSlot(serverNow, locationProgress.locationScheduleInformation.schedulerSlots);
					bool isInSchedulerSlot = activeLocationSchedulerSlot == null ? false : SchedulerTools.IsInSchedulerSlot(serverNow, activeLocationSchedulerSlot.Value);
					locationState.canStart = isInSchedulerSlot && locationState.reached;
				}
			}
			else // locationProgress == null
			{
				locationState.lockStatus = location.unlockCriteria.IsActiveLock() ? UserProgressionData.LockInformation.LockStatus.Locked : UserProgressionData.LockInformation.LockStatus.Unlocked; 
				locationState.timedLocationState = LocationState.TimedLocationState.NotStarted;
				locationState.completed = false;
				locationState.raidUnlocked = false;
				locationState.raidCompleted = false;
				if (location.IsTimedEvent)
				{
					// These slots are generated from the scheduler for serverNow, used for this
					// state only, and then discarded.
					List<UserProgressionData.SchedulerSlot> schedulerSlots =  SchedulerFactory.GetSchedulerInformationWithSchedulerSlots(location.unlockCriteria.scheduler, serverNow).schedulerSlots;
					SchedulerSlot? activeLocationSchedulerSlot =  SchedulerTools.GetActiveLocationSchedulerSlot(serverNow, schedulerSlots);
					bool isInSchedulerSlot = activeLocationSchedulerSlot == null ? false : SchedulerTools.IsInSchedulerSlot(serverNow, activeLocationSchedulerSlot.Value);
					locationState.canStart = isInSchedulerSlot && locationState.reached;

					locationState.time = locationTimeStringBuilder.GetLocationTimeString(LocationState.TimedLocationState.NotStarted, schedulerSlots, location.unlockCriteria.scheduler.openForMinimumMinutes, null, serverNow);

				}
			}

			// A completed location stays startable only when its after-complete behaviour is
			// StartAgain.
			if (locationState.completed)
			{
				locationState.canStart = location.afterCompleteState == Location.AfterCompleteState.StartAgain && locationState.canStart;
			}
			
			if (locationProgress != null){
				// Starting on Medium needs canStart, one Easy completion and heroic play unlocked
				// at this hero level. It stays false when there is no saved progress.
				locationState.canStartMedium = locationState.canStart && locationProgress.HasCompletedOnce (Difficulty.Easy) && userProgression.heroProgression.IsHeroicUnlockedAtLevel(heroLevel);
			}

			// A location is hidden only when its timed state is Completed and its after-complete
			// behaviour is Hidden. The entrance adjustment above can turn Completed into Started,
			// which keeps such an entrance visible.
			bool completedTimedEvent = locationState.timedLocationState == LocationState.TimedLocationState.Completed && location.afterCompleteState == Location.AfterCompleteState.Hidden;
			bool areaIsReached = IsAreaReached(location, universeDatabase.locationDatabase, userProgression.questProgression, cheatMode, heroLevel);

			// AlwaysShow ignores progress. ShowWhenAreaReached depends on the area starters and
			// story quest. ShowWhenReached depends on this location's own unlock criteria. The
			// area check is computed for every location, whichever mode it uses.
			bool shouldBeVisible = (location.visibility == Location.Visibility.AlwaysShow || (location.visibility == Location.Visibility.ShowWhenAreaReached && areaIsReached) || location.visibility == Location.Visibility.ShowWhenReached && locationState.reached);
			bool visible = !completedTimedEvent && shouldBeVisible;
			locationState.visible = visible;

			if (locationState.reached && locationState.canStart && !locationState.completed)
			{
				nextLocation = location;
			}

			return locationState;
		}

		/// <summary>
		/// A null or empty sequence gives true.
		/// </summary>
		public bool AllLocationsCompleted(IEnumerable<Location> locations) {
			if (locations != null) {
				foreach (Location location in locations) {
					if (!userProgression.userProgressionData.IsLocationCompleted(location.id)) {
						return false;
					}
				}
			}
			return true;
		}

		/// <summary>
		/// Also returns true when the sub-location list is null, so an entrance without
		/// sub-locations counts as complete.
		/// </summary>
		bool IsSubLocationsComplete(Location location){
			List<Location> subLocations = universeDatabase.locationDatabase.GetDungeonLocations (location);
			if (subLocations != null) {
				for (int i = 0; i < subLocations.Count; i++) {
					Location subLocation = subLocations [i];
					if(!userProgression.userProgressionData.IsLocationCompleted(subLocation.id)){
						return false;
					}
				}
			}
			return true;
		}

		/// <summary>
		/// Replaces the whole schedule information when it is missing or when
		/// HasEnoughValidSchedulerSlots reports too few usable slots at utcNow.
		/// </summary>
		void UpdateSchedulerInformationIfNeeded(Location location, LocationProgressionData locationProgress, DateTime utcNow)
		{
			//Update scheduler if needed
			if (locationProgress.locationScheduleInformation == null || !SchedulerTools.HasEnoughValidSchedulerSlots(locationProgress.locationScheduleInformation.schedulerSlots, utcNow)) {
				logger.LogDebug("UPDATING SCHEDULER FOR LOCATION: " + location.id);
				Scheduler scheduler = location.unlockCriteria.scheduler;
				locationProgress.locationScheduleInformation = SchedulerFactory.GetSchedulerInformationWithSchedulerSlots(scheduler, utcNow);
			}
		}
		
		/// <summary>
		/// Resets saved timed progress to not started, which also saves progression, once its play
		/// window is judged over.
		/// </summary>
		void UpdateLocationPlayedStateIfNeeded(Location location, LocationProgressionData locationProgress, DateTime now)
		{
			//If a location is not played we do not need to update anything
			if (locationProgress.timedLocationState == LocationState.TimedLocationState.NotStarted)
			{
				return;
			}
			// Hack to allow the use to do the level again and have it reset they're progress
			LocationState.TimedLocationState playedState = locationProgress.timedLocationState;
			// Applies the same entrance adjustment as the caller, so an entrance with unfinished
			// sub-locations is checked as a started location.
			if (location.isDungeonEntrance && locationProgress.timedLocationState == LocationState.TimedLocationState.Completed) {
				if (!IsSubLocationsComplete(location)) {
					playedState = LocationState.TimedLocationState.Started;
				}
			}

			//If location is started check if a play session has ended and thus sets the level to unplayed
			if (playedState == LocationState.TimedLocationState.Started)
			{
				SchedulerSlot? activeLocationSchedulerSlot = SchedulerTools.GetActiveLocationSchedulerSlot(now, locationProgress.locationScheduleInformation.schedulerSlots);
				// Without a recorded startedOn or without an active slot, play counts as ended.
				bool playOnGoing = activeLocationSchedulerSlot == null || !locationProgress.lockInformation.startedOn.HasValue ? false : SchedulerTools.CanPlayWithinActiveSlot(locationProgress.lockInformation.startedOn.Value, activeLocationSchedulerSlot.Value, locationProgress.locationScheduleInformation.openForMinutesMinimum);
				// For example, a session started in an earlier slot with no active slot now is
				// reset here.
				if (!playOnGoing)
				{
					SetLocationToNotStarted(locationProgress, location);
				}
				return;
			}

			//If location is completed make sure it is not started
			if (playedState == LocationState.TimedLocationState.Completed && locationProgress != null)
			{
				DateTime? startedOn = locationProgress.lockInformation.startedOn;
				if (startedOn != null)
				{
					SchedulerSlot? activeLocationSchedulerSlot = SchedulerTools.GetActiveLocationSchedulerSlot(now, locationProgress.locationScheduleInformation.schedulerSlots);
					
					//If there is no active slot, or the current time is in the active slot but the start time is not, the location can be played again
					if (activeLocationSchedulerSlot == null || (SchedulerTools.IsInSchedulerSlot(now, activeLocationSchedulerSlot.Value) && !SchedulerTools.IsInSchedulerSlot(locationProgress.lockInformation.startedOn.Value, activeLocationSchedulerSlot.Value)))
					{
						SetLocationToNotStarted(locationProgress, location);
					}
				}
			}
		}

		/// <summary>
		/// Clears this location's progress, then, for dungeon entrances flagged
		/// resetLocationsOnComplete, also resets every sub-location. Progression is saved once at
		/// the end.
		/// </summary>
		void SetLocationToNotStarted(LocationProgressionData locationProgress, Location location)
		{
			locationProgress.SetLocationToNotStarted();
			if (location.isDungeonEntrance && location.resetLocationsOnComplete) {
				List<Location> subLocations = universeDatabase.locationDatabase.GetDungeonLocations (location);
				for (int i = 0; i < subLocations.Count; i++) {
					Location subLocation = subLocations [i];
					userProgression.userProgressionData.ResetLocation (subLocation.id);
				}
			}

			userProgression.userProgressionData.Save();
		}

		//If there are no dependencies or they all have satisfied lock criteria, then true
		bool IsAreaReached(Location location, LocationDatabase locationDatabase, QuestProgression questProgression, bool dev, int heroLevel){
			List<Location> areaStarters = locationDatabase.GetAreaStarters(location);
			for (int i = 0; i < areaStarters.Count; i++) {
				Location starter = areaStarters[i];
				bool levelPlayable = !starter.dev || dev;
				if (!levelPlayable || !userProgression.userProgressionData.IsUnlocked(starter.unlockCriteria, heroLevel))
				{
					return false;
				}
			}
			var storyStarter = locationDatabase.GetStoryQuest (location);
			if (storyStarter != default(Quest)) {
				bool canPlayQuest = !storyStarter.devOnly || settings.IsDevQuestsEnabled();
				if (canPlayQuest && storyStarter.startCriteria.location != location) {
					if (!questProgression.IsStoryQuestStartedOrCompleted(storyStarter)) {
                        return false;
                    }
				}
			}
			return true;
		}
    }

	/// <summary>
	/// Turns a timed location's state and slots into a countdown string. A duration of zero or less
	/// yields an empty string.
	/// </summary>
	public class LocationTimeStringBuilder
	{
		public LocationTimeStringBuilder(){
		}

		/// <summary>
		/// Started with an active slot: time until the later of the slot's end and startedAt plus
		/// openForMinutesMinimum. For example, with the slot ending 12:00, a start at 11:50 and a
		/// 30-minute minimum, the countdown runs to 12:20. Completed: time until the first slot in
		/// list order that opens after now, or zero if there is none. NotStarted with an active
		/// slot: time until it opens, or until it closes if already open. Every other case gives
		/// zero. startedAt must have a value in the Started case.
		/// </summary>
		static TimeSpan GetLocationTime(LocationStateResolver.LocationState.TimedLocationState timedLocationState, List<SchedulerSlot> schedulerSlots, int openForMinutesMinimum, DateTime? startedAt, DateTime now)
		{
			TimeSpan timeLeft = new TimeSpan();
			
			SchedulerSlot? activeLocationSchedulerSlot = SchedulerTools.GetActiveLocationSchedulerSlot(now, schedulerSlots);
			if (activeLocationSchedulerSlot != null && timedLocationState == LocationStateResolver.LocationState.TimedLocationState.Started)
			{
				if (startedAt.Value.AddMinutes(openForMinutesMinimum) > activeLocationSchedulerSlot.Value.scheduledAvailabilityTo) {
					timeLeft = startedAt.Value.AddMinutes (openForMinutesMinimum) - now;
				} else {
					timeLeft = activeLocationSchedulerSlot.Value.scheduledAvailabilityTo - now;
				}
			}
			else if(timedLocationState == LocationStateResolver.LocationState.TimedLocationState.Completed)
			{
				//Find the next slot which will be the first slot where *scheduledAvailabilityFrom* is greater than now.
				DateTime nextOpening = new DateTime();
				
				bool foundNextOpening = false;
				foreach (SchedulerSlot schedulerSlot in schedulerSlots)
				{
					if (schedulerSlot.scheduledAvailabilityFrom > now)
					{
						nextOpening = schedulerSlot.scheduledAvailabilityFrom;
						foundNextOpening = true;
						break;
					}
					
				}
				
				if (foundNextOpening)
				{
					timeLeft = nextOpening - now;
				}
				else
				{
					timeLeft = new TimeSpan();
				}
			}
			else if (activeLocationSchedulerSlot != null && timedLocationState == LocationStateResolver.LocationState.TimedLocationState.NotStarted)
			{
				if (now < activeLocationSchedulerSlot.Value.scheduledAvailabilityFrom)
				{
					timeLeft = activeLocationSchedulerSlot.Value.scheduledAvailabilityFrom - now;
				}
				else
				{
					timeLeft = activeLocationSchedulerSlot.Value.scheduledAvailabilityTo - now;
				}
			}

			return timeLeft;
		}
		
		public string GetLocationTimeString(LocationStateResolver.LocationState.TimedLocationState timedLocationState, List<SchedulerSlot> schedulerSlots, int openForMinutesMinimum, DateTime? startedAt, DateTime now)
		{
			TimeSpan locationTime = GetLocationTime(timedLocationState, schedulerSlots, openForMinutesMinimum, startedAt, now);
			// Zero or negative durations, such as a slot that has already closed, give an empty
			// string.
			if (locationTime <= TimeSpan.Zero)
			{
				return string.Empty;
			}
			
			return DateFormatStringFast(locationTime);
		}

		string DateFormatStringFast(TimeSpan timeLeft)
		{
			return TimeSpanExtensions.FastHourMinuteSecondFormat(timeLeft);
		}
	}
}
