// Stand-in for the Unity engine: what the scenes and prefabs (which are not written) would have put into serialized
// fields, for the components a scene holds (see Engine.InSceneContent), their placeholders and the data assets.
// A reference to a prefab or scene object that nothing set is a blank placeholder: a new GameObject carrying the
// component the field's type names (an empty one for a GameObject field), whose own such references are placeholders
// in turn (a type already on the chain is not repeated); a missing list/array of them (or an empty one named for
// prefabs) gets one. Placeholders of a scene component are children of its GameObject (fields named "...prefab..."
// get a prefab-like object outside the scene instead); placeholders inside data assets are prefab-like objects with
// no lifecycle until instantiated. Asked for a component it lacks (GetComponent, GetComponentInChildren), a
// placeholder (or a scene's object) gets it, as the object it stands for would have had it. Sprites,
// textures, materials, clips, meshes and mixers get blank ones; an unset animation curve goes straight from 0 to 1
// over one second. As Unity's serializer does, unset strings become "", unset arrays and lists empty ones, and unset
// serializable classes new instances.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Placeholders
    {
        private const int MaxPlaceholdersPerFill = 20000;
        private const int MaxDepth = 7;

        private sealed class FillState
        {
            public int created;
            // prefab-like placeholders are shared per type within one fill (they are only ever cloned)
            public readonly Dictionary<Type, object> prefabs = new Dictionary<Type, object>();
            public readonly HashSet<object> visited = new HashSet<object>(new ReferenceComparer());
        }

        private sealed class ReferenceComparer : IEqualityComparer<object>
        {
            public new bool Equals(object x, object y) { return ReferenceEquals(x, y); }
            public int GetHashCode(object obj) { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(obj); }
        }

        [ThreadStatic] private static FillState s_Current;

        // Fills a MonoBehaviour just added to an object (by AddComponent, a scene or a placeholder).
        internal static void Fill(MonoBehaviour behaviour, List<Type> chain)
        {
            if (behaviour.GetType().Assembly == FieldRules.EngineAssembly) return;
            bool outermost = s_Current == null;
            if (outermost) s_Current = new FillState();
            try
            {
                var nextChain = new List<Type>(chain);
                if (!nextChain.Contains(behaviour.GetType())) nextChain.Add(behaviour.GetType());
                FillFields(behaviour, behaviour.m_GameObject, nextChain, 0);
            }
            finally
            {
                if (outermost) s_Current = null;
            }
        }

        // The prefabs a data file describes while it is read, filled once the whole file is read.
        [ThreadStatic] internal static List<Component> s_Described;

        // A prefab that a data file describes: a prefab-like object carrying the component (or the GameObject itself).
        internal static object Described(Type type)
        {
            var go = new GameObject(type.Name, true);
            go.m_IsPlaceholder = true;
            if (type == typeof(GameObject)) return go;
            if (typeof(Transform).IsAssignableFrom(type)) return go.m_Transform;
            Component component = Engine.AddComponent(go, type, (List<Type>)null);
            if (s_Described != null) s_Described.Add(component);
            return component;
        }

        // The references a described prefab's file left unset get placeholders, as any prefab's do.
        internal static void FillDescribed(List<Component> described)
        {
            foreach (Component component in described)
            {
                var behaviour = component as MonoBehaviour;
                if ((object)behaviour != null) Fill(behaviour, new List<Type>());
            }
        }

        // Fills a data asset (what Resources.Load built) and everything it holds.
        internal static void FillAsset(object root)
        {
            bool outermost = s_Current == null;
            if (outermost) s_Current = new FillState();
            try
            {
                FillFields(root, null, new List<Type>(), 0);
            }
            finally
            {
                if (outermost) s_Current = null;
            }
        }

        // owner: the GameObject whose children scene placeholders become; null inside data assets. depth counts nested
        // serializable classes (each ScriptableObject is an asset of its own and starts again at 0).
        private static void FillFields(object target, GameObject owner, List<Type> chain, int depth)
        {
            if (target == null || depth > MaxDepth || !s_Current.visited.Add(target)) return;
            foreach (FieldInfo field in FieldRules.SerializedFields(target.GetType()))
            {
                object value = field.GetValue(target);
                Type type = field.FieldType;
                if (value == null)
                {
                    object made = Make(type, field.Name, owner, chain, depth);
                    if (made != null) field.SetValue(target, made);
                    continue;
                }
                var asset = value as ScriptableObject;
                if ((object)asset != null)
                {
                    FillFields(asset, null, chain, 0);
                    continue;
                }
                if (value is Object || value is string || type.IsPrimitive || type.IsEnum) continue;
                var list = value as IList;
                if (list != null)
                {
                    Type elementType = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
                    // an empty list counts as unset when it is named for prefabs; other empty lists are the
                    // script's own runtime lists
                    if (list.Count == 0 && IsSceneReference(elementType) && field.Name.IndexOf("prefab", StringComparison.OrdinalIgnoreCase) >= 0)
                    {
                        object element = MakeReference(elementType, field.Name, owner, chain);
                        if (element != null)
                        {
                            if (type.IsArray)
                            {
                                Array array = Array.CreateInstance(elementType, 1);
                                array.SetValue(element, 0);
                                field.SetValue(target, array);
                            }
                            else
                            {
                                list.Add(element);
                            }
                        }
                        continue;
                    }
                    foreach (object item in list)
                    {
                        if (item is ScriptableObject) FillFields(item, null, chain, 0);
                        else if (item != null && FieldRules.IsSerializableClass(item.GetType())) FillFields(item, owner, chain, depth + 1);
                    }
                    continue;
                }
                if (FieldRules.IsSerializableClass(value.GetType())) FillFields(value, owner, chain, depth + 1);
            }
        }

        private static object Make(Type type, string fieldName, GameObject owner, List<Type> chain, int depth)
        {
            if (type == typeof(string)) return string.Empty;
            if (IsSceneReference(type)) return MakeReference(type, fieldName, owner, chain);
            if (IsBlankAsset(type)) return Blank(type);
            if (type == typeof(AnimationCurve))
            {
                // the blank curve: straight from 0 to 1 over one second
                return new AnimationCurve(new Keyframe(0f, 0f, 1f, 1f), new Keyframe(1f, 1f, 1f, 1f));
            }
            if (type.IsArray)
            {
                Type elementType = type.GetElementType();
                if (IsSceneReference(elementType))
                {
                    object element = MakeReference(elementType, fieldName, owner, chain);
                    Array array = Array.CreateInstance(elementType, element == null ? 0 : 1);
                    if (element != null) array.SetValue(element, 0);
                    return array;
                }
                return Array.CreateInstance(elementType, 0);
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(type);
                Type elementType = type.GetGenericArguments()[0];
                if (IsSceneReference(elementType))
                {
                    object element = MakeReference(elementType, fieldName, owner, chain);
                    if (element != null) list.Add(element);
                }
                return list;
            }
            if (FieldRules.IsSerializableClass(type) && depth < MaxDepth)
            {
                object instance = FieldRules.NewInstance(type);
                FillFields(instance, owner, chain, depth + 1);
                return instance;
            }
            return null;
        }

        // The prefab or scene object a placeholder stands for carried the parts its scripts look up (an Animator, a
        // Text, the script a GameObject-typed prefab field was meant to hold, ...): asked for one it lacks, a
        // placeholder gets it, a script with placeholders of its own.
        internal static Component BlankPart(GameObject placeholder, Type type)
        {
            if (type.IsAbstract || type.IsInterface || !typeof(Component).IsAssignableFrom(type) || type.ContainsGenericParameters) return null;
            bool script = typeof(MonoBehaviour).IsAssignableFrom(type) && type.Assembly != FieldRules.EngineAssembly;
            return Engine.AddComponent(placeholder, type, script ? new List<Type>() : null);
        }

        private static bool IsSceneReference(Type type)
        {
            return type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type);
        }

        private static bool IsBlankAsset(Type type)
        {
            return type == typeof(Sprite) || type == typeof(Texture) || type == typeof(Texture2D) || type == typeof(Material)
                || type == typeof(AudioClip) || type == typeof(Mesh) || type == typeof(AnimationClip)
                || type == typeof(Audio.AudioMixer) || type == typeof(Audio.AudioMixerSnapshot);
        }

        private static object Blank(Type type)
        {
            if (type == typeof(Texture) || type == typeof(Texture2D)) return new Texture2D(2, 2) { name = string.Empty };
            var blank = (Object)Activator.CreateInstance(type, true);
            blank.name = string.Empty;
            return blank;
        }

        private static object MakeReference(Type type, string fieldName, GameObject owner, List<Type> chain)
        {
            if (type.IsAbstract || type.IsInterface || type.ContainsGenericParameters) return null;
            if (chain.Contains(type)) return null;
            bool prefab = fieldName.IndexOf("prefab", StringComparison.OrdinalIgnoreCase) >= 0;
            bool child = owner != null && !prefab;
            object shared;
            if (!child && s_Current.prefabs.TryGetValue(type, out shared)) return shared;
            if (s_Current.created >= MaxPlaceholdersPerFill)
            {
                if (s_Current.created++ == MaxPlaceholdersPerFill) Debug.LogWarning("Too many placeholders in one object; the rest stay unset.");
                return null;
            }
            s_Current.created++;
            // named as a scene names its objects: the field "gameCamera" stands for the object "GameCamera"
            string objectName = fieldName.Length > 0 ? char.ToUpperInvariant(fieldName[0]) + fieldName.Substring(1) : fieldName;
            var go = new GameObject(objectName, !child || owner.m_IsAsset);
            go.m_IsPlaceholder = true;
            if (child)
            {
                // a part of the owner's object: it lives and is cloned with it
                go.m_Transform.m_Parent = owner.m_Transform;
                owner.m_Transform.m_Children.Add(go.m_Transform);
                go.m_Scene = owner.m_Scene;
            }

            object made;
            if (type == typeof(GameObject)) made = go;
            else if (typeof(Transform).IsAssignableFrom(type)) made = go.m_Transform;
            else
            {
                if (!child) s_Current.prefabs[type] = null;
                var nextChain = new List<Type>(chain);
                nextChain.Add(type);
                made = Engine.AddComponent(go, type, nextChain);
            }
            if (!child) s_Current.prefabs[type] = made;
            return made;
        }
    }
}
