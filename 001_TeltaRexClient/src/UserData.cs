using TeltaRex.Client.API;

namespace TeltaRex.Client
{
    /// <summary>
    /// The signed-in user as saved on the device. Callers change the fields of the instance that
    /// IClientSaveData.GetUserData returns and then call Save.
    /// </summary>
    public class UserData
    {
        public string userId;
        public string clientSecret;
        public UserType userType;
        public string pgUsername;
        public string pgPassword;
        public string fbUserId;
        public string fbAuthToken;
    }
}
