/*
 * Collects the common analytics fields and forwards events to two tracking back ends: custom
 * events through the client API and KSDK events through gameServices.ksdkService. Both sends
 * happen only when the build settings enable tracking. Track also writes every event to the debug
 * log and, when showTrackingNotifications is set, to a dev notification on screen.
 */
using TeltaRex.Client.API;
using TeltaRex.Core;
using TeltaRex.Core.Logging;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using King.PublishedSytebex;
using TeltaRex.Client.Config;
using TeltaRex.Client.Session;
using UnityEngine;
using landetor.Scripts;

namespace landetor.Client.Services
{
	public class TrackingService
	{
		private readonly IClientAPI clientApi;
		private readonly BuildSettings buildSettings;
		private readonly GameServices gameServices;

		public TrackingService( GameServices gameServices, IClientAPI clientApi, BuildSettings buildSettings )
		{
			this.gameServices = gameServices;
			this.clientApi = clientApi;
			this.buildSettings = buildSettings;
		}

		public string GetDeviceId() { return DeviceData.GetDeviceId(); }

		public long GetTimeStamp() { return TimeManager.CurrentClientTimeUtc().ToMillisSince1970Long(); }

		/// <summary>
		/// Maps a missing user id to an empty string so these values are never null; GetSessionId
		/// does the same for the session id.
		/// </summary>
		public string GetUserId() 
		{ 
			string userId = clientApi.GetLoginUser().userId;
			return userId == null ? string.Empty : userId; 
		}

		public string GetSessionId()
		{
			string sessionId = SessionHandler.SessionId;
			return sessionId == null ? string.Empty : sessionId;
		}

		public Dictionary<string, string> GetStandardParameters()
		{
			return GetStandardParameters( GetDeviceId(), GetTimeStamp(), GetSessionId() );
		}

		/// <summary>
		/// Fills exactly three keys; the timestamp is the millisecond count since 1970 written as
		/// decimal text.
		/// </summary>
		public Dictionary<string, string> GetStandardParameters( string deviceId, long clientTimeStamp, string sessionId )
		{
			Dictionary<string, string> parameters = new Dictionary<string, string>();
			parameters [ "client_timestamp" ] = clientTimeStamp.ToString();
			parameters [ "device_id" ] = deviceId;
			parameters [ "session_id" ] = sessionId;
			return parameters;
		}

		public void Track (string eventName, Dictionary <string, string> parameters)
		{
			var eventString = new StringBuilder();
			eventString.Append("Track: ");
			eventString.Append(eventName);
			eventString.Append("\n");

			// Lists only the values, in the dictionary's enumeration order, so the log line shows
			// no keys; an empty dictionary leaves just the header line, and a null one throws
			// here.
			for(int i = 0; i < parameters.Count; i++)
			{
				if (i > 0) {
					eventString.Append (", ");
				}
				eventString.Append (parameters.ElementAt(i).Value);
			}

			if(buildSettings.IsTrackingEnabled())
			{
				clientApi.TrackCustomEvent (eventName, parameters);
			}

			var debugLog = eventString.ToString();
			SPLogger.LogDebug(debugLog, VerboseLoggingFlags.Analytic);

			// Runs whether or not tracking is enabled, so notifications also show events that were
			// never sent.
			if (buildSettings.showTrackingNotifications)
			{
				Globals.Get().menuSystems.NotificationView.ShowDevInfoNotification(debugLog, 5.0f);
			}
		}

		public void TrackKsdk( IEventType ksdkEvent )
		{
			TrackKsdk( ksdkEvent.Id, ksdkEvent.ToJsonString() );
		}


		private void TrackKsdk( long eventId, string parameters )
		{
			// Skipped silently when tracking is off or there is no KSDK service; the public
			// overload still calls ToJsonString before this check.
			if(buildSettings.IsTrackingEnabled() && gameServices.ksdkService != null)
			{
				gameServices.ksdkService.Track (eventId, parameters);
			}
		}
	}
}
