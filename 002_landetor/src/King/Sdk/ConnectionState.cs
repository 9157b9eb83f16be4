namespace King.Sdk
{
    public enum ConnectionState
    {
        /// <summary>
        /// Ebony client is disconnected from the Ebony server.
        /// </summary>
        Disconnected = 1,

        /// <summary>
        /// Ebony client is connecting to the Ebony server.
        /// </summary>
        Connecting,

        /// <summary>
        /// The connect operation has been cancelled.
        /// </summary>
        Cancelled,

        /// <summary>
        /// Ebony client was not able to authenticate user.
        /// </summary>
        AuthenticationError,

        /// <summary>
        /// The connect operation failed with some error.
        /// </summary>
        Error,

        /// <summary>
        /// Ebony client is connected to the Ebony server.
        /// </summary>
        Connected,
    }
}
