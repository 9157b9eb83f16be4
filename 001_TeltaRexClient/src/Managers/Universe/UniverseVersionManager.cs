/*
 * Stores downloaded universe data as files in a per-environment folder, with one metadata file
 * that records which built-in version the newest download replaces. The constructor loads that
 * metadata and deletes every other stored file except the one for the current latest version.
 * SetUniverseForVersion writes a new file and repoints the metadata, and GetLatestUniverse reads
 * the file back.
 */
using System.IO;
using TeltaRex.Core;
using TeltaRex.Core.Logging;
using TeltaRex.Core.SaveLoading;

namespace TeltaRex.Client.Managers.Universe
{
    public class UniverseVersionManager
    {
        private string universionFilesPath
        {
            get
            {
                return Path.Combine(Path.Combine(PathHelper.GetPersistantDataPath(), "universions"), environmentName);
            }
        }

        /// <summary>
        /// The metadata file sits in the same folder as the version files, so the cleanup loop has
        /// to skip it.
        /// </summary>
        private string universionMetaDataFilePath => Path.Combine(universionFilesPath, "universionMeta.data");

        private string GetFilename(string universeVersion)
        {
            return Path.Combine(universionFilesPath, universeVersion);
        }

        private readonly string builtInVersion;
        private readonly string environmentName;
        private readonly UniverseUpgradeVersions universeUpgradeVersions;

        public string BuiltInVersion => builtInVersion;

        public string GetLatestVersion()
        {
            // A download counts only while the app's built-in version is the one it was recorded
            // against. For example, built-in "5" with metadata from "5" to "7" gives "7"; after an
            // app update to built-in "6", the same metadata gives "6".
            if (universeUpgradeVersions.upgradesFrom == builtInVersion)
            {
                if (!string.IsNullOrEmpty(universeUpgradeVersions.upgradesTo))
                {
                    return universeUpgradeVersions.upgradesTo;
                }
            }

            return builtInVersion;
        }

        public UniverseVersionManager(string builtInVersion, string environmentName)
        {
            this.builtInVersion = builtInVersion;
            this.environmentName = environmentName;
            // The folder is created first because the metadata path lies inside it. The metadata
            // must be loaded before cleanup because GetLatestVersion reads it.
            Directory.CreateDirectory(universionFilesPath);
            universeUpgradeVersions = SaveLoad.LoadOrCreateJson<UniverseUpgradeVersions>(universionMetaDataFilePath);
            RemoveNonFreshVersions();
        }

        private void RemoveNonFreshVersions()
        {
            foreach (var file in Directory.GetFiles(universionFilesPath))
            {
                if (file != universionMetaDataFilePath)
                {
                    if (file != GetFilename(GetLatestVersion()))
                    {
                        SPLogger.LogDebug("Removing old universion file: " + file);
                        File.Delete(file);
                    }
                }
                
            }
        }

        public void SetUniverseForVersion(string universeVersion, string universe)
        {
            SaveLoad.SaveString(GetFilename(universeVersion), universe);
            universeUpgradeVersions.upgradesFrom = builtInVersion;
            // The previous version's file is not deleted here; it is removed the next time this
            // class is constructed.
            universeUpgradeVersions.upgradesTo = universeVersion;
            
            SaveLoad.SaveJson(universionMetaDataFilePath, universeUpgradeVersions);
        }

        public string GetLatestUniverse()
        {
            var latestVersion = GetLatestVersion();
            if (latestVersion == builtInVersion)
            {
                //meaning we don't have a universion file. and we should use fallback to built in server version.
                return "";
            }
            
            return SaveLoad.LoadOrGetDefaultString(GetFilename(latestVersion));
        }
    }
}
