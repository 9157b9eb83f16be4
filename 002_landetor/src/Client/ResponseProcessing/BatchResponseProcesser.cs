/*
 * Turns a server batch response into local state through the IGameStateSynchronizer.
 * DeserializeBatchResponse parses JSON into an EventBatchResponse using EventResponseConverter.
 * ProcessBatchResponse then applies the events, records server activity and, only when a player
 * snapshot is present, replaces progression from it. WillUpdatePlayerState tells a caller
 * beforehand whether that last step will happen.
 */
using Newtonsoft.Json;
using TeltaRex.Client.API;
using TeltaRex.Client.API.BatchResponse;
using landetor.Client.Conversion;
using landetor.Client.DTO.Events.GameEvents.Response;

namespace landetor.Client.ResponseProcessing
{
    public class BatchResponseProcesser : IBatchResponseProcesser
    {
        private readonly IGameStateSynchronizer gameStateSynchronizer;

        public BatchResponseProcesser(IGameStateSynchronizer gameStateSynchronizer)
        {
            this.gameStateSynchronizer = gameStateSynchronizer;
        }

        public void ProcessBatchResponse(IBatchResponse batchResponse)
        {
            // The cast throws InvalidCastException for any other IBatchResponse type, and
            // WillUpdatePlayerState behaves the same way.
            var eventBatchResponse = (EventBatchResponse)batchResponse;
            gameStateSynchronizer.ApplyEventData(JsonConvert.SerializeObject(eventBatchResponse.events));
            gameStateSynchronizer.OnAnyServerGameResponse();
            if (eventBatchResponse.player != null)
                gameStateSynchronizer.SetProgression(JsonConvert.SerializeObject(eventBatchResponse.player));
        }

        public bool WillUpdatePlayerState(IBatchResponse batchResponse)
        {
            return ((EventBatchResponse) batchResponse).player != null;
        }

        public IBatchResponse DeserializeBatchResponse(string batchResponseString)
        {
            return JsonConvert.DeserializeObject<EventBatchResponse>(batchResponseString, new EventResponseConverter());
        }
    }
}
