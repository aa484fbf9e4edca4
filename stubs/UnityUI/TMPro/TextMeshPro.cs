// Stand-in for TextMesh Pro (TMPro.TextMeshPro): the TextMesh Pro label drawn in the world by the MeshRenderer beside
// it; a TMP_Text holding its values, drawing nothing. Its sorting order is the renderer's.
using UnityEngine;

namespace TMPro
{
    [RequireComponent(typeof(MeshRenderer))]
    public class TextMeshPro : TMP_Text
    {
        int m_sortingOrder;

        public int sortingOrder
        {
            get
            {
                MeshRenderer r = GetComponent<MeshRenderer>();
                return r != null ? r.sortingOrder : m_sortingOrder;
            }
            set
            {
                m_sortingOrder = value;
                MeshRenderer r = GetComponent<MeshRenderer>();
                if (r != null) r.sortingOrder = value;
            }
        }
    }
}
