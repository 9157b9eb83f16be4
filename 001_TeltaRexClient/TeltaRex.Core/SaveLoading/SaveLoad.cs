using System.IO;
using Newtonsoft.Json;

namespace TeltaRex.Core.SaveLoading
{
    /// <summary>
    /// Reads and writes JSON and text files. A relative file name is taken under the persistent
    /// data folder; an absolute path is used as it is. Folders are created on save.
    /// </summary>
    public static class SaveLoad
    {
        private static string GetPath(string filename)
        {
            return Path.Combine(PathHelper.GetPersistantDataPath(), filename);
        }

        public static void SaveString(string filename, string text)
        {
            string path = GetPath(filename);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, text);
        }

        /// <summary>
        /// The default value is returned when the file does not exist.
        /// </summary>
        public static string LoadOrGetDefaultString(string filename, string defaultValue = null)
        {
            string path = GetPath(filename);
            return File.Exists(path) ? File.ReadAllText(path) : defaultValue;
        }

        public static void SaveJson(string filename, object data)
        {
            SaveString(filename, JsonConvert.SerializeObject(data, Formatting.Indented));
        }

        public static T LoadOrCreateJson<T>(string filename) where T : new()
        {
            bool isNew;
            return LoadOrCreateJson<T>(filename, out isNew);
        }

        /// <summary>
        /// A missing file, or one that holds JSON null, gives a new T and isNew true. The new
        /// object is not saved here.
        /// </summary>
        public static T LoadOrCreateJson<T>(string filename, out bool isNew) where T : new()
        {
            string json = LoadOrGetDefaultString(filename);
            T data = json == null ? default(T) : JsonConvert.DeserializeObject<T>(json);
            isNew = data == null;
            return isNew ? new T() : data;
        }

        /// <summary>
        /// Fills the given object from the file, leaving members the file does not hold as they
        /// are. A missing file leaves the object untouched.
        /// </summary>
        public static void LoadJson<T>(string filename, ref T data)
        {
            string json = LoadOrGetDefaultString(filename);
            if (json != null)
            {
                JsonConvert.PopulateObject(json, data);
            }
        }
    }
}
