// Stand-in for the Unity engine (UnityEngine.UI.HorizontalOrVerticalLayoutGroup): keeps the spacing of a row or column
// layout; children are not moved.
namespace UnityEngine.UI
{
    public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
    {
        [SerializeField] protected float m_Spacing = 0;

        public float spacing { get { return m_Spacing; } set { m_Spacing = value; } }
    }
}
