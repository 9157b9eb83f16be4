/*
 * Connects the game service client to the universe version store. DownloadUniverse asks the
 * service for a universe, and the completion handler saves it under its version before passing the
 * result to onGetUniverseCompleted. Reset-progress requests go out with the saved user id, and
 * their replies are forwarded to onResetProgressCompleted.
 */
using TeltaRex.Client.Managers.Universe;
using TeltaRex.Client.Web;

namespace TeltaRex.Client.Managers.Game
{
    public class GameManager
    {
        private readonly IClientSaveData clientSaveData;
        private readonly GameServiceClient gameServiceClient;

        private UniverseVersionManager universeVersionManager;

        /// <summary>
        /// Both public callbacks start as empty delegates, so they can be invoked before any
        /// listener is attached.
        /// </summary>
        public GameServiceClient.GetUniverseCompleted onGetUniverseCompleted =
            delegate(string universe, string universeVersion, bool error) { };

        public GameServiceClient.ResetProgressCompleted onResetProgressCompleted =
            delegate(string serverUserProgression, bool error) { };

        public GameManager(GameServiceClient gameServiceClient, IClientSaveData clientSaveData,
            TextureDownloader textureDownloader, UniverseVersionManager universeVersionManager)
        {
            this.gameServiceClient = gameServiceClient;
            this.clientSaveData = clientSaveData;
            this.universeVersionManager = universeVersionManager;
            RegisterEvents();
        }

        /// <summary>
        /// These are assigned with =, so each one sets the service client's handler rather than
        /// adding to it.
        /// </summary>
        private void RegisterEvents()
        {
            gameServiceClient.onResetProgressCompleted = Debug_OnResetProgress;
            gameServiceClient.onGetUniverseCompleted = OnDownloadUniverseComplete;
        }

        public void Debug_ResetProgress(string universeHash)
        {
            // Only a null user id skips the request; an empty string still passes this check.
            if (clientSaveData.GetUserData().userId != null)
            {
                gameServiceClient.Debug_ResetProgress(clientSaveData.GetUserData().userId, universeHash);
            }
        }

        private void Debug_OnResetProgress(string serverUserProgression, bool error)
        {
            if (!error)
            {
                onResetProgressCompleted.Invoke(serverUserProgression, error);
            }
            else
            {
                // On error the server string is dropped, and listeners receive null instead.
                onResetProgressCompleted.Invoke(null, error);
            }
        }

        public void DownloadUniverse(string universeVersion)
        {
            gameServiceClient.GetUniverse(universeVersion);
        }

        private void OnDownloadUniverseComplete(string universe, string universeVersion, bool error)
        {
            // Only a successful download is stored. Listeners are called in either case, with the
            // raw values and the error flag.
            if (!error)
            {
                universeVersionManager.SetUniverseForVersion(universeVersion, universe);
            }

            onGetUniverseCompleted(universe, universeVersion, error);
        }
    }
}
