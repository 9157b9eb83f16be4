// Stand-in for the Unity engine (UnityEngine.Component, UnityEngine.Behaviour): a part attached to a GameObject;
// Behaviours can be enabled and disabled.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Component : Object
    {
        [NonSerialized] internal GameObject m_GameObject;

        public GameObject gameObject { get { return m_GameObject; } }

        public Transform transform { get { return (object)m_GameObject != null ? m_GameObject.m_Transform : null; } }

        // The children and the other components of this component's object, as a data file describing a prefab lists
        // them (see GameObject).
        [Newtonsoft.Json.JsonProperty("children", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        private List<Object> DescribedChildren
        {
            // Reading this gives null and writing it fills the owning GameObject, so the pair only
            // carries a prefab's data file into the object; Unity's Component has no such member.
            get { return null; }
            set { m_GameObject.DescribedChildren = value; }
        }

        [Newtonsoft.Json.JsonProperty("components", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        private List<Component> DescribedComponents
        {
            get { return null; }
            set { m_GameObject.DescribedComponents = value; }
        }

        public T GetComponent<T>() { return m_GameObject.GetComponent<T>(); }
        public T[] GetComponents<T>() { return m_GameObject.GetComponents<T>(); }
        public T GetComponentInChildren<T>() { return m_GameObject.GetComponentInChildren<T>(false); }
        public T GetComponentInChildren<T>(bool includeInactive) { return m_GameObject.GetComponentInChildren<T>(includeInactive); }
        public Component GetComponentInChildren(Type type) { return m_GameObject.GetComponentInChildren(type, false); }
        public T[] GetComponentsInChildren<T>() { return m_GameObject.GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return m_GameObject.GetComponentsInChildren<T>(includeInactive); }
    }

    public class Behaviour : Component
    {
        [NonSerialized] internal bool m_Enabled = true;

        public bool enabled
        {
            get { return m_Enabled; }
            set
            {
                if (m_Enabled == value) return;
                m_Enabled = value;
                Engine.OnEnabledChanged(this);
            }
        }

        public bool isActiveAndEnabled
        {
            get { return m_Enabled && !m_Destroyed && (object)m_GameObject != null && m_GameObject.activeInHierarchy; }
        }
    }
}
