/*
 * SDK event ids grouped by hundreds; each implicit member follows its predecessor, so
 * GraphConnectCompleted is 201 and GraphAccountChanged is 216.
 */
namespace King.Sdk
{
    public enum EventType
    {
        Undefined = 0,

        JsonRpcInvokeCompleted = 100,

        GraphConnectionStatusUpdated = 200,
        GraphConnectCompleted,
        GraphConnectStarted = 214,
        GraphAppLinkReceived,
        GraphAccountChanged
    }
}
