/*
 * Serializable player progress. Energy is never stored directly: it is rebuilt from a snapshot
 * value and its timestamp plus the regeneration ticks since then. It is capped by a maximum that
 * grants can raise for a while, and by an allowance of how much may be used before the next server
 * sync. Tutorial progress is kept as bit flags plus booleans. Location progress tracks lock and
 * start state and a list of encounter records indexed by difficulty, which grows when needed.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using landetor.Content;
using landetor.Game;
using landetor.GameLogic.Board.Unit;
using landetor.UserProgress;

namespace landetor.UserProgress.Data
{
	[Serializable]
	public class EnergyProgressionData
	{
		/// <summary>
		/// Minutes per regenerated energy point. It is the divisor in the tick count, so it must be
		/// positive.
		/// </summary>
		public int energyDelayInMinutes;
		public int maxEnergy;
		public int maxPredictedEnergyUseageAllowed;

		/// <summary>
		/// energyWhenUpdated and energyCountdownTimerStartedAt together form the snapshot from
		/// which GetCurrentEnergy computes energy at any later time.
		/// </summary>
		[JsonProperty] int energyWhenUpdated;
		[JsonProperty] DateTime energyCountdownTimerStartedAt;
		/// <summary>
		/// The allowance is the energy at the last sync plus maxPredictedEnergyUseageAllowed.
		/// Current energy can never exceed the allowance minus energyUsedSinceServerUpdate.
		/// </summary>
		[JsonProperty] int allowedEnergyUseageBeforeServerUpdate;
		[JsonProperty] int energyUsedSinceServerUpdate;
		/// <summary>
		/// Lets energy granted above maxEnergy survive the clamp until it is spent down.
		/// </summary>
		[JsonProperty] int temporaryMaxEnergy;

		public bool CanSpendEnergy(int energyToSpend, DateTime utcNow)
		{
			return energyToSpend <= GetCurrentEnergy(utcNow);
		}

		public bool SpendEnergy(int energyToSpend, DateTime utcNow)
		{
			var energy = GetCurrentEnergy(utcNow);
			if (energyToSpend <= energy)
			{
				energyWhenUpdated -= energyToSpend;
				energyUsedSinceServerUpdate += energyToSpend;

				// Regeneration does not run while energy is full, so when spending drops energy to
				// the normal maximum or below, the timer restarts now. For example, with max 5, a
				// temporary cap of 7 and energy 7, spending 3 restarts the timer, sets the
				// snapshot to 7-3=4 and lowers the cap to max(5,4)=5. Spending 1 instead leaves 6,
				// keeps the timer and sets the cap to 6.
				if (energy >= maxEnergy)
				{
					if (energy - energyToSpend <= maxEnergy)
					{
						energyCountdownTimerStartedAt = utcNow;
						energyWhenUpdated = GetCurrentMaxEnergy() - energyToSpend;
					}

					temporaryMaxEnergy = Math.Max(maxEnergy, temporaryMaxEnergy - energyToSpend);
				}

				return true;
			}

			return false;
		}

		public void SetEnergy(DateTime energyUpdatedAt, int energy)
		{
			// Raising the temporary cap first keeps an over-max value from being clipped by the
			// clamp in GetCurrentEnergyWithoutRegenerationCap.
			if (energy > maxEnergy)
			{
				temporaryMaxEnergy = energy;
			}

			energyWhenUpdated = energy;
			energyCountdownTimerStartedAt = energyUpdatedAt;
			allowedEnergyUseageBeforeServerUpdate = energy + maxPredictedEnergyUseageAllowed;
			energyUsedSinceServerUpdate = 0;
		}

		/// <summary>
		/// Re-bases the allowance on the energy available now, without touching the regeneration
		/// snapshot.
		/// </summary>
		public void OnServerActivity(DateTime utcNow)
		{
			var energy = GetCurrentEnergy(utcNow);

			allowedEnergyUseageBeforeServerUpdate = energy + maxPredictedEnergyUseageAllowed;
			energyUsedSinceServerUpdate = 0;
		}

		public void AddEnergy(int amount, DateTime utcNow)
		{
			var energy = GetCurrentEnergy(utcNow);

			// The allowance grows too, so granted energy is not hidden by the usage cap. For
			// example, with max 5 and energy 4, adding 3 gives 7 and raises the temporary cap to
			// 7.
			energyWhenUpdated += amount;
			allowedEnergyUseageBeforeServerUpdate += amount;

			if (energy + amount > maxEnergy)
			{
				temporaryMaxEnergy = energy + amount;
			}
		}

		public void AddMaxEnergy(int amount)
		{
			maxEnergy += amount;
		}

		public void SetFullEnergy(DateTime utcNow)
		{
			SetEnergy(utcNow, maxEnergy);
		}

		public bool HasRegeneratedAllOfflineEnergy(DateTime utcNow)
		{
			// True once uncapped regenerated energy plus what was spent reaches the allowance,
			// which means the allowance, not the timer, now limits energy.
			return allowedEnergyUseageBeforeServerUpdate <= (GetCurrentEnergyWithoutRegenerationCap(utcNow) + energyUsedSinceServerUpdate);
		}

		public int GetCurrentEnergy(DateTime utcNow)
		{
			var regeneratedEnergy = GetCurrentEnergyWithoutRegenerationCap(utcNow);

			// For example, if regeneration gives 5, the allowance is 6 and 3 has been used, the
			// result is min(5, 3) = 3.
			return Math.Min(regeneratedEnergy, allowedEnergyUseageBeforeServerUpdate - energyUsedSinceServerUpdate);
		}

		int GetCurrentEnergyWithoutRegenerationCap(DateTime utcNow)
		{
			var timedEnergyAdditionSinceLastUpdate = NumberOfTimesEnergyTimerHasTickedSinceWeUpdatedIt(utcNow);

			var currentEnergy = Math.Min(GetCurrentMaxEnergy(), timedEnergyAdditionSinceLastUpdate + energyWhenUpdated);
			return currentEnergy;
		}

		int GetCurrentMaxEnergy()
		{
			return Math.Max(maxEnergy, temporaryMaxEnergy);
		}

		int NumberOfTimesEnergyTimerHasTickedSinceWeUpdatedIt(DateTime utcNow)
		{
			var deltaTimeSinceTimerStart = utcNow - energyCountdownTimerStartedAt;
			// A timer start in the future gives a negative span. Integer division truncates toward
			// zero, so the extra -1 moves the count down one more tick: with 10-minute ticks, -5
			// minutes gives -1 and -25 minutes gives -3.
			if (deltaTimeSinceTimerStart.TotalMilliseconds < 0)
			{
				return (int)deltaTimeSinceTimerStart.TotalMinutes / energyDelayInMinutes - 1;
			}

			var numEnergyWasAdded = (int)deltaTimeSinceTimerStart.TotalMinutes / energyDelayInMinutes;
			return numEnergyWasAdded;
		}

		public TimeSpan TimeUntilNextEnergy(DateTime utcNow)
		{
			// Returns zero when energy is full or when the server allowance, not the timer, is
			// what stops further gain.
			if (GetCurrentEnergy(utcNow) >= maxEnergy)
			{
				return new TimeSpan(0, 0, 0);
			}

			if (HasRegeneratedAllOfflineEnergy(utcNow))
			{
				return new TimeSpan(0, 0, 0);
			}

			var timeBetweenEnergyTicksInMillis = MinutesToMillis(energyDelayInMinutes);
			var currentEnergyCountdownTime = energyCountdownTimerStartedAt - utcNow;
			// C# % keeps the sign of the dividend, so this remainder lies in (-interval, 0].
			// Adding one interval and taking % again gives the time left. For example, with 600000
			// ms ticks and 23 minutes elapsed: -1380000 % 600000 = -180000, and (600000-180000) %
			// 600000 = 420000 ms, which is 7 minutes.
			var millisecondsSinceLastEnergyTick = (long)currentEnergyCountdownTime.TotalMilliseconds %
												  timeBetweenEnergyTicksInMillis;
			var millisecondsUntilNextEnergyTick = (timeBetweenEnergyTicksInMillis + millisecondsSinceLastEnergyTick) % timeBetweenEnergyTicksInMillis;

			return new TimeSpan(millisecondsUntilNextEnergyTick * TimeSpan.TicksPerMillisecond);
		}

		public TimeSpan TimeToEnergyFull(DateTime utcNow)
		{
			// The next tick, then one full interval for each further point up to the cap, which
			// includes any temporary cap. For example, with cap 5, energy 3, 7 minutes to the next
			// tick and 10-minute ticks: 7 + (5-3-1)*10 = 17 minutes.
			return TimeUntilNextEnergy(utcNow) + TimeSpan.FromMinutes((GetCurrentMaxEnergy() - GetCurrentEnergy(utcNow) - 1) * energyDelayInMinutes);
		}

		long MinutesToMillis(int minutes)
		{
			return minutes * 60 * 1000;
		}

		/// <summary>
		/// Loads the energy settings from the universe, makes the temporary cap equal to the new
		/// maximum, then fills energy and resets the allowance as of utcNow.
		/// </summary>
		public void Reset(Universe universe, DateTime utcNow)
		{
			var settings = universe.energySettings;

			maxEnergy = settings.initialMaxAmount;
			temporaryMaxEnergy = maxEnergy;
			energyDelayInMinutes = settings.energyDelayInMinutes;
			maxPredictedEnergyUseageAllowed = settings.maxPredictedEnergyUseageAllowed;

			SetFullEnergy(utcNow);
		}
	}

	[Serializable]
	public class FtueProgressionData
	{
		/// <summary>
		/// Each member is its own bit, so several can be stored together in one value.
		/// </summary>
		[Flags]
		public enum Flags
		{
			None = 0,
			CrystalCavernsReached = 1 << 0,
			CrystalCavernsPlayed = 1 << 1,
			HeroicLevelPlayed = 1 << 2,
			RaidTutorialShown = 1 << 3,
			RepeatBasicSkillsPlayed = 1 << 4,
			HeroSpellEquipTutorialShown = 1 << 5,
			FollowedDragonOnMap = 1 << 6,
		}

		public Flags flags;

		public bool collectionTutorial;
		public bool dailyQuestTutorialStarted;

		public bool playerDamageTutorialShown;
		public bool enemyLowHpTutorialShown;

		public void Reset()
		{
			flags = Flags.None;

			collectionTutorial = false;
			dailyQuestTutorialStarted = false;
			playerDamageTutorialShown = false;
			enemyLowHpTutorialShown = false;
		}

		public bool CheckFlag(Flags flag)
		{
			// True only if every bit of the argument is set; passing None always returns true.
			return (flags & flag) == flag;
		}

		public void SetFlag(Flags flag)
		{
			// Bits are only ever added here; only Reset clears them.
			flags |= flag;
		}


	}

	[Serializable]
	public class EncounterProgressionData
	{
		public bool completedOnce;
		public bool completed;
	}

	[Serializable]
	public class LocationProgressionData
	{
		public UserProgressionData.LockInformation lockInformation = new UserProgressionData.LockInformation();

		/// <summary>
		/// The index is (int)Difficulty. Missing slots are filled by CreateEncounter, so reads must
		/// check Count first.
		/// </summary>
		public List<EncounterProgressionData> encounters = new List<EncounterProgressionData>();

		public DateTime? startedOn;
		public bool started;
		public LocationStateResolver.LocationState.TimedLocationState timedLocationState;

		/// <summary>
		/// These two fields are not saved in JSON and come back empty after loading.
		/// </summary>
		[JsonIgnore] public UserProgressionData.ScheduleInformation locationScheduleInformation;

		[JsonIgnore] public bool firstTimeCompletedJustNow;

		public UserProgressionData.PugData pugData;

		public int playedVersion = 0;

		public RaidState raidState = null;

		public int lastSelectedDifficulty = 0;

		/// <summary>
		/// Raid counters for a location; raidState stays null until something assigns one.
		/// </summary>
		public class RaidState
		{
			public int numRaids = 0;
			public int numRestarts = 0;
			public bool raidedOnce = false;
			public DateTime? firstRaidedOn = null;

			public RaidState()
			{
			}

			public void Restart()
			{
				numRaids = 0;
				// Restart clears the raid count but keeps counting restarts. Reset clears both and
				// firstRaidedOn, but leaves raidedOnce as it is.
				numRestarts++;
			}

			public void Reset()
			{
				numRaids = 0;
				numRestarts = 0;
				firstRaidedOn = null;
			}
		}

		public void Start(DateTime startTime)
		{
			startedOn = startTime;
			lockInformation.startedOn = startTime;
			timedLocationState = LocationStateResolver.LocationState.TimedLocationState.Started;
			started = true;
		}

		public bool IsLocked()
		{
			return lockInformation.lockStatus == UserProgressionData.LockInformation.LockStatus.Locked;
		}

		public bool IsUnlocked()
		{
			return lockInformation.lockStatus == UserProgressionData.LockInformation.LockStatus.Unlocked;
		}

		public bool IsStarted()
		{
			return started;
		}

		/// <summary>
		/// True if any difficulty is completed. IsCompletedOnce applies the same any-difficulty
		/// rule to completedOnce.
		/// </summary>
		public bool IsCompletedNow()
		{
			for (var i = 0; i < encounters.Count; i++)
			{
				var progressData = encounters[i];
				if (progressData.completed) { return true; }
			}

			return false;
		}

		public bool IsCompletedOnce()
		{
			for (var i = 0; i < encounters.Count; i++)
			{
				var progressData = encounters[i];
				if (progressData.completedOnce) { return true; }
			}

			return false;
		}

		/// <summary>
		/// Puts in a fresh lock object set to Locked and clears all encounters. raidState and
		/// playedVersion are left as they are.
		/// </summary>
		public void SetLocationToNotStarted()
		{
			timedLocationState = LocationStateResolver.LocationState.TimedLocationState.NotStarted;
			lockInformation = new UserProgressionData.LockInformation();
			lockInformation.lockStatus = UserProgressionData.LockInformation.LockStatus.Locked;
			startedOn = null;
			started = false;
			pugData = null;
			lastSelectedDifficulty = 0;
			encounters.Clear();
		}

		private void CreateEncounter(Difficulty difficulty)
		{
			// Pads with empty records up to the requested index. For example, with Count 1 and
			// difficulty 2, two records are added, making Count 3.
			while (encounters.Count <= (int)difficulty)
			{
				encounters.Add(new EncounterProgressionData());
			}
		}

		public bool HasCompletedOnce(Difficulty difficulty)
		{
			if (encounters.Count > (int)difficulty)
			{
				return encounters[(int)difficulty].completedOnce;
			}

			return false;
		}

		public bool HasCompleted(Difficulty difficulty)
		{
			if (encounters.Count > (int)difficulty)
			{
				return encounters[(int)difficulty].completed;
			}

			return false;
		}

		EncounterProgressionData GetEncounter(Difficulty difficulty)
		{
			if (encounters.Count > (int)difficulty)
			{
				return encounters[(int)difficulty];
			}

			return null;
		}

		EncounterProgressionData GetOrCreateEncounter(Difficulty difficulty)
		{
			CreateEncounter(difficulty);
			return encounters[(int)difficulty];
		}

		public void SetCompleted(Difficulty difficulty)
		{
			var progress = GetOrCreateEncounter(difficulty);
			progress.completed = true;
			progress.completedOnce = true;
		}

		public void SetCompletedOnce(Difficulty difficulty)
		{
			var progress = GetOrCreateEncounter(difficulty);
			progress.completedOnce = true;
		}

		/// <summary>
		/// A record is only created when the value is true, so passing false for a missing
		/// difficulty adds nothing.
		/// </summary>
		public void SetCompletedOnce(Difficulty difficulty, bool completedOnce)
		{
			var progress = GetEncounter(difficulty);
			if (progress != null)
			{
				progress.completedOnce = completedOnce;
			}
			else if (completedOnce)
			{
				SetCompletedOnce(difficulty);
			}
		}
	}
}
