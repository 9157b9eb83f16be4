/*
 * Gives the app a stable install id: the constructor reads it from an "installid" file in the
 * persistent data folder, or generates a new id and writes it there, and InstallId then returns
 * that value for the object's lifetime.
 */
using System.IO;
using TeltaRex.Core;

namespace TeltaRex.Client.Managers
{
    public class InstallIdManager
    {
        private readonly string installId;

        public InstallIdManager()
        {
            installId = GetOrCreateInstallId();
        }

        public string InstallId => installId;

        private string GetOrCreateInstallId()
        {
            var path = Path.Combine(PathHelper.GetPersistantDataPath(), "installid");

            if (File.Exists(path))
            {
                return File.ReadAllText(path);
            }

            var newInstallId = IdGenerator.GenerateId();
            File.WriteAllText(path, newInstallId);

            return newInstallId;
        }
    }
}
