// Stand-in for the Unity engine: which fields Unity's serializer keeps (public or [SerializeField], not static,
// readonly, const or [NonSerialized]) and which field types it can hold. Instantiate copies these fields, and the
// placeholders for unset scene/prefab references are put into them.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class FieldRules
    {
        private static readonly Dictionary<Type, FieldInfo[]> s_Fields = new Dictionary<Type, FieldInfo[]>();
        internal static readonly Assembly EngineAssembly = typeof(Object).Assembly;

        // The serialized fields of a type declared outside the engine, base classes included.
        internal static FieldInfo[] SerializedFields(Type type)
        {
            FieldInfo[] fields;
            lock (s_Fields)
            {
                if (s_Fields.TryGetValue(type, out fields)) return fields;
            }
            var list = new List<FieldInfo>();
            for (Type t = type; t != null && t != typeof(object) && t.Assembly != EngineAssembly; t = t.BaseType)
            {
                foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (IsSerialized(field)) list.Add(field);
                }
            }
            fields = list.ToArray();
            lock (s_Fields)
            {
                s_Fields[type] = fields;
            }
            return fields;
        }

        private static bool IsSerialized(FieldInfo field)
        {
            if (field.IsStatic || field.IsInitOnly || field.IsLiteral || field.IsNotSerialized) return false;
            if (!field.IsPublic && !field.IsDefined(typeof(SerializeField), true)) return false;
            return CanHold(field.FieldType);
        }

        // Types Unity's serializer stores: primitives, strings, enums, engine structs and objects, serializable
        // classes and structs, and arrays / Lists of these.
        internal static bool CanHold(Type type)
        {
            if (type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(decimal)) return true;
            if (typeof(Object).IsAssignableFrom(type)) return true;
            if (type.IsArray) return type.GetArrayRank() == 1 && ElementCanHold(type.GetElementType());
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) return ElementCanHold(type.GetGenericArguments()[0]);
            if (type.Assembly == EngineAssembly) return type.IsValueType || type.IsSerializable;
            return IsSerializableClass(type) || (type.IsValueType && type.IsSerializable && !type.IsGenericType && !IsSystemType(type));
        }

        private static bool ElementCanHold(Type type)
        {
            if (type.IsArray) return false;
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) return false;
            return CanHold(type);
        }

        internal static bool IsSerializableClass(Type type)
        {
            return type.IsClass && !type.IsAbstract && type.IsSerializable && (!type.IsGenericType || type.Assembly == EngineAssembly) && !IsSystemType(type)
                && !typeof(Object).IsAssignableFrom(type) && !typeof(Delegate).IsAssignableFrom(type);
        }

        private static bool IsSystemType(Type type)
        {
            string ns = type.Namespace ?? string.Empty;
            return ns == "System" || ns.StartsWith("System.", StringComparison.Ordinal) || ns.StartsWith("Microsoft.", StringComparison.Ordinal);
        }

        internal static object NewInstance(Type type)
        {
            try
            {
                return Activator.CreateInstance(type, true);
            }
            catch (MissingMethodException)
            {
                return System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type);
            }
        }
    }
}
