namespace TeltaRex.Client.API
{
    /// <summary>
    /// State of the game event queue. The game's status widget names Idle OK and Synchronizing
    /// Pending.
    /// </summary>
    public enum SyncStatus
    {
        Idle,
        Synchronizing,
        Error,
        OK = Idle,
        Pending = Synchronizing
    }
}
