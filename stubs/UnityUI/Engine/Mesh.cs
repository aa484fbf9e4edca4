// Stand-in for the Unity engine (UnityEngine.Mesh): keeps vertices, triangles, uvs, colors, normals and tangents (as
// copies, like the engine's arrays); RecalculateBounds and RecalculateNormals compute them from the vertices. Nothing is
// uploaded or drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Mesh : Object
    {
        Vector3[] m_Vertices = new Vector3[0];
        int[] m_Triangles = new int[0];
        Vector2[] m_Uv = new Vector2[0];
        Vector2[] m_Uv2 = new Vector2[0];
        Color32[] m_Colors = new Color32[0];
        Vector3[] m_Normals = new Vector3[0];
        Vector4[] m_Tangents = new Vector4[0];
        Bounds m_Bounds;
        bool m_Dynamic;

        public Mesh()
        {
        }

        static T[] Copy<T>(T[] a) { return a == null ? new T[0] : (T[])a.Clone(); }

        public Vector3[] vertices { get { return Copy(m_Vertices); } set { m_Vertices = Copy(value); } }

        public int[] triangles
        {
            get { return Copy(m_Triangles); }
            set
            {
                int[] t = Copy(value);
                foreach (int i in t)
                {
                    if (i < 0 || i >= m_Vertices.Length)
                    {
                        Debug.LogError("Failed setting triangles. Some indices are referencing out of bounds vertices.");
                        return;
                    }
                }
                m_Triangles = t;
                RecalculateBounds();
            }
        }

        /// <summary>
        /// This stub keeps uv, uv2, color, normal and tangent arrays of any length, while Unity
        /// logs an error and leaves the mesh unchanged when such an array's length differs from the
        /// vertex count.
        /// </summary>
        public Vector2[] uv { get { return Copy(m_Uv); } set { m_Uv = Copy(value); } }

        public Vector2[] uv2 { get { return Copy(m_Uv2); } set { m_Uv2 = Copy(value); } }

        public Color32[] colors32 { get { return Copy(m_Colors); } set { m_Colors = Copy(value); } }

        public Color[] colors
        {
            get
            {
                Color[] c = new Color[m_Colors.Length];
                for (int i = 0; i < c.Length; i++) c[i] = m_Colors[i];
                return c;
            }
            set
            {
                Color[] v = value ?? new Color[0];
                m_Colors = new Color32[v.Length];
                for (int i = 0; i < v.Length; i++) m_Colors[i] = v[i];
            }
        }

        public void SetColors(List<Color32> inColors)
        {
            m_Colors = inColors == null ? new Color32[0] : inColors.ToArray();
        }

        public Vector3[] normals { get { return Copy(m_Normals); } set { m_Normals = Copy(value); } }

        public Vector4[] tangents { get { return Copy(m_Tangents); } set { m_Tangents = Copy(value); } }

        public Bounds bounds { get { return m_Bounds; } set { m_Bounds = value; } }

        // A hint that the mesh changes often; kept, nothing else follows from it.
        public void MarkDynamic()
        {
            m_Dynamic = true;
        }

        public void Clear()
        {
            m_Vertices = new Vector3[0];
            m_Triangles = new int[0];
            m_Uv = new Vector2[0];
            m_Uv2 = new Vector2[0];
            m_Colors = new Color32[0];
            m_Normals = new Vector3[0];
            m_Tangents = new Vector4[0];
            m_Bounds = new Bounds(Vector3.zero, Vector3.zero);
        }

        // The box around all vertices.
        public void RecalculateBounds()
        {
            if (m_Vertices.Length == 0)
            {
                m_Bounds = new Bounds(Vector3.zero, Vector3.zero);
                return;
            }
            Vector3 min = m_Vertices[0], max = m_Vertices[0];
            foreach (Vector3 v in m_Vertices)
            {
                min = new Vector3(Math.Min(min.x, v.x), Math.Min(min.y, v.y), Math.Min(min.z, v.z));
                max = new Vector3(Math.Max(max.x, v.x), Math.Max(max.y, v.y), Math.Max(max.z, v.z));
            }
            m_Bounds = new Bounds(
                new Vector3((min.x + max.x) * 0.5f, (min.y + max.y) * 0.5f, (min.z + max.z) * 0.5f),
                new Vector3(max.x - min.x, max.y - min.y, max.z - min.z));
        }

        // Each vertex gets the normalized sum of the face normals of the triangles that use it.
        public void RecalculateNormals()
        {
            Vector3[] n = new Vector3[m_Vertices.Length];
            for (int t = 0; t + 2 < m_Triangles.Length; t += 3)
            {
                int i0 = m_Triangles[t], i1 = m_Triangles[t + 1], i2 = m_Triangles[t + 2];
                Vector3 a = m_Vertices[i0], b = m_Vertices[i1], c = m_Vertices[i2];
                float ux = b.x - a.x, uy = b.y - a.y, uz = b.z - a.z;
                float vx = c.x - a.x, vy = c.y - a.y, vz = c.z - a.z;
                Vector3 f = new Vector3(uy * vz - uz * vy, uz * vx - ux * vz, ux * vy - uy * vx);
                foreach (int i in new[] { i0, i1, i2 })
                    n[i] = new Vector3(n[i].x + f.x, n[i].y + f.y, n[i].z + f.z);
            }
            for (int i = 0; i < n.Length; i++)
            {
                float len = (float)Math.Sqrt(n[i].x * n[i].x + n[i].y * n[i].y + n[i].z * n[i].z);
                n[i] = len > 1e-12f ? new Vector3(n[i].x / len, n[i].y / len, n[i].z / len) : Vector3.zero;
            }
            m_Normals = n;
        }
    }
}
