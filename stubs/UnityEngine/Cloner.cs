// Stand-in for the Unity engine's Object.Instantiate: a deep copy of a GameObject's hierarchy with its components and
// their serialized field values; references pointing inside the copied hierarchy are remapped to the copies. A copy
// of a prefab template also gets placeholder children for its null references (see Placeholders).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    internal static class Cloner
    {
        internal static Object Clone(Object original, Transform parent, bool worldPositionStays, Vector3? position, Quaternion? rotation)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject srcGo = original as GameObject;
            Component srcComp = original as Component;
            if (srcGo is null && srcComp is null) return CloneAsset(original);
            if (srcGo is null) srcGo = srcComp.m_GameObject;

            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            List<KeyValuePair<Component, Component>> pairs = new List<KeyValuePair<Component, Component>>();
            GameObject root = CopyTree(srcGo, map, pairs);
            root.m_Name = srcGo.m_Name + "(Clone)";
            foreach (var p in pairs)
            {
                if (p.Key is Behaviour sb) ((Behaviour)p.Value).m_Enabled = sb.m_Enabled;
                SerializedFields.Copy(p.Key, p.Value, map);
                if (p.Key is ICloneCallback cb) cb.OnCloned(p.Value, map);
            }
            if (srcGo.m_IsTemplate) Placeholders.Fill(root);

            // place it
            Transform rt = root.m_Transform;
            Transform st = srcGo.m_Transform;
            if (parent != null)
            {
                rt.m_Parent = parent;
                parent.m_Children.Add(rt);
            }
            if (position.HasValue)
            {
                rt.position = position.Value;
                rt.rotation = rotation ?? Quaternion.identity;
            }
            else if (parent != null && worldPositionStays)
            {
                rt.position = st.position;
                rt.rotation = st.rotation;
            }

            // bring it to life
            bool template = parent != null && parent.m_GameObject.m_IsTemplate;
            if (!template)
            {
                EngineLoop.SetTemplateState(root, false);
                if (root.activeInHierarchy) EngineLoop.HierarchyActiveChanged(root, true);
            }

            if (srcComp is null) return root;
            Object result;
            return map.TryGetValue(srcComp, out result) ? result : null;
        }

        static GameObject CopyTree(GameObject src, Dictionary<Object, Object> map, List<KeyValuePair<Component, Component>> pairs)
        {
            GameObject g = new GameObject(src.m_Name, src.m_Transform is RectTransform, true);
            g.m_Tag = src.m_Tag;
            g.m_Layer = src.m_Layer;
            g.m_ActiveSelf = src.m_ActiveSelf;
            g.m_Placeholder = src.m_Placeholder;
            g.isStatic = src.isStatic;
            g.hideFlags = src.hideFlags;
            g.m_Transform.CopyTransformFrom(src.m_Transform);
            map[src] = g;
            map[src.m_Transform] = g.m_Transform;
            foreach (Component c in src.m_Components)
            {
                if (c is Transform || c.m_Destroyed) continue;
                Component copy = EngineLoop.CreateComponent(c.GetType(), g);
                copy.m_KeepNull = c.m_KeepNull;
                g.m_Components.Add(copy);
                map[c] = copy;
                pairs.Add(new KeyValuePair<Component, Component>(c, copy));
            }
            foreach (Transform ch in src.m_Transform.m_Children)
            {
                if (ch.m_Destroyed) continue;
                GameObject cg = CopyTree(ch.m_GameObject, map, pairs);
                cg.m_Transform.m_Parent = g.m_Transform;
                g.m_Transform.m_Children.Add(cg.m_Transform);
            }
            return g;
        }

        static Object CloneAsset(Object original)
        {
            Object copy = original.CloneAsset();
            copy.m_Name = original.m_Name + "(Clone)";
            return copy;
        }
    }

    /// <summary>Implemented by engine stand-in components whose state is not in serialized fields: called after the
    /// serialized fields of a copy were set, with the map from original objects to copies.</summary>
    public interface ICloneCallback
    {
        void OnCloned(Component copy, IReadOnlyDictionary<Object, Object> map);
    }
}
