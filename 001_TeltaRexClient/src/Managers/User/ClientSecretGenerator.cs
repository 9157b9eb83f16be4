using TeltaRex.Core;

namespace TeltaRex.Client.Managers.User
{
    /// <summary>
    /// Client secrets are plain generated ids; OnRegister stores this value, passed back with
    /// the register reply, as the secret.
    /// </summary>
    public static class ClientSecretGenerator
    {
        public static string GenerateClientSecret()
        {
            return IdGenerator.GenerateId();
        }
    }
}
