namespace TeltaRex.Client.Session
{
    /// <summary>
    /// The session id given by the last register or connect. It lives only in memory: null
    /// until connected, cleared on logout, reconnect and a new gaming session.
    /// </summary>
    public static class SessionHandler
    {
        public static string SessionId { get; set; }
    }
}
