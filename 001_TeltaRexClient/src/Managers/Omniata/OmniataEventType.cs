namespace TeltaRex.Client.Managers.Omniata
{
    /// <summary>
    /// Saved by number in tracking_queue.json, so the order must stay.
    /// </summary>
    public enum OmniataEventType
    {
        Load,
        Revenue,
        Other
    }
}
