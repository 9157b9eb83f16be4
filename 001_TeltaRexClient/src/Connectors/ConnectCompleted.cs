using TeltaRex.Client.API.DataTypes;

namespace TeltaRex.Client.Connectors
{
    /// <summary>
    /// A connector's result: the user id on success, or the error with a null user id.
    /// </summary>
    public delegate void ConnectCompleted(string userId, Error error);
}
