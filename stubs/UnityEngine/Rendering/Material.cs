// Stand-in for the Unity engine (UnityEngine.Material, Shader, MaterialPropertyBlock, RenderSettings): materials and
// shader properties keep the values set on them; nothing is rendered.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Shader : Object
    {
        private static readonly Dictionary<string, int> s_PropertyIds = new Dictionary<string, int>();
        private static readonly Dictionary<int, object> s_Globals = new Dictionary<int, object>();
        private static readonly Dictionary<string, Shader> s_Shaders = new Dictionary<string, Shader>();

        internal Shader() { }

        // The shader of that name (the stand-in has every shader the code names).
        public static Shader Find(string name)
        {
            Shader shader;
            if (!s_Shaders.TryGetValue(name, out shader))
            {
                // An unknown name yields a new shader here, where Unity's Shader.Find returns
                // null.
                shader = new Shader { name = name };
                s_Shaders[name] = shader;
            }
            return shader;
        }

        public static int PropertyToID(string name)
        {
            lock (s_PropertyIds)
            {
                int id;
                if (!s_PropertyIds.TryGetValue(name, out id))
                {
                    id = s_PropertyIds.Count + 1;
                    s_PropertyIds[name] = id;
                }
                return id;
            }
        }

        public static void SetGlobalColor(string name, Color value) { s_Globals[PropertyToID(name)] = value; }
        public static void SetGlobalColor(int nameID, Color value) { s_Globals[nameID] = value; }
        public static void SetGlobalFloat(string name, float value) { s_Globals[PropertyToID(name)] = value; }
        public static void SetGlobalFloat(int nameID, float value) { s_Globals[nameID] = value; }
    }

    public class Material : Object
    {
        private static readonly int ColorId = Shader.PropertyToID("_Color");

        [NonSerialized] private Dictionary<int, object> m_Properties = new Dictionary<int, object>();
        private Shader m_Shader;

        internal Material() { }

        public Material(Shader shader)
        {
            m_Shader = shader;
        }

        public Material(Material source)
        {
            m_Shader = source.m_Shader;
            m_Properties = new Dictionary<int, object>(source.m_Properties);
            name = source.name;
        }

        internal override Object CloneAsset()
        {
            var clone = (Material)base.CloneAsset();
            clone.m_Properties = new Dictionary<int, object>(m_Properties);
            return clone;
        }

        public Shader shader
        {
            get { return m_Shader; }
            set { m_Shader = value; }
        }

        public Color color
        {
            get { return GetColor(ColorId); }
            set { SetColor(ColorId, value); }
        }

        private T Get<T>(int nameID, T fallback)
        {
            object value;
            return m_Properties.TryGetValue(nameID, out value) && value is T ? (T)value : fallback;
        }

        public Color GetColor(string name) { return GetColor(Shader.PropertyToID(name)); }
        public Color GetColor(int nameID) { return Get(nameID, new Color(0f, 0f, 0f, 0f)); }
        public float GetFloat(string name) { return GetFloat(Shader.PropertyToID(name)); }
        public float GetFloat(int nameID) { return Get(nameID, 0f); }

        public void SetColor(string name, Color value) { SetColor(Shader.PropertyToID(name), value); }
        public void SetColor(int nameID, Color value) { m_Properties[nameID] = value; }
        public void SetFloat(string name, float value) { SetFloat(Shader.PropertyToID(name), value); }
        public void SetFloat(int nameID, float value) { m_Properties[nameID] = value; }
        public void SetVector(string name, Vector4 value) { SetVector(Shader.PropertyToID(name), value); }
        public void SetVector(int nameID, Vector4 value) { m_Properties[nameID] = value; }
        public void SetMatrix(string name, Matrix4x4 value) { SetMatrix(Shader.PropertyToID(name), value); }
        public void SetMatrix(int nameID, Matrix4x4 value) { m_Properties[nameID] = value; }
    }

    public sealed class MaterialPropertyBlock
    {
        private readonly Dictionary<int, object> m_Properties = new Dictionary<int, object>();

        public void Clear() { m_Properties.Clear(); }

        public void SetColor(string name, Color value) { SetColor(Shader.PropertyToID(name), value); }
        public void SetColor(int nameID, Color value) { m_Properties[nameID] = value; }

        internal void CopyFrom(MaterialPropertyBlock other)
        {
            m_Properties.Clear();
            foreach (KeyValuePair<int, object> pair in other.m_Properties) m_Properties[pair.Key] = pair.Value;
        }
    }

    public static class RenderSettings
    {
        private static Color s_FogColor = new Color(0.5f, 0.5f, 0.5f, 1f);
        private static float s_FogStartDistance;
        private static float s_FogEndDistance = 300f;

        public static Color fogColor { get { return s_FogColor; } set { s_FogColor = value; } }
        public static float fogStartDistance { get { return s_FogStartDistance; } set { s_FogStartDistance = value; } }
        public static float fogEndDistance { get { return s_FogEndDistance; } set { s_FogEndDistance = value; } }
    }
}
