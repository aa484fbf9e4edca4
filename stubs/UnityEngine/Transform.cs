// Stand-in for the Unity engine (UnityEngine.Transform): position, rotation and scale of a GameObject in a parent/child
// hierarchy, with real TRS math for the world values, Find by path, sibling order and enumeration over children.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Transform m_Parent;
        internal readonly List<Transform> m_Children = new List<Transform>();
        internal Vector3 m_LocalPosition = Vector3.zero;
        internal Quaternion m_LocalRotation = Quaternion.identity;
        internal Vector3 m_LocalScale = Vector3.one;

        internal Transform() { }

        public bool hasChanged { get; set; }

        internal virtual void CopyTransformFrom(Transform other)
        {
            m_LocalPosition = other.m_LocalPosition;
            m_LocalRotation = other.m_LocalRotation;
            m_LocalScale = other.m_LocalScale;
        }

        // ---- local values ----
        public virtual Vector3 localPosition { get { return m_LocalPosition; } set { m_LocalPosition = value; hasChanged = true; } }
        public Quaternion localRotation { get { return m_LocalRotation; } set { m_LocalRotation = value; hasChanged = true; } }
        public Vector3 localScale { get { return m_LocalScale; } set { m_LocalScale = value; hasChanged = true; } }
        public Vector3 localEulerAngles { get { return m_LocalRotation.eulerAngles; } set { localRotation = Quaternion.Euler(value); } }

        // ---- world values ----
        public Vector3 position
        {
            get { return m_Parent == null ? localPosition : m_Parent.TransformPoint(localPosition); }
            set { localPosition = m_Parent == null ? value : m_Parent.InverseTransformPoint(value); }
        }
        public Quaternion rotation
        {
            get { return m_Parent == null ? m_LocalRotation : m_Parent.rotation * m_LocalRotation; }
            set { localRotation = m_Parent == null ? value : Quaternion.Inverse(m_Parent.rotation) * value; }
        }
        public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
        public Vector3 lossyScale
        {
            get { return m_Parent == null ? m_LocalScale : Vector3.Scale(m_Parent.lossyScale, m_LocalScale); }
        }
        public Vector3 forward { get { return rotation * Vector3.forward; } set { rotation = Quaternion.LookRotation(value); } }
        public Vector3 right { get { return rotation * Vector3.right; } set { rotation = Quaternion.FromToRotation(Vector3.right, value); } }
        public Vector3 up { get { return rotation * Vector3.up; } set { rotation = Quaternion.FromToRotation(Vector3.up, value); } }

        public Matrix4x4 localToWorldMatrix
        {
            get
            {
                Matrix4x4 m = Matrix4x4.TRS(m_LocalPosition, m_LocalRotation, m_LocalScale);
                return m_Parent == null ? m : m_Parent.localToWorldMatrix * m;
            }
        }
        public Matrix4x4 worldToLocalMatrix { get { return localToWorldMatrix.inverse; } }

        /// <summary>
        /// World scale is taken from lossyScale per axis, not from the full matrix, so under
        /// rotated parents with non-uniform scale this and the inverse and vector methods below
        /// give results other than Unity's, which include the skew.
        /// </summary>
        public Vector3 TransformPoint(Vector3 p) { return position + rotation * Vector3.Scale(lossyScale, p); }
        public Vector3 TransformPoint(float x, float y, float z) { return TransformPoint(new Vector3(x, y, z)); }
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 s = lossyScale;
            Vector3 v = Quaternion.Inverse(rotation) * (p - position);
            return new Vector3(Div(v.x, s.x), Div(v.y, s.y), Div(v.z, s.z));
        }
        public Vector3 InverseTransformPoint(float x, float y, float z) { return InverseTransformPoint(new Vector3(x, y, z)); }
        public Vector3 TransformDirection(Vector3 d) { return rotation * d; }
        public Vector3 InverseTransformDirection(Vector3 d) { return Quaternion.Inverse(rotation) * d; }
        public Vector3 TransformVector(Vector3 v) { return rotation * Vector3.Scale(lossyScale, v); }
        public Vector3 InverseTransformVector(Vector3 v)
        {
            Vector3 s = lossyScale;
            Vector3 r = Quaternion.Inverse(rotation) * v;
            return new Vector3(Div(r.x, s.x), Div(r.y, s.y), Div(r.z, s.z));
        }
        static float Div(float a, float b) { return b == 0f ? 0f : a / b; }

        public void SetPositionAndRotation(Vector3 position, Quaternion rotation) { this.position = position; this.rotation = rotation; }
        public void Translate(Vector3 translation) { Translate(translation, Space.Self); }
        public void Translate(Vector3 translation, Space relativeTo)
        {
            if (relativeTo == Space.World) position += translation;
            else position += TransformDirection(translation);
        }
        public void Translate(float x, float y, float z) { Translate(new Vector3(x, y, z), Space.Self); }
        public void Translate(float x, float y, float z, Space relativeTo) { Translate(new Vector3(x, y, z), relativeTo); }
        public void Translate(Vector3 translation, Transform relativeTo)
        {
            if (relativeTo != null) position += relativeTo.TransformDirection(translation); else position += translation;
        }
        public void Rotate(Vector3 eulers) { Rotate(eulers, Space.Self); }
        public void Rotate(Vector3 eulers, Space relativeTo)
        {
            Quaternion q = Quaternion.Euler(eulers);
            if (relativeTo == Space.Self) localRotation = localRotation * q;
            else rotation = q * rotation;
        }
        public void Rotate(float x, float y, float z) { Rotate(new Vector3(x, y, z), Space.Self); }
        public void Rotate(float x, float y, float z, Space relativeTo) { Rotate(new Vector3(x, y, z), relativeTo); }
        public void Rotate(Vector3 axis, float angle) { Rotate(axis, angle, Space.Self); }
        public void Rotate(Vector3 axis, float angle, Space relativeTo)
        {
            Quaternion q = Quaternion.AngleAxis(angle, axis);
            if (relativeTo == Space.Self) localRotation = localRotation * q;
            else rotation = q * rotation;
        }
        public void RotateAround(Vector3 point, Vector3 axis, float angle)
        {
            Quaternion q = Quaternion.AngleAxis(angle, axis);
            position = point + q * (position - point);
            rotation = q * rotation;
        }
        public void LookAt(Transform target) { if (target != null) LookAt(target.position, Vector3.up); }
        public void LookAt(Transform target, Vector3 worldUp) { if (target != null) LookAt(target.position, worldUp); }
        public void LookAt(Vector3 worldPosition) { LookAt(worldPosition, Vector3.up); }
        public void LookAt(Vector3 worldPosition, Vector3 worldUp)
        {
            Vector3 d = worldPosition - position;
            if (d.sqrMagnitude > 0f) rotation = Quaternion.LookRotation(d, worldUp);
        }

        // ---- hierarchy ----
        public Transform parent { get { return m_Parent; } set { SetParent(value, true); } }
        public Transform root { get { Transform t = this; while (t.m_Parent != null) t = t.m_Parent; return t; } }
        public int childCount { get { return m_Children.Count; } }

        public Transform GetChild(int index)
        {
            if (index < 0 || index >= m_Children.Count) throw new UnityException("Transform child out of bounds");
            return m_Children[index];
        }

        public void SetParent(Transform p) { SetParent(p, true); }
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (m_Destroyed) return;
            if (p == m_Parent) return;
            for (Transform a = p; a != null; a = a.m_Parent)
                if (a == this) { Debug.LogError("SetParent: a transform cannot be its own ancestor"); return; }
            GameObject go = m_GameObject;
            bool before = go.activeInHierarchy;
            Vector3 wp = position; Quaternion wr = rotation; Vector3 ws = lossyScale;
            if (m_Parent != null) m_Parent.m_Children.Remove(this);
            m_Parent = p;
            if (p != null)
            {
                p.m_Children.Add(this);
                if (go.m_IsTemplate != p.m_GameObject.m_IsTemplate) EngineLoop.SetTemplateState(go, p.m_GameObject.m_IsTemplate);
            }
            // The local scale is recovered by dividing by the parent's lossyScale, which in Unity
            // is also exact only when there is no skew from rotated, non-uniformly scaled parents.
            if (worldPositionStays)
            {
                position = wp;
                rotation = wr;
                Vector3 ps = p == null ? Vector3.one : p.lossyScale;
                m_LocalScale = new Vector3(ps.x == 0 ? ws.x : ws.x / ps.x, ps.y == 0 ? ws.y : ws.y / ps.y, ps.z == 0 ? ws.z : ws.z / ps.z);
            }
            hasChanged = true;
            bool after = go.activeInHierarchy;
            if (before != after && !go.m_IsTemplate) EngineLoop.HierarchyActiveChanged(go, after);
        }

        public void DetachChildren()
        {
            foreach (Transform c in m_Children.ToArray()) c.SetParent(null, true);
        }

        public Transform Find(string n)
        {
            if (n == null) return null;
            Transform t = this;
            foreach (string part in n.Split('/'))
            {
                if (part.Length == 0) continue;
                Transform found = null;
                foreach (Transform c in t.m_Children)
                    if (c.m_GameObject.m_Name == part) { found = c; break; }
                if (found == null) return null;
                t = found;
            }
            return t;
        }
        public Transform FindChild(string n) { return Find(n); }

        public bool IsChildOf(Transform p)
        {
            for (Transform t = this; t != null; t = t.m_Parent) if (t == p) return true;
            return false;
        }

        public int GetSiblingIndex() { return m_Parent == null ? EngineLoop.RootIndex(m_GameObject) : m_Parent.m_Children.IndexOf(this); }
        public void SetSiblingIndex(int index)
        {
            // Root transforms are left in place in this stub; Unity reorders them among the
            // scene's root objects.
            if (m_Parent == null) return;
            List<Transform> l = m_Parent.m_Children;
            l.Remove(this);
            if (index < 0) index = 0;
            if (index > l.Count) index = l.Count;
            l.Insert(index, this);
        }
        public void SetAsFirstSibling() { SetSiblingIndex(0); }
        public void SetAsLastSibling() { if (m_Parent != null) SetSiblingIndex(m_Parent.m_Children.Count); }

        /// <summary>
        /// The enumerator walks a copy of the child list, so reparenting children during a foreach
        /// visits every original child; Unity's enumerator reads the live list by index and can
        /// skip children that are moved away during the loop.
        /// </summary>
        public IEnumerator GetEnumerator() { return m_Children.ToArray().GetEnumerator(); }
    }

    public enum Space { World = 0, Self = 1 }
}
