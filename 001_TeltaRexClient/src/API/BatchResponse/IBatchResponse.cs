namespace TeltaRex.Client.API.BatchResponse
{
    /// <summary>
    /// A game event batch reply as the game reads it; the client library only hands it back to
    /// the IBatchResponseProcesser that made it.
    /// </summary>
    public interface IBatchResponse
    {
    }
}
