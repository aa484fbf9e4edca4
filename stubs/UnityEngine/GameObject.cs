// Stand-in for the Unity engine (UnityEngine.GameObject): a named object holding components (always a Transform, or a
// RectTransform for UI objects), an active flag, tag and layer. Adding components and (de)activating objects drives
// the MonoBehaviour life cycle run by EngineLoop.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_Components = new List<Component>();
        internal Transform m_Transform;
        internal bool m_ActiveSelf = true;
        internal string m_Tag = "Untagged";
        internal int m_Layer;
        internal bool m_IsTemplate;          // a prefab template: not in the scene, no life cycle
        internal bool m_DontDestroyOnLoad;
        internal bool m_Placeholder;         // made by the prefab loader to stand for missing art/child

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, Type.EmptyTypes) { }
        public GameObject(string name, params Type[] components)
        {
            m_Name = name ?? "";
            Init(components != null && components.Contains(typeof(RectTransform)), EngineLoop.s_CreatingTemplate);
            if (components != null)
                foreach (Type t in components)
                    if (t != typeof(Transform) && t != typeof(RectTransform)) AddComponent(t);
        }

        internal GameObject(string name, bool rect, bool template)
        {
            m_Name = name ?? "";
            Init(rect, template);
        }

        void Init(bool rect, bool template)
        {
            m_IsTemplate = template;
            Transform t = rect ? new RectTransform() : new Transform();
            t.m_GameObject = this;
            m_Transform = t;
            m_Components.Add(t);
            if (!template) EngineLoop.RegisterGameObject(this);
        }

        public GameObject gameObject { get { return this; } }
        public Transform transform { get { return m_Transform; } }
        public bool activeSelf { get { return m_ActiveSelf; } }
        public bool active { get { return activeInHierarchy; } set { SetActive(value); } }
        public bool activeInHierarchy
        {
            get
            {
                if (m_Destroyed || !m_ActiveSelf) return false;
                Transform p = m_Transform.m_Parent;
                return p == null || p.m_GameObject.activeInHierarchy;
            }
        }
        public bool isStatic { get; set; }
        /// <summary>
        /// Any number is stored, while Unity rejects a layer outside 0 to 31 with an error.
        /// </summary>
        public int layer { get { return m_Layer; } set { m_Layer = value; } }
        /// <summary>
        /// Any non-empty string is taken as the tag, and null or empty becomes "Untagged"; Unity
        /// throws when the tag is not defined in its tag manager.
        /// </summary>
        public string tag { get { return m_Tag; } set { m_Tag = string.IsNullOrEmpty(value) ? "Untagged" : value; } }

        /// <summary>
        /// A plain string compare, so an undefined tag just gives false, where Unity also logs an
        /// error.
        /// </summary>
        public bool CompareTag(string tag) { return m_Tag == tag; }

        public void SetActive(bool value)
        {
            if (m_Destroyed || m_ActiveSelf == value) return;
            bool before = activeInHierarchy;
            m_ActiveSelf = value;
            bool after = activeInHierarchy;
            if (before != after) EngineLoop.HierarchyActiveChanged(this, after);
        }

        // ---- components ----
        public Component AddComponent(Type componentType)
        {
            if (componentType == null) return null;
            if (m_Destroyed) return null;
            if (componentType == typeof(Transform)) return m_Transform;
            if (componentType == typeof(RectTransform))
            {
                if (m_Transform is RectTransform rt) return rt;
                ReplaceTransformWithRect();
                return m_Transform;
            }
            if (componentType.IsAbstract || !typeof(Component).IsAssignableFrom(componentType))
            {
                Debug.LogError("AddComponent: cannot add " + componentType.FullName);
                return null;
            }
            if (componentType.IsDefined(typeof(DisallowMultipleComponent), true))
            {
                Component existing = GetComponent(componentType);
                if (existing != null) return existing;
            }
            foreach (RequireComponent req in componentType.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (Type rt in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
                    if (rt != null && GetComponent(rt) == null && !rt.IsAbstract) AddComponent(rt);
            Component c = EngineLoop.CreateComponent(componentType, this);
            m_Components.Add(c);
            if (!m_IsTemplate) EngineLoop.ComponentAdded(c);
            return c;
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        internal void ReplaceTransformWithRect()
        {
            Transform old = m_Transform;
            RectTransform rt = new RectTransform();
            rt.m_GameObject = this;
            rt.CopyTransformFrom(old);
            rt.m_Parent = old.m_Parent;
            if (old.m_Parent != null)
            {
                int i = old.m_Parent.m_Children.IndexOf(old);
                old.m_Parent.m_Children[i] = rt;
            }
            rt.m_Children.AddRange(old.m_Children);
            foreach (Transform ch in rt.m_Children) ch.m_Parent = rt;
            old.m_Children.Clear();
            m_Components[m_Components.IndexOf(old)] = rt;
            m_Transform = rt;
            old.m_Destroyed = true;
        }

        public Component GetComponent(Type type)
        {
            if (type == null) return null;
            foreach (Component c in m_Components)
                if (!c.m_Destroyed && type.IsInstanceOfType(c)) return c;
            return null;
        }
        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
        public Component GetComponent(string type) { return GetComponent(EngineLoop.ResolveType(type)); }
        public bool TryGetComponent<T>(out T component) { component = GetComponent<T>(); return component != null; }

        public Component[] GetComponents(Type type) { return m_Components.Where(c => !c.m_Destroyed && type.IsInstanceOfType(c)).ToArray(); }
        public T[] GetComponents<T>() { return m_Components.Where(c => !c.m_Destroyed && c is T).Cast<T>().ToArray(); }
        public void GetComponents<T>(List<T> results) { results.Clear(); results.AddRange(GetComponents<T>()); }

        public Component GetComponentInChildren(Type type) { return GetComponentInChildren(type, false); }
        public Component GetComponentInChildren(Type type, bool includeInactive)
        {
            foreach (GameObject g in EngineLoop.Walk(this, includeInactive))
            {
                Component c = g.GetComponent(type);
                if (c != null) return c;
            }
            return null;
        }
        public T GetComponentInChildren<T>() { return (T)(object)GetComponentInChildren(typeof(T), false); }
        public T GetComponentInChildren<T>(bool includeInactive) { return (T)(object)GetComponentInChildren(typeof(T), includeInactive); }

        public Component[] GetComponentsInChildren(Type type) { return GetComponentsInChildren(type, false); }
        public Component[] GetComponentsInChildren(Type type, bool includeInactive)
        {
            // The engine refuses a destroyed object's children (the game's callers catch it: SceneManager.OnTurnCameraBackground).
            if (m_Destroyed) throw new UnityException("The object of type 'GameObject' has been destroyed but you are still trying to access it.");
            List<Component> r = new List<Component>();
            foreach (GameObject g in EngineLoop.Walk(this, includeInactive)) r.AddRange(g.GetComponents(type));
            return r.ToArray();
        }
        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return GetComponentsInChildren(typeof(T), includeInactive).Cast<T>().ToArray(); }
        public void GetComponentsInChildren<T>(List<T> results) { GetComponentsInChildren(false, results); }
        public void GetComponentsInChildren<T>(bool includeInactive, List<T> results) { results.Clear(); results.AddRange(GetComponentsInChildren<T>(includeInactive)); }

        public Component GetComponentInParent(Type type) { return GetComponentInParent(type, false); }
        public Component GetComponentInParent(Type type, bool includeInactive)
        {
            for (Transform t = m_Transform; t != null; t = t.m_Parent)
            {
                if (!includeInactive && !t.m_GameObject.activeInHierarchy) continue;
                Component c = t.m_GameObject.GetComponent(type);
                if (c != null) return c;
            }
            return null;
        }
        public T GetComponentInParent<T>() { return (T)(object)GetComponentInParent(typeof(T), false); }
        public T GetComponentInParent<T>(bool includeInactive) { return (T)(object)GetComponentInParent(typeof(T), includeInactive); }
        public Component[] GetComponentsInParent(Type type, bool includeInactive = false)
        {
            List<Component> r = new List<Component>();
            for (Transform t = m_Transform; t != null; t = t.m_Parent)
                if (includeInactive || t.m_GameObject.activeInHierarchy) r.AddRange(t.m_GameObject.GetComponents(type));
            return r.ToArray();
        }
        public T[] GetComponentsInParent<T>() { return GetComponentsInParent<T>(false); }
        public T[] GetComponentsInParent<T>(bool includeInactive) { return GetComponentsInParent(typeof(T), includeInactive).Cast<T>().ToArray(); }

        // ---- messages ----
        public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            bool any = false;
            if (!m_IsTemplate && !activeInHierarchy) return;   // messages are not sent to inactive objects
            foreach (Component c in m_Components.ToArray())
            {
                if (c.m_Destroyed || !(c is MonoBehaviour mb)) continue;
                if (EngineLoop.InvokeByName(mb, methodName, value, true)) any = true;
            }
            if (!any && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }
        /// <summary>
        /// The options argument is ignored: each object on the way up is messaged with
        /// DontRequireReceiver, so no error is logged when nothing answers, unlike Unity with
        /// RequireReceiver.
        /// </summary>
        public void SendMessageUpwards(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            for (Transform t = m_Transform; t != null; t = t.m_Parent)
                t.m_GameObject.SendMessage(methodName, value, SendMessageOptions.DontRequireReceiver);
        }
        public void BroadcastMessage(string methodName) { BroadcastMessage(methodName, null, SendMessageOptions.RequireReceiver); }
        public void BroadcastMessage(string methodName, object parameter) { BroadcastMessage(methodName, parameter, SendMessageOptions.RequireReceiver); }
        public void BroadcastMessage(string methodName, SendMessageOptions options) { BroadcastMessage(methodName, null, options); }
        /// <summary>
        /// The options are ignored here too, so a broadcast that no component receives never logs
        /// an error.
        /// </summary>
        public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options)
        {
            foreach (GameObject g in EngineLoop.Walk(this, false).ToList())
                g.SendMessage(methodName, parameter, SendMessageOptions.DontRequireReceiver);
        }

        // ---- static finders ----
        public static GameObject Find(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            bool rootOnly = name.StartsWith("/");
            string path = name.TrimStart('/');
            string[] parts = path.Split('/');
            foreach (GameObject root in EngineLoop.SceneRoots())
            {
                if (!root.activeInHierarchy) continue;
                foreach (GameObject g in EngineLoop.Walk(root, false))
                {
                    if (rootOnly && g != root) break;
                    if (g.m_Name != parts[parts.Length - 1]) continue;
                    if (parts.Length == 1) return g;
                    Transform t = g.m_Transform;
                    bool ok = true;
                    for (int i = parts.Length - 2; i >= 0; i--)
                    {
                        t = t.m_Parent;
                        if (t == null || t.m_GameObject.m_Name != parts[i]) { ok = false; break; }
                    }
                    if (ok && (!rootOnly || t.m_Parent == null)) return g;
                }
            }
            return null;
        }
        public static GameObject FindWithTag(string tag) { return FindGameObjectWithTag(tag); }
        public static GameObject FindGameObjectWithTag(string tag) { return FindGameObjectsWithTag(tag).FirstOrDefault(); }
        /// <summary>
        /// An undefined tag just gives an empty array here, where Unity throws.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            return EngineLoop.LiveGameObjects().Where(g => g.activeInHierarchy && g.m_Tag == tag).ToArray();
        }

        /// <summary>
        /// Only an empty object named after the type is made, without the mesh, renderer and
        /// collider that Unity adds.
        /// </summary>
        public static GameObject CreatePrimitive(PrimitiveType type)
        {
            return new GameObject(type.ToString());
        }
    }

    public enum PrimitiveType { Sphere, Capsule, Cylinder, Cube, Plane, Quad }
}
