// Stand-in for the Unity engine (UnityEngine.GameObject): holds components and a Transform, has active state,
// layer, tag, and finds objects by name. A data file describing a prefab may list its children
// and its components.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        [NonSerialized] internal string m_Name;
        [NonSerialized] internal readonly List<Component> m_Components = new List<Component>();
        [NonSerialized] internal readonly RectTransform m_Transform;
        [NonSerialized] internal bool m_ActiveSelf = true;
        // A prefab-like object: it lives outside every scene and gets no lifecycle until it is instantiated.
        [NonSerialized] internal bool m_IsAsset;
        [NonSerialized] internal int m_Scene;
        // A blank placeholder for an unwritten prefab or scene object (see Placeholders), or a copy of one.
        [NonSerialized] internal bool m_IsPlaceholder;
        [NonSerialized] private int m_Layer;
        [NonSerialized] private string m_Tag = "Untagged";

        public GameObject() : this("New Game Object") { }

        public GameObject(string name) : this(name, false) { }

        internal GameObject(string name, bool asset)
        {
            m_Name = name;
            m_IsAsset = asset;
            m_Transform = new RectTransform();
            m_Transform.m_GameObject = this;
            m_Components.Add(m_Transform);
            Engine.Register(this);
        }

        public Transform transform { get { return m_Transform; } }

        public GameObject gameObject { get { return this; } }

        public bool activeSelf { get { return m_ActiveSelf; } }

        public bool activeInHierarchy
        {
            get
            {
                if (m_IsAsset || m_Destroyed) return false;
                for (Transform t = m_Transform; t != null; t = t.m_Parent)
                {
                    if (!t.m_GameObject.m_ActiveSelf) return false;
                }
                return true;
            }
        }

        public int layer
        {
            get { return m_Layer; }
            set { m_Layer = value; }
        }

        public string tag
        {
            get { return m_Tag; }
            set { m_Tag = value; }
        }

        // A data file describing a prefab may list the objects under it, each written as a GameObject or as the
        // component it carries (e.g. "children": [{"$type": "UnityEngine.UI.Text, UnityEngine"}]); a described
        // component lists its object's.
        [Newtonsoft.Json.JsonProperty("children", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        internal List<Object> DescribedChildren
        {
            get { return null; }
            set
            {
                foreach (Object child in value)
                {
                    var go = child as GameObject;
                    ((object)go != null ? go.m_Transform : ((Component)child).transform).SetParent(m_Transform, false);
                }
            }
        }

        // ...and the other components on it, each written as that component ({"$type": "...", and the fields it sets}).
        [Newtonsoft.Json.JsonProperty("components", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        internal List<Component> DescribedComponents
        {
            get { return null; }
            set
            {
                foreach (Component component in value)
                {
                    // read onto a prefab-like object of its own: the component and what lies under it move here
                    GameObject read = component.m_GameObject;
                    read.m_Components.Remove(component);
                    component.m_GameObject = this;
                    m_Components.Add(component);
                    foreach (Transform child in read.m_Transform.m_Children.ToArray()) child.SetParent(m_Transform, false);
                    Engine.DestroyNow(read);
                }
            }
        }

        public void SetActive(bool value)
        {
            if (m_ActiveSelf == value || m_Destroyed) return;
            bool wasActive = activeInHierarchy;
            m_ActiveSelf = value;
            Engine.OnActiveInHierarchyChanged(this, wasActive);
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type componentType)
        {
            return Engine.AddComponent(this, componentType, Engine.InSceneContent);
        }

        public T GetComponent<T>()
        {
            return (T)(object)GetComponent(typeof(T));
        }

        public Component GetComponent(Type type)
        {
            Component found = FindComponent(type);
            if (found == null && m_IsPlaceholder) found = Placeholders.BlankPart(this, type);
            return found;
        }

        private Component FindComponent(Type type)
        {
            foreach (Component component in m_Components)
            {
                if (!component.m_Destroyed && type.IsInstanceOfType(component)) return component;
            }
            return null;
        }

        public T[] GetComponents<T>()
        {
            var result = new List<T>();
            CollectComponents(typeof(T), result);
            return result.ToArray();
        }

        public T GetComponentInChildren<T>()
        {
            return GetComponentInChildren<T>(false);
        }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            return (T)(object)GetComponentInChildren(typeof(T), includeInactive);
        }

        public Component GetComponentInChildren(Type type)
        {
            return GetComponentInChildren(type, false);
        }

        public Component GetComponentInChildren(Type type, bool includeInactive)
        {
            Component found = FindInChildren(type, includeInactive);
            if (found == null && m_IsPlaceholder && (includeInactive || activeInHierarchy)) found = Placeholders.BlankPart(this, type);
            return found;
        }

        private Component FindInChildren(Type type, bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy) return null;
            Component own = FindComponent(type);
            if (own != null) return own;
            foreach (Transform child in m_Transform.m_Children)
            {
                Component found = child.m_GameObject.FindInChildren(type, includeInactive);
                if (found != null) return found;
            }
            return null;
        }

        public T[] GetComponentsInChildren<T>()
        {
            return GetComponentsInChildren<T>(false);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var result = new List<T>();
            CollectInChildren(typeof(T), includeInactive, result);
            // a placeholder asked for engine parts it lacks (a renderer, say) gets one, as the object it stands for had
            if (result.Count == 0 && m_IsPlaceholder && (includeInactive || activeInHierarchy) && typeof(T).Assembly == FieldRules.EngineAssembly)
            {
                Component part = Placeholders.BlankPart(this, typeof(T));
                if (part != null) result.Add((T)(object)part);
            }
            return result.ToArray();
        }


        internal void CollectComponents<T>(Type type, List<T> result)
        {
            foreach (Component component in m_Components)
            {
                if (!component.m_Destroyed && type.IsInstanceOfType(component)) result.Add((T)(object)component);
            }
        }

        internal void CollectInChildren<T>(Type type, bool includeInactive, List<T> result)
        {
            if (!includeInactive && !activeInHierarchy) return;
            CollectComponents(type, result);
            foreach (Transform child in m_Transform.m_Children)
            {
                child.m_GameObject.CollectInChildren(type, includeInactive, result);
            }
        }

        // Finds an active object in the loaded scenes by name, or by a "parent/child" path.
        public static GameObject Find(string name)
        {
            if (name == null) return null;
            bool rooted = name.StartsWith("/", StringComparison.Ordinal);
            string[] parts = name.TrimStart('/').Split('/');
            foreach (GameObject go in Engine.SceneObjects())
            {
                if (!go.activeInHierarchy) continue;
                Transform t = go.m_Transform;
                int i = parts.Length - 1;
                while (i >= 0 && t != null && t.m_GameObject.m_Name == parts[i])
                {
                    t = t.m_Parent;
                    i--;
                }
                if (i < 0 && (!rooted || t == null)) return go;
            }
            return null;
        }
    }
}
