using TeltaRex.Client.Config;
using TeltaRex.Client.Session;
using TeltaRex.Client.Web;
using TeltaRex.Client.API;
using TeltaRex.Client.API.DataTypes;



namespace TeltaRex.Client.Connectors
{
    /// <summary>
    /// Wraps the anonymous connect call and stores the returned user id, secret and session id so
    /// later connects reuse the same user.
    /// </summary>
    public class AnonymousConnector
    {
        /// <summary>
        /// Starts as a no-op so invoking it never fails when no caller has subscribed.
        /// </summary>
        public ConnectCompleted onConnectCompleted = (userId, error) => { };

        private readonly UserServiceClient userServiceClient;
        private readonly IClientSaveData clientSaveData;

        /// <summary>
        /// Initializes a new instance of the <see cref="AnonymousConnector"/> class.
        /// Use this class for connect scenarios anonymously
        /// </summary>
        /// <param name="userServiceClient">User service to call for anonymous connect</param>
        /// <param name="clientSaveData">Client data to save the user id and client secret which we use for all future connect</param>
        public AnonymousConnector(UserServiceClient userServiceClient, IClientSaveData clientSaveData)
        {
            this.userServiceClient = userServiceClient;
            this.clientSaveData = clientSaveData;

            RegisterEventListeners();
        }

        private void RegisterEventListeners()
        {
            // Plain assignment, not +=, so only the last connector built on this client receives
            // the result.
            userServiceClient.onConnectCompleted = OnConnect;
        }

        /// <summary>
        /// Connect can be used 4 ways :
        /// 1. If current saved data is null, then this results in an empty userId and empty client secret which creates a new user
        /// 2. If a current user is present, it can connect to the same user and create a session if it already has a clientSecret in the player prefs
        /// 3. If a current user is present but there is no client secret associated with the user , the connect method can be used to restore the secret.
        /// It restores the user based on the deviceId send
        /// 4. If a generic connect call happens when the user data is null but the user has logged in through another game, it restores using the deviceId.
        /// </summary>
        public void Connect()
        {
            // Reads the saved user id and secret each time, so values stored by an earlier
            // successful connect are the ones sent.
            userServiceClient.AnonymousConnect(clientSaveData.GetUserData().userId, clientSaveData.GetUserData().clientSecret,
                                                               DeviceData.GetDeviceDataInfoForTracking());
        }

        /// <summary>
        /// Callback when the connect is completed. If the user is restored, userId is available
        /// </summary>
        /// <param name="userId">The userId which we return which will be used for subsequent calls</param>
        /// <param name="clientSecret">The secret key for the client</param>
        /// <param name="sessionId">The session id</param>
        /// <param name="error">Error object</param>
        private void OnConnect(string userId, string clientSecret, string sessionId, Error error)
        {
            if(error == null)
            {
                // Set before the callback so code reacting to success already has a session for
                // backend calls.
                SessionHandler.SessionId = sessionId;
                // Saved in memory first and written by Save only after all fields are set, keeping
                // id, secret and type together.
                clientSaveData.GetUserData().clientSecret = clientSecret;
                clientSaveData.GetUserData().userId = userId;
                clientSaveData.GetUserData().userType = UserType.Anonymous;
                clientSaveData.Save();
                onConnectCompleted(userId, null);
            }
            else
            {
                // On error nothing saved is touched, so the previous user stays in place.
                onConnectCompleted(null, error);
            }
        }
    }
}
