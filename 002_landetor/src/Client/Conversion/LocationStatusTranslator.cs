/*
 * Maps location status strings from the server onto TimedLocationState values.
 */
using System;
using static landetor.UserProgress.LocationStateResolver;
using TeltaRex.Core.Logging;

namespace landetor.Client.Conversion
{
	public class LocationStatusTranslator {
		public const string NotStarted = "NOT_STARTED";
		public const string Started = "STARTED";
		public const string Completed = "COMPLETED";
		public const string Closed = "CLOSED";

		/// <summary>
		/// Matching is exact and case-sensitive, so "started" or a null status falls to the default
		/// branch and throws ArgumentOutOfRangeException.
		/// </summary>
		public static LocationState.TimedLocationState GetPlayedStateFromLocationStatus(string locationStatus) {
			switch (locationStatus) {
			case NotStarted:
				return LocationState.TimedLocationState.NotStarted;
			case Started:
				return LocationState.TimedLocationState.Started;
			case Completed:
				return LocationState.TimedLocationState.Completed;
			case Closed:
				return LocationState.TimedLocationState.Closed;
			default:
				throw new ArgumentOutOfRangeException();
			}
		}
	}
}
