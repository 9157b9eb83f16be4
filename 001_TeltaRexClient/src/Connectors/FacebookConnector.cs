using TeltaRex.Client.API;
using TeltaRex.Client.Session;
using TeltaRex.Client.Web;
using TeltaRex.Client.API.DataTypes;

namespace TeltaRex.Client.Connectors
{
    /// <summary>
    /// Connects through a social account and resets saved progress when the server maps the player
    /// to another user.
    /// </summary>
    public class FacebookConnector
    {
        /// <summary>
        /// Starts as a no-op so invoking it never fails without a subscriber.
        /// </summary>
        public ConnectCompleted onConnectCompleted = (userId, error) => { };

        private readonly UserServiceClient userServiceClient;
        private readonly IClientSaveData clientSaveData;
        private readonly IGameStateSynchronizer gameStateSynchronizer;

        public FacebookConnector(UserServiceClient userServiceClient, IClientSaveData clientSaveData, IGameStateSynchronizer gameStateSynchronizer)
        {
            this.userServiceClient = userServiceClient;
            this.clientSaveData = clientSaveData;
            this.gameStateSynchronizer = gameStateSynchronizer;

            RegisterEvents();
        }

        private void RegisterEvents()
        {
            // Assignment replaces any handler set earlier on the same client.
            userServiceClient.onFacebookConnectCompleted = OnFacebookConnect;
        }

        public void Connect()
        {
            // Sends the current user id and secret with the social credentials so the server can
            // link or switch accounts.
            userServiceClient.FacebookConnect(clientSaveData.GetUserData().userId, clientSaveData.GetUserData().clientSecret,
                                                                clientSaveData.GetUserData().fbUserId, clientSaveData.GetUserData().fbAuthToken);
        }

        /// <summary>
        /// Callback when the connect is completed. If the connect is successful, the userId is available
        /// which has to be used by subsequent calls. It also sets the session id which is used by all backend calls
        /// </summary>
        /// <param name="serverUserId">Returned unique server user id</param>
        /// <param name="sessionId">Sesson id for subsequent calls</param>
        /// <param name="error">The error object.</param>
        private void OnFacebookConnect(string serverUserId, string sessionId, Error error)
        {
            if(error == null)
            {
                SessionHandler.SessionId = sessionId;

                //old user play progression(user data with the old id) has to be deleted if the serverUserId differs from the current one
                if (serverUserId != clientSaveData.GetUserData().userId)
                    gameStateSynchronizer.ResetProgression();

                // Only the id and type change here; the stored client secret is kept as it was.
                clientSaveData.GetUserData().userId = serverUserId;
                clientSaveData.GetUserData().userType = UserType.Facebook;
                clientSaveData.Save();

                // Subscribers receive the server id, which may differ from the id sent in Connect.
                onConnectCompleted(serverUserId, null);
            }
            else
            {
                onConnectCompleted(null, error);
            }
        }

    }
}
