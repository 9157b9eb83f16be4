/*
 * Data shapes for dungeon state from the server: status and timing strings, group data with
 * participant attempts, scheduler slots and per-location status. The only logic here finds the
 * next scheduler opening after a given time.
 */
using Newtonsoft.Json;
using TeltaRex.Core;
using TeltaRex.Core.Logging;
using System;
using System.Collections.Generic;

namespace landetor.Client.DTO.GameEvents.Common {
	public class Dungeon
	{
		public String dungeonId;
		public string dungeonStatus;
		public string dungeonType;
		public string startedOn;
		public string openUntil;
		public string completedOn;
		public PugData pugData;
		public List<SchedulerSlot> schedulerSlots; // can't use array because of UnityJSON
		public List<DungeonLocation> dungeonLocations; // can't use array because of UnityJSON

		[Preserve]
		public Dungeon() { }
	}

	public class PugData
	{
		public String pugId;
		public List<String> participantUserIds; // can't use array because of UnityJSON
		public List<PugAttempt> pugAttempts; // can't use array because of UnityJSON

		[Preserve]
		public PugData() { }
	}

	public class PugAttempt {
		public string userId;
		public string pugAttemptType;
		public string createdOn;
		public string locationId;

		[Preserve]
		public PugAttempt() { }
	}

	public class SchedulerSlot {
		public int openForMinutes;
		public string startsOn;
		public string endsOn;
		public string schedulerId;

		[Preserve]
		public SchedulerSlot() { }

		/// <summary>
		/// Walks the slots in list order and returns the first whose startsOn, read as Unix
		/// milliseconds in UTC, is later than now, so the result is not necessarily the earliest
		/// opening. For example, slots starting at 14:00 and then 12:00, with now at 10:00, yield
		/// 14:00. Returns null when no slot qualifies or the list is empty.
		/// </summary>
		public static DateTime? GetNextOpeningTime(List<SchedulerSlot> schedulerSlots, DateTime now) {
			foreach (SchedulerSlot schedulerSlot in schedulerSlots) {
				var time = schedulerSlot.startsOn.ToDateTimeUtcFromUnixMs ();
				if (time.HasValue && time.Value > now)
					return schedulerSlot.startsOn.ToDateTimeUtcFromUnixMs ();
			}
			return null;
		}
	}

	public class DungeonLocation
	{
		public string dungeonLocationId;
		public string locationStatus;

		[Preserve]
		public DungeonLocation() { }
	}
}
