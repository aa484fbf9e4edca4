// Stand-in for the Unity engine (UnityEngine.UI.LayoutGroup): the base of the layout groups. Keeps padding and child
// alignment; children are not moved (no layout pass runs).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class LayoutGroup : UIBehaviour
    {
        [SerializeField] protected RectOffset m_Padding = new RectOffset();
        [SerializeField] protected TextAnchor m_ChildAlignment = TextAnchor.UpperLeft;

        public RectOffset padding
        {
            get { return m_Padding; }
            set { m_Padding = value; }
        }

        public TextAnchor childAlignment
        {
            get { return m_ChildAlignment; }
            set { m_ChildAlignment = value; }
        }
    }
}
