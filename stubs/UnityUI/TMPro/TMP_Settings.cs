// Stand-in for TextMesh Pro (TMPro.TMP_Settings): the project-wide TextMesh Pro settings. The default font asset is a
// placeholder font with a placeholder distance-field material, made on first use.
using UnityEngine;

namespace TMPro
{
    public class TMP_Settings : Object
    {
        static TMP_FontAsset s_DefaultFontAsset;

        public static TMP_FontAsset defaultFontAsset
        {
            get
            {
                if (s_DefaultFontAsset == null)
                {
                    s_DefaultFontAsset = new TMP_FontAsset();
                    s_DefaultFontAsset.name = "Default Font Asset";
                    s_DefaultFontAsset.material = new Material(Shader.Find("TextMeshPro/Distance Field"));
                    s_DefaultFontAsset.material.name = "Default Font Material";
                }
                return s_DefaultFontAsset;
            }
        }
    }
}
