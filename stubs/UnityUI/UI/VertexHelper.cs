// Stand-in for the Unity engine (UnityEngine.UI.VertexHelper): builds a mesh from UI vertices. Keeps positions, colors,
// uvs, normals, tangents and triangle indices in lists, reads them from a Mesh and writes them into one (FillMesh).
using System;
using System.Collections.Generic;

namespace UnityEngine.UI
{
    public class VertexHelper : IDisposable
    {
        readonly List<Vector3> m_Positions = new List<Vector3>();
        readonly List<Color32> m_Colors = new List<Color32>();
        /// <summary>
        /// This stub keeps only two uv channels; Unity's VertexHelper also keeps uv2 and uv3 and
        /// copies them in and out of meshes and UIVertex values.
        /// </summary>
        readonly List<Vector2> m_Uv0S = new List<Vector2>();
        readonly List<Vector2> m_Uv1S = new List<Vector2>();
        readonly List<Vector3> m_Normals = new List<Vector3>();
        readonly List<Vector4> m_Tangents = new List<Vector4>();
        readonly List<int> m_Indices = new List<int>();

        public VertexHelper()
        {
        }

        // Starts from the mesh's vertices, colors, uvs, normals, tangents and triangles (missing channels get defaults).
        public VertexHelper(Mesh m)
        {
            Vector3[] verts = m.vertices;
            Color32[] colors = m.colors32;
            Vector2[] uv = m.uv;
            Vector2[] uv2 = m.uv2;
            Vector3[] normals = m.normals;
            Vector4[] tangents = m.tangents;
            for (int i = 0; i < verts.Length; i++)
            {
                m_Positions.Add(verts[i]);
                m_Colors.Add(i < colors.Length ? colors[i] : UIVertex.simpleVert.color);
                m_Uv0S.Add(i < uv.Length ? uv[i] : Vector2.zero);
                m_Uv1S.Add(i < uv2.Length ? uv2[i] : Vector2.zero);
                m_Normals.Add(i < normals.Length ? normals[i] : UIVertex.simpleVert.normal);
                m_Tangents.Add(i < tangents.Length ? tangents[i] : UIVertex.simpleVert.tangent);
            }
            m_Indices.AddRange(m.triangles);
        }

        public void Clear()
        {
            m_Positions.Clear();
            m_Colors.Clear();
            m_Uv0S.Clear();
            m_Uv1S.Clear();
            m_Normals.Clear();
            m_Tangents.Clear();
            m_Indices.Clear();
        }

        public int currentVertCount { get { return m_Positions.Count; } }

        public int currentIndexCount { get { return m_Indices.Count; } }

        public void PopulateUIVertex(ref UIVertex vertex, int i)
        {
            vertex.position = m_Positions[i];
            vertex.color = m_Colors[i];
            vertex.uv0 = m_Uv0S[i];
            vertex.uv1 = m_Uv1S[i];
            vertex.normal = m_Normals[i];
            vertex.tangent = m_Tangents[i];
        }

        public void SetUIVertex(UIVertex vertex, int i)
        {
            m_Positions[i] = vertex.position;
            m_Colors[i] = vertex.color;
            m_Uv0S[i] = vertex.uv0;
            m_Uv1S[i] = vertex.uv1;
            m_Normals[i] = vertex.normal;
            m_Tangents[i] = vertex.tangent;
        }

        public void FillMesh(Mesh mesh)
        {
            mesh.Clear();
            if (m_Positions.Count >= 65000)
                throw new ArgumentException("Mesh can not have more than 65000 vertices");
            mesh.vertices = m_Positions.ToArray();
            mesh.colors32 = m_Colors.ToArray();
            mesh.uv = m_Uv0S.ToArray();
            mesh.uv2 = m_Uv1S.ToArray();
            mesh.normals = m_Normals.ToArray();
            mesh.tangents = m_Tangents.ToArray();
            mesh.triangles = m_Indices.ToArray();
            mesh.RecalculateBounds();
        }

        public void Dispose()
        {
            Clear();
        }

        public void AddVert(Vector3 position, Color32 color, Vector2 uv0, Vector2 uv1, Vector3 normal, Vector4 tangent)
        {
            m_Positions.Add(position);
            m_Colors.Add(color);
            m_Uv0S.Add(uv0);
            m_Uv1S.Add(uv1);
            m_Normals.Add(normal);
            m_Tangents.Add(tangent);
        }

        public void AddVert(Vector3 position, Color32 color, Vector2 uv0)
        {
            AddVert(position, color, uv0, Vector2.zero, UIVertex.simpleVert.normal, UIVertex.simpleVert.tangent);
        }

        public void AddVert(UIVertex v)
        {
            AddVert(v.position, v.color, v.uv0, v.uv1, v.normal, v.tangent);
        }

        public void AddTriangle(int idx0, int idx1, int idx2)
        {
            m_Indices.Add(idx0);
            m_Indices.Add(idx1);
            m_Indices.Add(idx2);
        }

        // Adds four vertices and the two triangles (0,1,2) and (2,3,0) of the quad.
        public void AddUIVertexQuad(UIVertex[] verts)
        {
            int startIndex = currentVertCount;
            for (int i = 0; i < 4; i++) AddVert(verts[i]);
            AddTriangle(startIndex, startIndex + 1, startIndex + 2);
            AddTriangle(startIndex + 2, startIndex + 3, startIndex);
        }

        // Replaces the contents with a list of vertices taken three by three as triangles.
        public void AddUIVertexTriangleStream(List<UIVertex> verts)
        {
            if (verts == null) return;
            Clear();
            for (int i = 0; i < verts.Count; i++)
            {
                AddVert(verts[i]);
                m_Indices.Add(i);
            }
        }

        // Writes one vertex per triangle corner, in index order.
        public void GetUIVertexStream(List<UIVertex> stream)
        {
            if (stream == null) return;
            stream.Clear();
            for (int i = 0; i < m_Indices.Count; i++)
            {
                UIVertex v = new UIVertex();
                PopulateUIVertex(ref v, m_Indices[i]);
                stream.Add(v);
            }
        }
    }
}
