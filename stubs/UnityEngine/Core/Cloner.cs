// Stand-in for the Unity engine: Instantiate. A GameObject (or a component's GameObject) is cloned with its whole
// hierarchy: each component's serialized fields are copied (serializable classes, arrays and lists by value), and
// references to objects inside the hierarchy point at their clones; then Awake/OnEnable run on the active clones.
// Other objects (ScriptableObjects, materials, ...) are copied field by field.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Cloner
    {
        private sealed class ReferenceComparer : IEqualityComparer<Object>
        {
            public bool Equals(Object x, Object y) { return ReferenceEquals(x, y); }
            public int GetHashCode(Object obj) { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(obj); }
        }

        internal static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace, Vector3 position, Quaternion rotation, bool setPositionAndRotation)
        {
            if ((object)original == null || original.m_Destroyed)
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            var go = original as GameObject;
            var component = original as Component;
            if ((object)go == null && (object)component == null)
            {
                return CloneAsset(original);
            }
            GameObject source = (object)go != null ? go : component.m_GameObject;
            var map = new Dictionary<Object, Object>(new ReferenceComparer());
            GameObject clone = CloneTree(source, map);
            clone.m_Name = source.m_Name + "(Clone)";
            foreach (KeyValuePair<Object, Object> pair in map)
            {
                if (pair.Key is Component && !(pair.Key is Transform)) CopyFields(pair.Key, pair.Value, map, 0);
            }

            Transform cloneTransform = clone.m_Transform;
            if ((object)parent != null && !parent.m_Destroyed)
            {
                Vector3 worldPosition = source.m_Transform.position;
                Quaternion worldRotation = source.m_Transform.rotation;
                cloneTransform.m_Parent = parent;
                parent.m_Children.Add(cloneTransform);
                if (instantiateInWorldSpace)
                {
                    cloneTransform.position = worldPosition;
                    cloneTransform.rotation = worldRotation;
                }
            }
            if (setPositionAndRotation)
            {
                cloneTransform.position = position;
                cloneTransform.rotation = rotation;
            }

            // the clone joins the scene of its parent (or the active scene) and comes alive
            bool asset = (object)parent != null && parent.m_GameObject.m_IsAsset;
            int scene = (object)parent != null ? parent.m_GameObject.m_Scene : SceneManagement.SceneManager.SceneForNewObjects;
            SetAssetAndScene(clone, asset, asset ? 0 : scene);
            if (clone.activeInHierarchy) Engine.ActivateTree(clone);

            return (object)go != null ? (Object)clone : map[component];
        }

        private static void SetAssetAndScene(GameObject go, bool asset, int scene)
        {
            go.m_IsAsset = asset;
            go.m_Scene = scene;
            foreach (Transform child in go.m_Transform.m_Children) SetAssetAndScene(child.m_GameObject, asset, scene);
        }

        // Builds the copy of the tree with no lifecycle yet (it is an asset until it is placed).
        private static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
        {
            var clone = new GameObject(source.m_Name, true);
            clone.m_ActiveSelf = source.m_ActiveSelf;
            clone.m_IsPlaceholder = source.m_IsPlaceholder;
            clone.layer = source.layer;
            clone.tag = source.tag;
            map[source] = clone;
            map[source.m_Transform] = clone.m_Transform;
            clone.m_Transform.CopyFrom(source.m_Transform);
            foreach (Component component in source.m_Components)
            {
                if (component is Transform || component.m_Destroyed) continue;
                map[component] = Engine.AttachClone(clone, component);
            }
            foreach (Transform child in source.m_Transform.m_Children)
            {
                if (child.m_Destroyed) continue;
                GameObject childClone = CloneTree(child.m_GameObject, map);
                childClone.m_Transform.m_Parent = clone.m_Transform;
                clone.m_Transform.m_Children.Add(childClone.m_Transform);
            }
            return clone;
        }

        private static Object CloneAsset(Object original)
        {
            Object clone;
            if (original is ScriptableObject)
            {
                clone = ScriptableObject.CreateInstance(original.GetType());
                CopyFields(original, clone, null, 0);
            }
            else
            {
                clone = original.CloneAsset();
            }
            clone.name = original.name + "(Clone)";
            return clone;
        }

        // Copies the fields Unity serializes (all but [NonSerialized] ones for the engine's own types).
        internal static void CopyFields(object source, object target, Dictionary<Object, Object> map, int depth)
        {
            Type type = source.GetType();
            for (Type t = type; t != null && t != typeof(object) && t != typeof(Object) && t != typeof(Component)
                 && t != typeof(Behaviour) && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject); t = t.BaseType)
            {
                if (t.Assembly != FieldRules.EngineAssembly) continue;
                foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (field.IsNotSerialized || field.IsInitOnly) continue;
                    object value;
                    if (CloneValue(field.GetValue(source), map, depth, out value)) field.SetValue(target, value);
                }
            }
            foreach (FieldInfo field in FieldRules.SerializedFields(type))
            {
                object value;
                if (CloneValue(field.GetValue(source), map, depth, out value)) field.SetValue(target, value);
            }
            var behaviour = source as Behaviour;
            if ((object)behaviour != null) ((Behaviour)target).m_Enabled = behaviour.m_Enabled;
        }

        private static bool CloneValue(object value, Dictionary<Object, Object> map, int depth, out object result)
        {
            result = value;
            if (value == null) return true;
            var obj = value as Object;
            if ((object)obj != null)
            {
                Object mapped;
                if (map != null && map.TryGetValue(obj, out mapped)) result = mapped;
                return true;
            }
            Type type = value.GetType();
            // Any struct is copied whole, even one without [Serializable]. Object references
            // inside it still point at the originals rather than at their clones. Unity copies
            // only serializable structs, field by field, and remaps references inside them.
            if (type.IsPrimitive || type.IsEnum || type.IsValueType || value is string) return true;
            if (depth > 10) return false;
            var array = value as Array;
            if (array != null)
            {
                Array copy = Array.CreateInstance(type.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++)
                {
                    object element;
                    if (CloneValue(array.GetValue(i), map, depth + 1, out element)) copy.SetValue(element, i);
                }
                result = copy;
                return true;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)value;
                var copy = (IList)Activator.CreateInstance(type);
                foreach (object item in list)
                {
                    object element;
                    copy.Add(CloneValue(item, map, depth + 1, out element) ? element : null);
                }
                result = copy;
                return true;
            }
            if (FieldRules.IsSerializableClass(type))
            {
                object copy = FieldRules.NewInstance(type);
                CopyFields(value, copy, map, depth + 1);
                result = copy;
                return true;
            }
            return false;
        }
    }
}
