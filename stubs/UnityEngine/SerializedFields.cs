// Stand-in for the Unity engine's serializer: which fields of a script are "serialized" (public or [SerializeField]
// instance fields of a serializable type), the defaults the engine gives them (empty strings, arrays, lists and
// [Serializable] objects instead of null) and the deep copy used by Instantiate.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    /// <summary>
    /// Finds a script's serialized fields by reflection and caches them per type. InitDefaults uses
    /// that list to fill null strings, arrays, lists and plain classes with empty values. Copy uses
    /// it to deep-copy field values for Instantiate, swapping engine objects found in the map for
    /// their clones and sharing the rest.
    /// </summary>
    internal static class SerializedFields
    {
        /// <summary>
        /// Stops filling defaults and deep copies after 7 nested levels, where Unity's serializer
        /// goes to 10.
        /// </summary>
        const int MaxDepth = 7;
        static readonly Dictionary<Type, FieldInfo[]> s_Cache = new Dictionary<Type, FieldInfo[]>();

        static bool IsEngineBase(Type t)
        {
            return t == typeof(object) || t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour);
        }

        /// <summary>The serialized fields of a type, from its most derived class down to (excluding) the engine bases.</summary>
        internal static FieldInfo[] Of(Type type)
        {
            lock (s_Cache)
            {
                FieldInfo[] r;
                if (s_Cache.TryGetValue(type, out r)) return r;
                List<FieldInfo> list = new List<FieldInfo>();
                for (Type t = type; t != null && !IsEngineBase(t); t = t.BaseType)
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (IsSerialized(f)) list.Add(f);
                r = list.ToArray();
                s_Cache[type] = r;
                return r;
            }
        }

        internal static bool IsSerialized(FieldInfo f)
        {
            if (f.IsStatic || f.IsInitOnly || f.IsLiteral || f.IsNotSerialized) return false;
            if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), false)) return false;
            if (f.IsDefined(typeof(CompilerGeneratedAttribute), false)) return false;
            return IsSerializableType(f.FieldType, 0);
        }

        internal static bool IsSerializableType(Type t, int depth)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal)) return true;
            if (typeof(Object).IsAssignableFrom(t)) return true;
            if (depth > 0 && (t.IsArray || IsList(t))) return false;   // no nested collections
            if (t.IsArray) return t.GetArrayRank() == 1 && IsSerializableType(t.GetElementType(), depth + 1);
            if (IsList(t)) return IsSerializableType(t.GetGenericArguments()[0], depth + 1);
            if (t.IsGenericType || t.IsInterface || t.IsAbstract || t.IsPointer || t == typeof(object)) return false;
            if (typeof(Delegate).IsAssignableFrom(t)) return false;
            if (t.Namespace != null && t.Namespace.StartsWith("System")) return false;
            return t.IsDefined(typeof(SerializableAttribute), false);
        }

        static bool IsList(Type t) { return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>); }

        // ---------------------------------------------------------------- defaults
        internal static void InitDefaults(object target) { InitDefaults(target, 0); }

        static void InitDefaults(object target, int depth)
        {
            foreach (FieldInfo f in Of(target.GetType()))
            {
                if (f.GetValue(target) != null) continue;
                object v = DefaultFor(f.FieldType, depth);
                if (v != null) f.SetValue(target, v);
            }
        }

        static object DefaultFor(Type t, int depth)
        {
            if (t == typeof(string)) return "";
            if (t.IsArray) return Array.CreateInstance(t.GetElementType(), 0);
            if (IsList(t)) return Activator.CreateInstance(t);
            if (t.IsValueType || typeof(Object).IsAssignableFrom(t) || depth >= MaxDepth) return null;
            if (t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null) return null;
            object o;
            try { o = Activator.CreateInstance(t, true); }
            catch (Exception) { return null; }
            InitDefaults(o, depth + 1);
            return o;
        }

        // ---------------------------------------------------------------- copy
        internal static void Copy(object src, object dst, Dictionary<Object, Object> map)
        {
            foreach (FieldInfo f in Of(src.GetType()))
                f.SetValue(dst, CopyValue(f.GetValue(src), map, 0));
        }

        static object CopyValue(object v, Dictionary<Object, Object> map, int depth)
        {
            if (v == null) return null;
            if (v is Object uo)
            {
                Object mapped;
                return map.TryGetValue(uo, out mapped) ? mapped : uo;
            }
            Type t = v.GetType();
            if (t.IsPrimitive || t.IsEnum || v is string || v is decimal) return v;
            if (t.IsArray)
            {
                Array a = (Array)v;
                Array r = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) r.SetValue(CopyValue(a.GetValue(i), map, depth + 1), i);
                return r;
            }
            if (IsList(t))
            {
                IList l = (IList)v;
                IList r = (IList)Activator.CreateInstance(t);
                foreach (object o in l) r.Add(CopyValue(o, map, depth + 1));
                return r;
            }
            if (!IsSerializableType(t, 0)) return t.IsValueType ? v : null;
            FieldInfo[] fields = Of(t);
            if (t.IsValueType && fields.Length == 0) return v;
            if (depth >= MaxDepth) return t.IsValueType ? v : null;
            object copy;
            if (t.IsValueType) copy = Activator.CreateInstance(t);
            else
            {
                try { copy = Activator.CreateInstance(t, true); }
                catch (Exception) { copy = RuntimeHelpers.GetUninitializedObject(t); }
            }
            foreach (FieldInfo f in fields) f.SetValue(copy, CopyValue(f.GetValue(v), map, depth + 1));
            if (t.IsValueType)
            {
                // keep non-serialized parts of plain structs (e.g. private fields of engine structs)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                    if (!fields.Contains(f)) f.SetValue(copy, f.GetValue(v));
            }
            return copy;
        }
    }
}
