// Stand-in for TextMesh Pro (TMPro.TMP_FontAsset): a font asset; a named placeholder that keeps the material text in
// this font starts with and its glyph atlas texture.
using UnityEngine;

namespace TMPro
{
    public class TMP_FontAsset : Object
    {
        public Material material;

        public Texture2D atlas;
    }
}
