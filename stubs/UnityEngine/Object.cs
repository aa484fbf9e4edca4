// Stand-in for the Unity engine (UnityEngine.Object): the base of every engine object. Keeps a name, knows when it has
// been destroyed (a destroyed Object compares equal to null and is false as a bool), and offers Instantiate (a deep
// copy of a GameObject's hierarchy and components), Destroy/DestroyImmediate, DontDestroyOnLoad and FindObject(s)OfType.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        static int s_NextId = 1;
        internal int m_InstanceId = s_NextId++;
        internal string m_Name = "";
        internal bool m_Destroyed;

        public HideFlags hideFlags { get; set; }

        public string name
        {
            get { return GetNameInternal(); }
            set { SetNameInternal(value); }
        }

        internal virtual string GetNameInternal() { return m_Name; }
        internal virtual void SetNameInternal(string value) { m_Name = value ?? ""; }

        public int GetInstanceID() { return m_InstanceId; }

        public override string ToString()
        {
            if (m_Destroyed) return "null";
            return name + " (" + GetType().FullName + ")";
        }

        public override int GetHashCode() { return m_InstanceId; }

        public override bool Equals(object other)
        {
            Object o = other as Object;
            if (other != null && o is null) return false;
            return CompareBaseObjects(this, o);
        }

        // A component made with `new` rather than AddComponent has no engine object behind it and compares equal to null.
        static bool IsNullOrDestroyed(Object o) { return o is null || o.m_Destroyed || (o is Component c && c.m_GameObject is null); }

        static bool CompareBaseObjects(Object a, Object b)
        {
            bool an = IsNullOrDestroyed(a), bn = IsNullOrDestroyed(b);
            if (an && bn) return true;
            if (an || bn) return false;
            return ReferenceEquals(a, b);
        }

        public static implicit operator bool(Object exists) { return !IsNullOrDestroyed(exists); }
        public static bool operator ==(Object x, Object y) { return CompareBaseObjects(x, y); }
        public static bool operator !=(Object x, Object y) { return !CompareBaseObjects(x, y); }

        // ---- Instantiate ----
        public static Object Instantiate(Object original) { return Cloner.Clone(original, null, false, null, null); }
        public static Object Instantiate(Object original, Transform parent) { return Cloner.Clone(original, parent, false, null, null); }
        public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace) { return Cloner.Clone(original, parent, instantiateInWorldSpace, null, null); }
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Cloner.Clone(original, null, true, position, rotation); }
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent) { return Cloner.Clone(original, parent, true, position, rotation); }
        public static T Instantiate<T>(T original) where T : Object { return (T)Cloner.Clone(original, null, false, null, null); }
        public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Cloner.Clone(original, parent, false, null, null); }
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object { return (T)Cloner.Clone(original, parent, worldPositionStays, null, null); }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return (T)Cloner.Clone(original, null, true, position, rotation); }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object { return (T)Cloner.Clone(original, parent, true, position, rotation); }

        // ---- Destroy ----
        public static void Destroy(Object obj) { Destroy(obj, 0f); }
        public static void Destroy(Object obj, float t)
        {
            if (IsNullOrDestroyed(obj)) return;
            EngineLoop.ScheduleDestroy(obj, t);
        }
        public static void DestroyImmediate(Object obj) { DestroyImmediate(obj, false); }
        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
        {
            if (IsNullOrDestroyed(obj)) return;
            // allowDestroyingAssets is ignored here, so any object is destroyed at once; Unity
            // refuses to destroy an asset unless that flag is true.
            EngineLoop.DestroyNow(obj);
        }
        public static void DestroyObject(Object obj) { Destroy(obj); }
        public static void DestroyObject(Object obj, float t) { Destroy(obj, t); }

        public static void DontDestroyOnLoad(Object target)
        {
            if (IsNullOrDestroyed(target)) return;
            GameObject go = target as GameObject;
            if (go is null && target is Component c) go = c.gameObject;
            if (go is null) return;
            // A child object here quietly marks its whole root hierarchy, whereas Unity only
            // accepts root GameObjects, or components on them, and logs a warning for any other.
            go.transform.root.gameObject.m_DontDestroyOnLoad = true;
        }

        // ---- Find ----
        public static Object FindObjectOfType(Type type) { return FindObjectsOfType(type).FirstOrDefault(); }
        public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
        public static Object[] FindObjectsOfType(Type type) { return EngineLoop.FindLive(type, false).ToArray(); }
        public static T[] FindObjectsOfType<T>() where T : Object { return EngineLoop.FindLive(typeof(T), false).Cast<T>().ToArray(); }

        internal virtual void OnDestroyInternal() { }

        internal virtual Object CloneAsset()
        {
            Object copy = (Object)MemberwiseClone();
            copy.m_InstanceId = s_NextId++;
            copy.m_Destroyed = false;
            return copy;
        }
    }
}
