namespace TeltaRex.Client.API.BatchResponse
{
    /// <summary>
    /// The game's reading of a game event batch reply, which the queue processer calls after
    /// each successful batch.
    /// </summary>
    public interface IBatchResponseProcesser
    {
        IBatchResponse DeserializeBatchResponse(string batchResponseString);
        bool WillUpdatePlayerState(IBatchResponse batchResponse);
        void ProcessBatchResponse(IBatchResponse batchResponse);
    }
}
