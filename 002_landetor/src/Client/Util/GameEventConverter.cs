/*
 * Turns request data into an SDK GameEvent. It draws a new id from IdGenerator, serializes the
 * data with Json.NET, stamps the current client UTC time in milliseconds since 1970, and pairs the
 * cheat flag with the build's tracking switch in CheatData. The optional callback is passed
 * through unchanged.
 */
using Newtonsoft.Json;
using TeltaRex.Client.API;
using TeltaRex.Client.API.DataTypes;
using TeltaRex.Client.Web.DTO;
using TeltaRex.Core;
using TeltaRex.Core.Logging;
using DateTime = System.DateTime;
using landetor.Scripts;

namespace landetor.Client.Util
{
	public class GameEventConverter
	{
		private readonly BuildSettings buildSettings;

		public GameEventConverter(BuildSettings buildSettings )
		{
			this.buildSettings = buildSettings;
		}

		public GameEvent AddEventIdAndTranslateToSdkGameEvent(string gameEventType, string universeHash, EventRequestData eventRequestData, bool cheat, GameEventCallback callback = null)
		{
			string eventId = IdGenerator.GenerateId();

			string jsonSerializedEventRequestData = JsonConvert.SerializeObject(eventRequestData);

			var gameEvent = new GameEvent(jsonSerializedEventRequestData, eventId, gameEventType, TimeManager.CurrentClientTimeUtc().ToMillisSince1970(), universeHash,
				new CheatData(cheat, buildSettings.IsTrackingEnabled()), callback);

			return gameEvent;
		}
	}
}
