namespace King.Sdk
{
    public enum JsonRpcResult
    {
        /// <summary>
        /// The operation was succeeded without error.
        /// </summary>
        Ok = 1,

        /// <summary>
        /// The remote returned an RPC error.
        /// </summary>
        RpcError = 2,

        /// <summary>
        /// The operation was timed out.
        /// </summary>
        TimedOut = 3,

        /// <summary>
        /// Some other error was occurred.
        /// </summary>
        Error = 4
    }
}
