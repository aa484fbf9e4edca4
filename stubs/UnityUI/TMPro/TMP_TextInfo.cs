// Stand-in for TextMesh Pro (TMPro.TMP_TextInfo, TMP_CharacterInfo, TMP_MeshInfo): the result of a label's layout:
// per-character data (whether it is drawn, where its quad starts, its baseline) and the mesh data (vertices, uvs,
// vertex colors, triangles). Filled by TMP_Text.ForceMeshUpdate.
using UnityEngine;

namespace TMPro
{
    public class TMP_TextInfo
    {
        public int characterCount;
        public TMP_CharacterInfo[] characterInfo = new TMP_CharacterInfo[0];
        public TMP_MeshInfo[] meshInfo = new[] { new TMP_MeshInfo() };
    }

    public struct TMP_CharacterInfo
    {
        public bool isVisible;
        public int vertexIndex;
        public float baseLine;
    }

    public struct TMP_MeshInfo
    {
        public Vector3[] vertices;
        public Vector2[] uvs0;
        public Vector2[] uvs2;
        public Color32[] colors32;
        public int[] triangles;
    }
}
