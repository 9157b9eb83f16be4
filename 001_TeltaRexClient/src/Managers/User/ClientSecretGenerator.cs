using TeltaRex.Core;

namespace TeltaRex.Client.Managers.User
{
    /// <summary>
    /// Client secrets are plain generated ids; OnRegister later stores the server's returned
    /// password as the secret, not this value.
    /// </summary>
    public static class ClientSecretGenerator
    {
        public static string GenerateClientSecret()
        {
            return IdGenerator.GenerateId();
        }
    }
}
