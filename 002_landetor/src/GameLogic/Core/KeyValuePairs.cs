/*
 * Stores named values in one list per supported type so Unity can serialize them, and lets
 * ObjectPopulator copy them into the Exposed fields of a ScriptableObject. Values are added with
 * FindOrAdd and read back with GetValue. GetValue picks the list from the requested type and
 * returns the first pair whose key matches. ObjectPopulator builds each key from the runtime type
 * name, a dot and the field name. It asks GetValue for a value of the field's type and assigns it
 * only when one is found. The copy constructor gives point lists and int lists fresh lists of
 * their own, while the other pairs copy their values as they are.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using landetor.Assets.Source.Common;

using Object = UnityEngine.Object;
using landetor.GameLogic.Core;

namespace landetor.GameLogic.Core
{
    /// <summary>
    /// Serializable collection of keyed values of several types
    /// (int, float, bool, UnityEngine.Object, List of Vector2i, string, List of int, AnimationCurve).
    /// Values are read back by key and by the requested type.
    /// </summary>
    [Serializable]
    public class KeyValuePairs
    {
        /// <summary>
        /// Base for every pair kind; the subclasses below close it over one value type each, giving
        /// every list a concrete element type.
        /// </summary>
        [Serializable]
        public class KeyValue<T>
        {
            public string key = null;
            public T value = default(T);
        }

        [Serializable]
        public class IntPair : KeyValue<int> { }

        [Serializable]
        public class FloatPair : KeyValue<float> { }

        [Serializable]
        public class BoolPair : KeyValue<bool> { }

        [Serializable]
        public class ObjectPair : KeyValue<Object> { }

        [Serializable]
        public class CurvePair : KeyValue<AnimationCurve> { }

        [Serializable]
        public class PointListPair : KeyValue<List<Vector2i>>
        {
            /// <summary>
            /// Not serialized, so it is false after every load, and the copy constructor does not
            /// carry it over.
            /// </summary>
            [NonSerialized]
            public bool expanded = false;
        }

        [Serializable]
        public class StringPair : KeyValue<string> { }

        [Serializable]
        public class IntListPair : KeyValue<List<int>>
        {
            [NonSerialized]
            public bool expanded = false;
        }

        /// <summary>
        /// Hidden from the default Inspector, though these public lists are still serialized.
        /// </summary>
        [HideInInspector]
        public List<IntPair> ints = new List<IntPair>();

        [HideInInspector]
        public List<FloatPair> floats = new List<FloatPair>();

        [HideInInspector]
        public List<BoolPair> bools = new List<BoolPair>();

        [HideInInspector]
        public List<ObjectPair> objects = new List<ObjectPair>();

        [HideInInspector]
        public List<PointListPair> pointLists = new List<PointListPair>();

        [HideInInspector]
        public List<StringPair> strings = new List<StringPair>();

        [HideInInspector]
        public List<IntListPair> intLists = new List<IntListPair>();

        [HideInInspector]
        public List<CurvePair> curves = new List<CurvePair>();

        public KeyValuePairs()
        {
        }

        /// <summary>
        /// Copies every pair of every kind in order, so keys and duplicates match the source.
        /// </summary>
        public KeyValuePairs(KeyValuePairs other)
        { 
            foreach (IntPair pair in other.ints)
            {
                ints.Add(new IntPair { key = pair.key, value = pair.value });
            }
            foreach (FloatPair pair in other.floats)
            {
                floats.Add(new FloatPair { key = pair.key, value = pair.value });
            }
            foreach (BoolPair pair in other.bools)
            {
                bools.Add(new BoolPair { key = pair.key, value = pair.value });
            }
            foreach (ObjectPair pair in other.objects)
            {
                objects.Add(new ObjectPair { key = pair.key, value = pair.value });
            }
            foreach (PointListPair pair in other.pointLists)
            {
                // A fresh list is filled point by point, so adding or removing points on the copy
                // leaves the source list unchanged.
                PointListPair p = new PointListPair { key = pair.key, value = new List<Vector2i>() };
                foreach (Vector2i point in pair.value)
                {
                    p.value.Add(point);
                }
                pointLists.Add(p);
            }
            foreach (StringPair pair in other.strings)
            {
                strings.Add(new StringPair { key = pair.key, value = pair.value });
            }

            foreach (IntListPair intList in other.intLists)
            {
                IntListPair p = new IntListPair { key = intList.key, value = new List<int>() };
                foreach (int point in intList.value)
                {
                    p.value.Add(point);
                }
                intLists.Add(p);
            }

            foreach (CurvePair pair in other.curves)
            {
                curves.Add(new CurvePair { key = pair.key, value = pair.value }); // Objects are, apparently, shallow copied.. jest
            }
        }

        /// <summary>
        /// Returns the first pair with the key, or appends a new one holding defaultValue. For
        /// example, FindOrAdd&lt;IntPair, int&gt;(ints, "Foo.count", 3) on an empty list adds
        /// Foo.count = 3 and returns it. A later call with 5 returns that same pair, still holding
        /// 3.
        /// </summary>
        public static T FindOrAdd<T, V>(List<T> list, string key, V defaultValue) where T : KeyValue<V>, new()
        {
            T instance = list.Find(p => p.key == key);
            if (instance == null)
            {
                instance = new T
                {
                    key = key,
                    value = defaultValue
                };
                list.Add(instance);
            }
            return instance;
        }

        /// <summary>
        /// Chooses the list by the requested type and returns the first matching pair's value,
        /// boxed for int, float and bool. Exact type tests are used for int, float, bool, string
        /// and the two list types, so a type such as double or List&lt;long&gt; finds nothing.
        /// </summary>
        public object GetValue (string key, Type type)
        {
            if (type == typeof(int))
            {
                IntPair pair = ints.Find(p => p.key == key);
                if (pair != null)
                {
                    return pair.value;
                }
            }
            else if (type == typeof(float))
            {
                FloatPair pair = floats.Find(p => p.key == key);
                if (pair != null)
                {
                    return pair.value;
                }
            }
            else if (type == typeof(bool))
            {
                BoolPair pair = bools.Find(p => p.key == key);
                if (pair != null)
                {
                    return pair.value;
                }
            }
            else if (Util.IsOfType(type, typeof(UnityEngine.Object)))
            {
                ObjectPair pair = objects.Find(p => p.key == key);
                if (pair != null)
                {
                    return pair.value;
                }
            }
            else if (type == typeof(List<Vector2i>))
            {
                PointListPair pair = pointLists.Find(p => p.key == key);
                if (pair != null)
                {
                    return pair.value;
                }
            }
            else if (type == typeof(string))
            {
                StringPair pair = strings.Find(p => p.key == key);
                if (pair != null)
                {
                    return pair.value;
                }
            }
            else if (type == typeof(List<int>))
            {
                IntListPair pair = intLists.Find(p => p.key == key);
                if (pair != null)
                {
                    return pair.value;
                }
            }
            else if(Util.IsOfType(type, typeof(AnimationCurve)))
            {
                CurvePair pair = curves.Find(p => p.key == key);
                if (pair != null)
                {
                    return pair.value;
                }
            }

            // Reached when no pair has the key or the type has no list; PopulateObject treats null
            // as nothing to assign.
            return null;
        }
    }
}

namespace landetor.GameLogic.Core
{
    /// <summary>
    /// Fills the fields marked as Exposed on a ScriptableObject with values from a KeyValuePairs,
    /// looked up by "TypeName.FieldName".
    /// </summary>
    public static class ObjectPopulator
    {
        public static ScriptableObject CloneAndPopulate(ScriptableObject original, KeyValuePairs data)
        {
            // Instantiate makes a copy of the asset, so only the clone's fields are overwritten
            // and original keeps its values.
            ScriptableObject clone = Object.Instantiate(original);
            PopulateObject(clone, data);
            return clone;
        }

        public static void PopulateObject(ScriptableObject so, KeyValuePairs data)
        {
            Type type = so.GetType();
            // Type.GetFields() with no flags yields only public fields, so a non-public field
            // marked Exposed is never filled.
            var fields = type.GetFields().Where(field => Attribute.IsDefined(field, typeof(Exposed)));
            if (fields.Any())
            {
                foreach (FieldInfo field in fields)
                {
                    // The key uses the runtime type's short name. A field speed on an instance of
                    // class Knight looks up "Knight.speed", even when speed is declared in a base
                    // class.
                    string key = type.Name + "." + field.Name;
                    object value = data.GetValue(key, field.FieldType);
                    // A missing key leaves the field at its current value; a value whose ToString
                    // gives the text null is skipped as well.
                    if (value != null && value.ToString() != "null")
                    {
                        field.SetValue(so, value);
                    }
                }
            }
        }
    }
}
