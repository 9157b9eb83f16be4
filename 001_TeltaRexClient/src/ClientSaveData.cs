using TeltaRex.Client.Config;
using TeltaRex.Core.SaveLoading;

namespace TeltaRex.Client
{
    /// <summary>
    /// Keeps the user data in one JSON file per environment, so each environment has its own
    /// user. The environment name is read again on every load and save, so after
    /// EnvironmentData.ChangeEnvironment, ReloadUserDataFromFile reads that environment's user.
    /// </summary>
    public class ClientSaveData : IClientSaveData
    {
        public event UserDataSaved onUserDataSaved
        {
            add { userDataSavedInvoker += value; }
            remove { userDataSavedInvoker -= value; }
        }
        private UserDataSaved userDataSavedInvoker = delegate { };

        private readonly EnvironmentData environmentData;
        private UserData userData;

        private string filename
        {
            get { return "user_data_" + environmentData.EnvironmentName + ".json"; }
        }

        public ClientSaveData(EnvironmentData environmentData)
        {
            this.environmentData = environmentData;
            ReloadUserDataFromFile();
        }

        public UserData GetUserData()
        {
            return userData;
        }

        /// <summary>
        /// Listeners get the saved user id once the file is written.
        /// </summary>
        public void Save()
        {
            SaveLoad.SaveJson(filename, userData);
            userDataSavedInvoker(userData.userId);
        }

        public void ReloadUserDataFromFile()
        {
            userData = SaveLoad.LoadOrCreateJson<UserData>(filename);
        }

        public void ClearAndSaveUserData()
        {
            userData = new UserData();
            Save();
        }
    }
}
