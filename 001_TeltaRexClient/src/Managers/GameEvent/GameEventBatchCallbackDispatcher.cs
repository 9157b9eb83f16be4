/*
 * Matches each sent game event to the server's result by eventId and turns non-success results
 * into GameEventFailure objects. Each event's own callback then receives the response data and its
 * failure. Events without a matching result get no callback and add no failure, and the collected
 * failures are returned in sent order.
 */
using System.Collections.Generic;
using TeltaRex.Client.API.DataTypes;
using TeltaRex.Client.Web.DTO.Response;
using TeltaRex.Core;

namespace TeltaRex.Client.Managers.GameEvent
{
	public class GameEventBatchCallbackDispatcher
	{
		public List<GameEventFailure> DispatchCallbacks(List<API.DataTypes.GameEvent> gameEventsSent, GameEventResults gameEventResults)
		{
			List<GameEventFailure> failures = new List<GameEventFailure>();
			
			for (int i = 0; i < gameEventsSent.Count; ++i)
			{
				var gameEvent = gameEventsSent[i];
				// This is a linear scan for every event, so n sent events against m results cost
				// up to n×m comparisons. The first result with the same id wins.
				var matchingResult = FindMatchingResult(gameEventResults, gameEvent.eventId);
				if (matchingResult == null)
					continue;
				
				var gameEventFailure = ToGameEventFailure(matchingResult);
				if (gameEventFailure != null)
					failures.Add(gameEventFailure);
				if (gameEvent.callback.IsValidCallback())
					gameEvent.callback(matchingResult.eventResponseData.IsNullOrEmpty() ? string.Empty : matchingResult.eventResponseData.ToString(), gameEventFailure);
			}

			return failures;
		}
		
		private EventResult FindMatchingResult(GameEventResults eventResults, string eventId)
		{
			for (int i = 0; i < eventResults.eventResults.Count; i++)
			{
				var eventResult = eventResults.eventResults[i];
				if (eventResult.eventId == eventId)
				    return eventResult;
			}
			
			return null;
		}

		private GameEventFailure ToGameEventFailure(EventResult matchingResult)
		{
			if (matchingResult.eventResultType == "SUCCESS")
			    return null;

			if (matchingResult.failure != null)
			{
				return new GameEventFailure(
					matchingResult.failure.failureType,
					matchingResult.failure.failureData
				);
			}
			
			// A non-success result with no failure details still counts as a failure, with an
			// empty type and null data.
			return new GameEventFailure(string.Empty, null);
		}

	}
}
