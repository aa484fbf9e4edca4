// Stand-in for the Unity engine (UnityEngine.MeshFilter): holds the mesh a MeshRenderer would draw. Reading mesh gives
// this filter its own copy of a shared mesh (or a new empty mesh), as the engine does.
namespace UnityEngine
{
    public sealed class MeshFilter : Component
    {
        [SerializeField] Mesh m_SharedMesh;
        bool m_OwnsMesh;

        public Mesh sharedMesh
        {
            get { return m_SharedMesh; }
            set { m_SharedMesh = value; m_OwnsMesh = false; }
        }

        public Mesh mesh
        {
            get
            {
                if (m_SharedMesh == null)
                {
                    m_SharedMesh = new Mesh();
                    m_OwnsMesh = true;
                }
                else if (!m_OwnsMesh)
                {
                    Mesh copy = new Mesh();
                    copy.name = m_SharedMesh.name + " Instance";
                    copy.vertices = m_SharedMesh.vertices;
                    copy.uv = m_SharedMesh.uv;
                    copy.uv2 = m_SharedMesh.uv2;
                    copy.colors32 = m_SharedMesh.colors32;
                    copy.normals = m_SharedMesh.normals;
                    copy.tangents = m_SharedMesh.tangents;
                    copy.triangles = m_SharedMesh.triangles;
                    copy.bounds = m_SharedMesh.bounds;
                    m_SharedMesh = copy;
                    m_OwnsMesh = true;
                }
                return m_SharedMesh;
            }
            set
            {
                m_SharedMesh = value;
                m_OwnsMesh = true;
            }
        }
    }
}
