/*
 * Shapes of the reply to a batch of game events: one EventResult per event with its eventId, a
 * result type, optional error fields, a nested Failure, and eventResponseData kept as an untyped
 * JToken for later decoding.
 */
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using TeltaRex.Core;

namespace TeltaRex.Client.Web.DTO.Response
{
    public class GameEventResults
    {
        [Preserve] public GameEventResults()
        {
        }

        /// <summary>
        /// Starts empty, so a reply that omits eventResults leaves an empty list instead of null.
        /// </summary>
        public List<EventResult> eventResults = new List<EventResult>();
    }

    public class EventResult
    {
        [Preserve] public EventResult()
        {
        }

        public string eventId;
        public string eventResultType;
        public string errorCode;
        public string errorMessage;
        public string errorPath;
        public Failure failure;
        public JToken eventResponseData;
    }

    public class Failure
    {
        [Preserve] public Failure()
        {
        }

        public string failureType;
        public FailureData failureData;

        public class FailureData
        {
            [Preserve] public FailureData()
            {
            }

            public string type;
            public string message;
            public string debugMessage;
        }
    }
}
