// Stand-in for the Unity engine: the player loop. It keeps every live GameObject and MonoBehaviour and calls their
// messages in Unity's order (Awake and OnEnable when a component becomes active, Start before the first update,
// FixedUpdate/Update/LateUpdate each frame, OnDisable/OnDestroy), runs Invoke and coroutines, destroys objects at
// the end of the frame and loads scenes. The host drives it through EngineHost.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Engine
    {
        internal const int DontDestroyOnLoadScene = -1;

        private static readonly List<GameObject> s_Objects = new List<GameObject>();
        private static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
        private static readonly List<Object> s_PendingDestroy = new List<Object>();
        private static readonly List<KeyValuePair<float, Object>> s_TimedDestroy = new List<KeyValuePair<float, Object>>();
        private static readonly List<PendingInvoke> s_Invokes = new List<PendingInvoke>();
        private static readonly Dictionary<Type, Messages> s_Messages = new Dictionary<Type, Messages>();

        internal static bool s_InFrame;

        // How many script messages/coroutines are running (nested). Components added by what a scene holds (the
        // host's scene content, not scripts it wakes up) are filled with placeholders, as serialized scene data
        // would be; a component a script adds at run time has no serialized data, as in Unity.
        internal static int s_ScriptDepth;
        internal static int s_SceneContentDepth = -1;

        internal static bool InSceneContent { get { return s_SceneContentDepth == s_ScriptDepth; } }

        // Behaviours of a scene's content wake up (Awake, OnEnable) once the whole content is made and its fields set,
        // as a loaded scene's objects do.
        private static List<MonoBehaviour> s_DeferredWake;

        internal static void RunSceneContent(Action content)
        {
            int saved = s_SceneContentDepth;
            List<MonoBehaviour> savedDeferred = s_DeferredWake;
            var deferred = new List<MonoBehaviour>();
            s_SceneContentDepth = s_ScriptDepth;
            s_DeferredWake = deferred;
            try
            {
                content();
            }
            finally
            {
                s_SceneContentDepth = saved;
                s_DeferredWake = savedDeferred;
            }
            foreach (MonoBehaviour behaviour in deferred)
            {
                if (behaviour.m_GameObject.activeInHierarchy) Activate(behaviour);
            }
        }

        private struct PendingInvoke
        {
            public MonoBehaviour owner;
            public string method;
            public float time;
        }

        private sealed class Messages
        {
            public MethodInfo Awake, OnEnable, Start, FixedUpdate, Update, LateUpdate, OnDisable, OnDestroy;
            public MethodInfo OnApplicationFocus, OnApplicationPause, OnApplicationQuit;
        }

        internal static void Reset()
        {
            foreach (GameObject go in s_Objects.ToArray())
            {
                if (!go.m_Destroyed && (object)go.m_Transform.m_Parent == null) DestroyNow(go);
            }
            s_Objects.Clear();
            s_Behaviours.Clear();
            s_PendingDestroy.Clear();
            s_TimedDestroy.Clear();
            s_Invokes.Clear();
            Coroutines.Reset();
            s_InFrame = false;
            s_ScriptDepth = 0;
            s_SceneContentDepth = -1;
            s_DeferredWake = null;
        }

        internal static void Register(GameObject go)
        {
            go.m_Scene = go.m_IsAsset ? 0 : SceneManagement.SceneManager.SceneForNewObjects;
            s_Objects.Add(go);
        }

        internal static IEnumerable<GameObject> SceneObjects()
        {
            foreach (GameObject go in s_Objects.ToArray())
            {
                if (!go.m_Destroyed && !go.m_IsAsset) yield return go;
            }
        }

        // ---- messages ----

        private static Messages MessagesOf(Type type)
        {
            Messages messages;
            if (!s_Messages.TryGetValue(type, out messages))
            {
                messages = new Messages
                {
                    Awake = Find(type, "Awake"),
                    OnEnable = Find(type, "OnEnable"),
                    Start = Find(type, "Start"),
                    FixedUpdate = Find(type, "FixedUpdate"),
                    Update = Find(type, "Update"),
                    LateUpdate = Find(type, "LateUpdate"),
                    OnDisable = Find(type, "OnDisable"),
                    OnDestroy = Find(type, "OnDestroy"),
                    OnApplicationFocus = Find(type, "OnApplicationFocus", typeof(bool)),
                    OnApplicationPause = Find(type, "OnApplicationPause", typeof(bool)),
                    OnApplicationQuit = Find(type, "OnApplicationQuit"),
                };
                s_Messages[type] = messages;
            }
            return messages;
        }

        private static MethodInfo Find(Type type, string name, params Type[] parameters)
        {
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                MethodInfo method = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, parameters, null);
                if (method != null) return method;
            }
            return null;
        }

        private static object Call(MonoBehaviour behaviour, MethodInfo method, params object[] args)
        {
            if (method == null) return null;
            s_ScriptDepth++;
            try
            {
                return method.Invoke(behaviour, args.Length == 0 ? null : args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            finally
            {
                s_ScriptDepth--;
            }
            return null;
        }

        // ---- components and activation ----

        internal static Component AddComponent(GameObject go, Type type, bool fillPlaceholders)
        {
            // an object of a scene's content stands for an unwritten scene object, as a placeholder does
            if (fillPlaceholders) go.m_IsPlaceholder = true;
            return AddComponent(go, type, fillPlaceholders ? new List<Type>() : null);
        }

        internal static Component AddComponent(GameObject go, Type type, List<Type> placeholderChain)
        {
            if (type == null || !typeof(Component).IsAssignableFrom(type) || type.IsAbstract)
            {
                Debug.LogError("AddComponent asking for invalid type " + type);
                return null;
            }
            if (typeof(Transform).IsAssignableFrom(type)) return go.m_Transform;
            // No DisallowMultipleComponent check is made before adding, so a second such component
            // is added here, where Unity refuses it.
            foreach (RequireComponent require in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                foreach (Type required in new[] { require.m_Type0, require.m_Type1, require.m_Type2 })
                {
                    if (required != null && go.m_Components.Find(c => !c.m_Destroyed && required.IsInstanceOfType(c)) == null) AddComponent(go, required, placeholderChain);
                }
            }
            var component = (Component)Activator.CreateInstance(type, true);
            component.m_GameObject = go;
            go.m_Components.Add(component);
            var behaviour = component as MonoBehaviour;
            if ((object)behaviour != null)
            {
                s_Behaviours.Add(behaviour);
                if (placeholderChain != null) Placeholders.Fill(behaviour, placeholderChain);
                if (s_DeferredWake != null && InSceneContent) s_DeferredWake.Add(behaviour);
                else if (go.activeInHierarchy) Activate(behaviour);
            }
            return component;
        }

        // A component of an Instantiate copy: attached without lifecycle (the copy wakes up once it is placed).
        internal static Component AttachClone(GameObject clone, Component original)
        {
            var component = (Component)Activator.CreateInstance(original.GetType(), true);
            component.m_GameObject = clone;
            clone.m_Components.Add(component);
            var behaviour = component as MonoBehaviour;
            if ((object)behaviour != null) s_Behaviours.Add(behaviour);
            return component;
        }

        private static void Activate(MonoBehaviour behaviour)
        {
            if (behaviour.m_Destroyed) return;
            Messages messages = MessagesOf(behaviour.GetType());
            if (!behaviour.m_Awoken)
            {
                behaviour.m_Awoken = true;
                Call(behaviour, messages.Awake);
            }
            if (behaviour.m_Enabled && !behaviour.m_OnEnableCalled && !behaviour.m_Destroyed && behaviour.m_GameObject.activeInHierarchy)
            {
                behaviour.m_OnEnableCalled = true;
                Call(behaviour, messages.OnEnable);
            }
        }

        private static void Deactivate(MonoBehaviour behaviour)
        {
            if (!behaviour.m_OnEnableCalled) return;
            behaviour.m_OnEnableCalled = false;
            Call(behaviour, MessagesOf(behaviour.GetType()).OnDisable);
        }

        internal static void OnEnabledChanged(Behaviour behaviour)
        {
            var mono = behaviour as MonoBehaviour;
            if ((object)mono == null || mono.m_Destroyed || (object)mono.m_GameObject == null) return;
            if (!mono.m_GameObject.activeInHierarchy || !mono.m_Awoken) return;
            if (mono.m_Enabled) Activate(mono);
            else Deactivate(mono);
        }

        // Called after activeSelf or the parent of an object changed.
        internal static void OnActiveInHierarchyChanged(GameObject go, bool wasActive)
        {
            bool isActive = go.activeInHierarchy;
            if (wasActive == isActive) return;
            if (isActive) ActivateTree(go);
            else DeactivateTree(go);
        }

        internal static void ActivateTree(GameObject go)
        {
            if (go.m_Destroyed || !go.m_ActiveSelf) return;
            foreach (Component component in go.m_Components.ToArray())
            {
                var behaviour = component as MonoBehaviour;
                if ((object)behaviour != null && !behaviour.m_Destroyed && go.activeInHierarchy) Activate(behaviour);
            }
            foreach (Transform child in go.m_Transform.m_Children.ToArray())
            {
                if (go.activeInHierarchy) ActivateTree(child.m_GameObject);
            }
        }

        private static void DeactivateTree(GameObject go)
        {
            foreach (Component component in go.m_Components.ToArray())
            {
                var behaviour = component as MonoBehaviour;
                if ((object)behaviour != null) Deactivate(behaviour);
            }
            Coroutines.StopAllOn(go);
            foreach (Transform child in go.m_Transform.m_Children.ToArray())
            {
                if (child.m_GameObject.m_ActiveSelf) DeactivateTree(child.m_GameObject);
            }
        }

        internal static void MarkDontDestroyOnLoad(GameObject go)
        {
            if (go.m_IsAsset) return;
            // A child object hands its whole root tree to DontDestroyOnLoad here, where Unity
            // instead logs a warning that DontDestroyOnLoad works only for root objects.
            Transform root = go.m_Transform;
            while ((object)root.m_Parent != null) root = root.m_Parent;
            SetScene(root.m_GameObject, DontDestroyOnLoadScene);
        }

        internal static void SetScene(GameObject go, int scene)
        {
            go.m_Scene = scene;
            foreach (Transform child in go.m_Transform.m_Children) SetScene(child.m_GameObject, scene);
        }

        // ---- destruction ----

        internal static void ScheduleDestroy(Object obj, float delay)
        {
            if (delay > 0f) s_TimedDestroy.Add(new KeyValuePair<float, Object>(Time.time + delay, obj));
            else if (!s_PendingDestroy.Contains(obj)) s_PendingDestroy.Add(obj);
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.m_Destroyed) return;
            var go = obj as GameObject;
            if ((object)go != null)
            {
                if (go.activeInHierarchy) DeactivateTree(go);
                Transform parent = go.m_Transform.m_Parent;
                DestroyTree(go);
                if ((object)parent != null) parent.m_Children.Remove(go.m_Transform);
                go.m_Transform.m_Parent = null;
                return;
            }
            var component = obj as Component;
            if ((object)component != null)
            {
                if (component is Transform)
                {
                    Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
                    return;
                }
                var behaviour = component as MonoBehaviour;
                if ((object)behaviour != null)
                {
                    Deactivate(behaviour);
                    if (behaviour.m_Awoken) Call(behaviour, MessagesOf(behaviour.GetType()).OnDestroy);
                    Coroutines.StopAll(behaviour);
                    CancelInvokes(behaviour);
                    s_Behaviours.Remove(behaviour);
                }
                component.m_Destroyed = true;
                if ((object)component.m_GameObject != null) component.m_GameObject.m_Components.Remove(component);
                return;
            }
            obj.m_Destroyed = true;
        }

        private static void DestroyTree(GameObject go)
        {
            foreach (Transform child in go.m_Transform.m_Children.ToArray()) DestroyTree(child.m_GameObject);
            foreach (Component component in go.m_Components.ToArray())
            {
                var behaviour = component as MonoBehaviour;
                if ((object)behaviour != null)
                {
                    if (behaviour.m_Awoken && !behaviour.m_Destroyed) Call(behaviour, MessagesOf(behaviour.GetType()).OnDestroy);
                    Coroutines.StopAll(behaviour);
                    CancelInvokes(behaviour);
                    s_Behaviours.Remove(behaviour);
                }
            }
            foreach (Component component in go.m_Components) component.m_Destroyed = true;
            go.m_Destroyed = true;
            s_Objects.Remove(go);
        }

        private static void ProcessDestroys()
        {
            for (int i = s_TimedDestroy.Count - 1; i >= 0; i--)
            {
                if (s_TimedDestroy[i].Key <= Time.time)
                {
                    if (!s_PendingDestroy.Contains(s_TimedDestroy[i].Value)) s_PendingDestroy.Add(s_TimedDestroy[i].Value);
                    s_TimedDestroy.RemoveAt(i);
                }
            }
            while (s_PendingDestroy.Count > 0)
            {
                Object[] batch = s_PendingDestroy.ToArray();
                s_PendingDestroy.Clear();
                foreach (Object obj in batch) DestroyNow(obj);
            }
        }

        // ---- Invoke ----

        internal static void ScheduleInvoke(MonoBehaviour owner, string method, float delay)
        {
            s_Invokes.Add(new PendingInvoke { owner = owner, method = method, time = Time.time + delay });
        }

        private static void CancelInvokes(MonoBehaviour owner)
        {
            s_Invokes.RemoveAll(p => p.owner == (object)owner);
        }

        private static void RunInvokes()
        {
            foreach (PendingInvoke invoke in s_Invokes.ToArray())
            {
                if (invoke.time > Time.time) continue;
                s_Invokes.Remove(invoke);
                if (invoke.owner.m_Destroyed) continue;
                MethodInfo method = invoke.owner.FindMethod(invoke.method);
                if (method == null)
                {
                    Debug.LogError("Trying to Invoke method: " + invoke.owner.GetType().Name + "." + invoke.method + " couldn't be called.");
                    continue;
                }
                Call(invoke.owner, method);
            }
        }

        // ---- the frame ----

        private static void RunStarts()
        {
            // Behaviours are called in the order they were added to s_Behaviours;
            // DefaultExecutionOrder and the project's script execution order, which Unity honours,
            // play no part here.
            foreach (MonoBehaviour behaviour in s_Behaviours.ToArray())
            {
                if (behaviour.m_Started || !behaviour.m_Awoken || !behaviour.isActiveAndEnabled) continue;
                behaviour.m_Started = true;
                object result = Call(behaviour, MessagesOf(behaviour.GetType()).Start);
                var routine = result as System.Collections.IEnumerator;
                if (routine != null) behaviour.StartCoroutine(routine);
            }
        }

        private static void RunUpdates(Func<Messages, MethodInfo> select)
        {
            foreach (MonoBehaviour behaviour in s_Behaviours.ToArray())
            {
                if (!behaviour.m_Started || !behaviour.isActiveAndEnabled) continue;
                MethodInfo method = select(MessagesOf(behaviour.GetType()));
                if (method != null) Call(behaviour, method);
            }
        }

        internal static void RunFrame(float frameTime)
        {
            s_InFrame = true;
            try
            {
                SceneManagement.SceneManager.ProcessLoads();
                Time.s_FrameCount++;
                Time.s_UnscaledDeltaTime = frameTime;
                Time.s_UnscaledTime += frameTime;
                // The frame time is used as given, with no Time.maximumDeltaTime cap as in Unity,
                // so one long frame gives a large deltaTime and runs as many fixed steps as fit
                // into it.
                Time.s_DeltaTime = frameTime * Time.timeScale;
                Time.s_Time += Time.s_DeltaTime;
                Input.BeginFrame();

                RunStarts();
                while (Time.s_FixedTime + Time.fixedDeltaTime <= Time.s_Time + 1E-5f)
                {
                    Time.s_FixedTime += Time.fixedDeltaTime;
                    Time.s_InFixedStep = true;
                    try
                    {
                        RunUpdates(m => m.FixedUpdate);
                        Coroutines.Pump(Coroutine.Wait.FixedUpdate);
                    }
                    finally
                    {
                        Time.s_InFixedStep = false;
                    }
                    RunStarts();
                }

                RunUpdates(m => m.Update);
                RunInvokes();
                Coroutines.Pump(Coroutine.Wait.NextFrame);
                RunUpdates(m => m.LateUpdate);
                Coroutines.Pump(Coroutine.Wait.EndOfFrame);
                ProcessDestroys();
                SceneManagement.SceneManager.ProcessLoads();
                Input.EndFrame();
            }
            finally
            {
                s_InFrame = false;
            }
        }

        // Destroys the objects of every scene except the DontDestroyOnLoad ones (a single-mode scene load).
        internal static void UnloadSceneObjects()
        {
            foreach (GameObject go in s_Objects.ToArray())
            {
                if (go.m_Destroyed || go.m_IsAsset || (object)go.m_Transform.m_Parent != null) continue;
                if (go.m_Scene == DontDestroyOnLoadScene) continue;
                DestroyNow(go);
            }
        }

        internal static void SendApplicationMessage(string message, bool value)
        {
            foreach (MonoBehaviour behaviour in s_Behaviours.ToArray())
            {
                if (!behaviour.isActiveAndEnabled) continue;
                Messages messages = MessagesOf(behaviour.GetType());
                if (message == "OnApplicationFocus") Call(behaviour, messages.OnApplicationFocus, value);
                else if (message == "OnApplicationPause") Call(behaviour, messages.OnApplicationPause, value);
                else if (message == "OnApplicationQuit") Call(behaviour, messages.OnApplicationQuit);
            }
        }
    }
}
