// Stand-in for the Unity engine (UnityEngine.MeshRenderer): the renderer of the mesh held by the MeshFilter beside it;
// keeps the Renderer values and draws nothing. Its bounds follow that mesh.
namespace UnityEngine
{
    public class MeshRenderer : Renderer
    {
        internal override Bounds LocalBounds()
        {
            MeshFilter f = GetComponent<MeshFilter>();
            if (f != null && f.sharedMesh != null) return f.sharedMesh.bounds;
            return base.LocalBounds();
        }
    }
}
