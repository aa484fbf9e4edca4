// Stand-in for the Unity engine (UnityEngine.Canvas, UnityEngine.RenderMode): the root of a UI tree. Keeps its render
// mode, sorting (order, layer name, override) and camera; nothing is drawn.
namespace UnityEngine
{
    public enum RenderMode
    {
        ScreenSpaceOverlay = 0,
        ScreenSpaceCamera = 1,
        WorldSpace = 2
    }

    public sealed class Canvas : Behaviour
    {
        [SerializeField] RenderMode m_RenderMode = RenderMode.ScreenSpaceOverlay;
        [SerializeField] int m_SortingOrder;
        [SerializeField] string m_SortingLayerName = "Default";
        [SerializeField] bool m_OverrideSorting;
        [SerializeField, HideInInspector] Camera m_WorldCamera;

        public RenderMode renderMode { get { return m_RenderMode; } set { m_RenderMode = value; } }
        public int sortingOrder { get { return m_SortingOrder; } set { m_SortingOrder = value; } }
        public string sortingLayerName { get { return m_SortingLayerName; } set { m_SortingLayerName = value; } }
        public bool overrideSorting { get { return m_OverrideSorting; } set { m_OverrideSorting = value; } }
        public Camera worldCamera { get { return m_WorldCamera; } set { m_WorldCamera = value; } }
    }
}
