// Stand-in for the Unity engine (UnityEngine.UI.CanvasScaler): keeps how much a canvas would follow the screen's width
// or height (matchWidthOrHeight); nothing is rescaled.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class CanvasScaler : UIBehaviour
    {
        [SerializeField] protected float m_MatchWidthOrHeight = 0;

        public float matchWidthOrHeight { get { return m_MatchWidthOrHeight; } set { m_MatchWidthOrHeight = value; } }
    }
}
