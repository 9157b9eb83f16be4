/*
 * Interface for loading, saving, reloading and clearing user data, with an event whose handlers
 * receive a user id string.
 */
namespace TeltaRex.Client
{
    public interface IClientSaveData
    {
        event UserDataSaved onUserDataSaved;
        UserData GetUserData();
        void Save();
        void ReloadUserDataFromFile();
        void ClearAndSaveUserData();
    }

    public delegate void UserDataSaved(string newUserId);
}
