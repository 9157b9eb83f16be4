// Stand-in for the Unity engine (UnityEngine.Events.UnityAction, UnityEvent): events whose listeners are invoked in
// the order they were added. Only runtime listeners exist (no inspector-made ones), so an Instantiate copy starts
// with none, as in Unity.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    [Serializable]
    public abstract class UnityEventBase
    {
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        [NonSerialized] private List<UnityAction> m_Listeners = new List<UnityAction>();

        public void AddListener(UnityAction call) { Listeners.Add(call); }
        public void RemoveAllListeners() { Listeners.Clear(); }

        public void Invoke()
        {
            foreach (UnityAction listener in Listeners.ToArray()) listener();
        }

        private List<UnityAction> Listeners
        {
            get { return m_Listeners ?? (m_Listeners = new List<UnityAction>()); }
        }
    }

    [Serializable]
    public abstract class UnityEvent<T0> : UnityEventBase
    {
        [NonSerialized] private List<UnityAction<T0>> m_Listeners = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call) { Listeners.Add(call); }
        public void RemoveAllListeners() { Listeners.Clear(); }

        public void Invoke(T0 arg0)
        {
            foreach (UnityAction<T0> listener in Listeners.ToArray()) listener(arg0);
        }

        private List<UnityAction<T0>> Listeners
        {
            get { return m_Listeners ?? (m_Listeners = new List<UnityAction<T0>>()); }
        }
    }
}
