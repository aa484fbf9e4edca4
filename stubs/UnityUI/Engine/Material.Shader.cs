// Stand-in for the Unity engine (UnityEngine.Material, its shader part): the shader a material uses, the Material(Shader)
// constructor and the copy of the shader in Material(Material). The rest of Material is in stubs/UnityEngine/Material.cs.
namespace UnityEngine
{
    public partial class Material
    {
        [SerializeField] Shader m_Shader;

        public Material(Shader shader)
        {
            m_Shader = shader;
            if (shader != null) m_Name = shader.name;
        }

        public Shader shader
        {
            get { return m_Shader; }
            set { m_Shader = value; }
        }

        partial void CopyExtra(Material source)
        {
            m_Shader = source.m_Shader;
        }
    }
}
