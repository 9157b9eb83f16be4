/*
 * Delegate signatures for completion callbacks on connect, app start and single or batched game
 * events; the parameters for connect errors and single-event failures default to null.
 */
using TeltaRex.Client.API.DataTypes;

namespace TeltaRex.Client.API
{
    public delegate void ConnectCompleted(Error error = null);
    public delegate void AppStartCompleted(string status, string customMessage, Error error);
    public delegate void GameEventCallback(string gameEventResponseData, GameEventFailure failure = null);
    public delegate void GameEventBatchCallback(string gameEventData, string userId, Error error);
}
