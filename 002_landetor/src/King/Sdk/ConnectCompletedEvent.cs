namespace King.Sdk
{
    /// <summary>
    /// Payload of a GraphConnectCompleted event, read from the native block with StructMarshal:
    /// { int success; }, any nonzero first byte meaning success.
    /// </summary>
    public struct ConnectCompletedEvent
    {
        public bool Success;
    }
}
