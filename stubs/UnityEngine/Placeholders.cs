// Stand-in for the Unity engine's prefab art: a copy of a prefab template gets, for each null serialized reference
// (public or [SerializeField], not [HideInInspector], of type GameObject, Transform/RectTransform or a concrete
// Component type) of each component, a blank child object named after the field that carries that type, so a screen
// opens without its art; a child that the prefab file already names after the field is wired instead; a field the prefab
// file sets to null stays null. Arrays and lists stay empty.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Placeholders
    {
        /// <summary>How many levels of placeholders may be made inside placeholders (their own null fields).</summary>
        public static int MaxDepth { get; set; } = 2;
        /// <summary>At most this many placeholders are made for one copy.</summary>
        public static int MaxCount { get; set; } = 2000;

        /// <summary>Fills the null references of every component under root (root should not be live yet, or the
        /// placeholders' Awake runs at once).</summary>
        public static void Fill(GameObject root)
        {
            int count = 0;
            foreach (GameObject g in EngineLoop.Walk(root, true).ToList())
                foreach (Component c in g.m_Components.ToArray())
                    FillComponent(c, 0, ref count);
        }

        static void FillComponent(Component c, int depth, ref int count)
        {
            if (c is Transform || c.m_Destroyed) return;
            foreach (FieldInfo f in SerializedFields.Of(c.GetType()))
            {
                if (count >= MaxCount) return;
                Type t = f.FieldType;
                if (!(t == typeof(GameObject) || t == typeof(Material) || typeof(Component).IsAssignableFrom(t))) continue;
                if (t.IsAbstract || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour)) continue;
                if (f.IsDefined(typeof(HideInInspector), false) || (c.m_KeepNull != null && c.m_KeepNull.Contains(f.Name))) continue;
                Object cur = f.GetValue(c) as Object;
                if (cur) continue;
                if (t == typeof(Material)) { f.SetValue(c, new Material(Shader.Find(string.Empty))); continue; } // a null Material field gets a blank one (with a blank shader: every material has one)
                Transform named = c.m_GameObject.m_Transform.m_Children.Find(x => x.m_GameObject.name == f.Name);
                if (named != null)
                {
                    GameObject g = named.m_GameObject;
                    f.SetValue(c, t == typeof(GameObject) ? g : t == typeof(Transform) || t == typeof(RectTransform) ? (Object)named : g.GetComponent(t) ?? g.AddComponent(t));
                    continue;
                }
                bool rect = c.m_GameObject.m_Transform is RectTransform || t == typeof(RectTransform);
                GameObject child = new GameObject(f.Name, rect, c.m_GameObject.m_IsTemplate);
                child.m_Placeholder = true;
                Transform ct = child.m_Transform;
                ct.m_Parent = c.m_GameObject.m_Transform;
                c.m_GameObject.m_Transform.m_Children.Add(ct);
                count++;
                Object value;
                if (t == typeof(GameObject)) value = child;
                else if (t == typeof(Transform) || t == typeof(RectTransform)) value = child.m_Transform;
                else value = child.AddComponent(t);
                f.SetValue(c, value);
                if (depth + 1 <= MaxDepth)
                    foreach (Component cc in child.m_Components.ToArray()) FillComponent(cc, depth + 1, ref count);
            }
        }
    }
}
