// Stand-in for the Unity engine (UnityEngine.Resources, UnityEngine.TextAsset): assets are files in the "Resources"
// folder next to the running program. Load<T>(path) reads Resources/<path>.json with Newtonsoft.Json into a new T
// (ScriptableObjects through ScriptableObject.CreateInstance; shared objects use $id/$ref, subclasses $type), then
// gives its unset scene/prefab references placeholders. A prefab that the file describes (an object written for a
// GameObject or component field) is a prefab-like object with the fields the file sets. A TextAsset is the raw file.
using System;
using System.IO;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        [NonSerialized] private byte[] m_Bytes = new byte[0];

        public TextAsset()
        {
        }

        internal TextAsset(byte[] bytes)
        {
            m_Bytes = bytes;
        }

        public byte[] bytes { get { return m_Bytes; } }

        public string text { get { return System.Text.Encoding.UTF8.GetString(m_Bytes); } }
    }

    public static class Resources
    {
        private static string Folder { get { return Path.Combine(AppContext.BaseDirectory, "Resources"); } }

        public static Object Load(string path)
        {
            return Load(path, typeof(Object));
        }

        public static T Load<T>(string path) where T : Object
        {
            return (T)Load(path, typeof(T));
        }

        public static Object Load(string path, Type systemTypeInstance)
        {
            if (systemTypeInstance == typeof(Object) || systemTypeInstance == typeof(TextAsset))
            {
                string file = FindFile(path);
                if (file == null) return null;
                var textAsset = new TextAsset(File.ReadAllBytes(file));
                textAsset.name = Path.GetFileName(path);
                return textAsset;
            }
            string jsonFile = Path.Combine(Folder, path + ".json");
            if (!File.Exists(jsonFile)) return null;
            var settings = new JsonSerializerSettings
            {
                PreserveReferencesHandling = PreserveReferencesHandling.Objects,
                TypeNameHandling = TypeNameHandling.Auto,
                ConstructorHandling = ConstructorHandling.AllowNonPublicDefaultConstructor,
                ContractResolver = new UnityContractResolver(),
            };
            var described = new System.Collections.Generic.List<Component>();
            Placeholders.s_Described = described;
            Object asset;
            try
            {
                asset = (Object)JsonConvert.DeserializeObject(File.ReadAllText(jsonFile), systemTypeInstance, settings);
            }
            finally
            {
                Placeholders.s_Described = null;
            }
            if ((object)asset == null) return null;
            if (string.IsNullOrEmpty(asset.name)) asset.name = Path.GetFileName(path);
            Placeholders.FillAsset(asset);
            Placeholders.FillDescribed(described);
            return asset;
        }

        // Resources/<path> itself, or Resources/<path>.<any extension>.
        private static string FindFile(string path)
        {
            string exact = Path.Combine(Folder, path);
            if (File.Exists(exact)) return exact;
            string directory = Path.GetDirectoryName(exact);
            if (!Directory.Exists(directory)) return null;
            string[] matches = Directory.GetFiles(directory, Path.GetFileName(exact) + ".*");
            Array.Sort(matches, StringComparer.Ordinal);
            return matches.Length > 0 ? matches[0] : null;
        }

        // Unity's serialized fields ([SerializeField] private ones too) besides Json.NET's usual members;
        // ScriptableObjects are made through ScriptableObject.CreateInstance.
        private sealed class UnityContractResolver : DefaultContractResolver
        {
            // A Transform (which lists its children) is read as an object, as the other components are.
            protected override JsonContract CreateContract(Type objectType)
            {
                if (typeof(Component).IsAssignableFrom(objectType)) return CreateObjectContract(objectType);
                return base.CreateContract(objectType);
            }

            protected override JsonObjectContract CreateObjectContract(Type objectType)
            {
                JsonObjectContract contract = base.CreateObjectContract(objectType);
                if (typeof(ScriptableObject).IsAssignableFrom(objectType) && !objectType.IsAbstract)
                {
                    contract.DefaultCreator = () => ScriptableObject.CreateInstance(objectType);
                }
                else if ((objectType == typeof(GameObject) || typeof(Component).IsAssignableFrom(objectType)) && !objectType.IsAbstract)
                {
                    contract.DefaultCreator = () => Placeholders.Described(objectType);
                }
                return contract;
            }

            protected override System.Collections.Generic.List<MemberInfo> GetSerializableMembers(Type objectType)
            {
                System.Collections.Generic.List<MemberInfo> members = base.GetSerializableMembers(objectType);
                foreach (FieldInfo field in FieldRules.SerializedFields(objectType))
                {
                    if (!field.IsPublic && !members.Contains(field)) members.Add(field);
                }
                return members;
            }

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                JsonProperty property = base.CreateProperty(member, memberSerialization);
                var field = member as FieldInfo;
                if (field != null && !field.IsPublic && field.IsDefined(typeof(SerializeField), true))
                {
                    property.Readable = true;
                    property.Writable = true;
                }
                return property;
            }
        }
    }
}
