namespace TeltaRex.Client.API
{
    /// <summary>
    /// The game's player state, which the client library resets and overwrites from server
    /// replies.
    /// </summary>
    public interface IGameStateSynchronizer
    {
        void ResetProgression();
        void OnAnyServerGameResponse();
        void SetProgression(string playerState);
        void ApplyEventData(string eventList);
    }
}
