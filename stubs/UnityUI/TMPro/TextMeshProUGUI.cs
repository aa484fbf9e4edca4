// Stand-in for TextMesh Pro (TMPro.TextMeshProUGUI): the TextMesh Pro label of a UI canvas; a TMP_Text holding its
// values, drawing nothing. BaseMaterial and updateNewMaterial are members the game's copy of TextMesh Pro adds: the
// label's base (font) material, and setting a new one.
using UnityEngine;

namespace TMPro
{
    public class TextMeshProUGUI : TMP_Text
    {
        public Material BaseMaterial
        {
            get { return fontSharedMaterial; }
        }

        public void updateNewMaterial(Material mat)
        {
            fontSharedMaterial = mat;
        }
    }
}
