// Stand-in for the Unity engine (UnityEngine.UI.Graphic): the base of the drawable UI components. Keeps color, material
// and raycastTarget. Nothing is drawn: marking it dirty only calls the registered dirty-layout callbacks, and
// SetNativeSize leaves the rect as it is (Image gives it the sprite's size).
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        static Material s_DefaultUI;

        [SerializeField] protected Material m_Material;
        [SerializeField] Color m_Color = Color.white;
        [SerializeField] bool m_RaycastTarget = true;

        [NonSerialized] UnityAction m_OnDirtyLayoutCallback;

        // The material used when none is set, one for all graphics, as in the engine.
        public static Material defaultGraphicMaterial
        {
            get
            {
                if (s_DefaultUI == null)
                {
                    s_DefaultUI = new Material(Shader.Find("UI/Default"));
                    s_DefaultUI.name = "Default UI Material";
                }
                return s_DefaultUI;
            }
        }

        public virtual Color color
        {
            get { return m_Color; }
            set { m_Color = value; }
        }

        public virtual bool raycastTarget
        {
            get { return m_RaycastTarget; }
            set { m_RaycastTarget = value; }
        }

        public virtual Material material
        {
            get { return m_Material != null ? m_Material : defaultGraphicMaterial; }
            set { m_Material = value; }
        }

        public virtual Texture mainTexture
        {
            get { return null; }
        }

        public RectTransform rectTransform
        {
            get { return transform as RectTransform; }
        }

        public virtual void SetAllDirty()
        {
            SetLayoutDirty();
        }

        public virtual void SetLayoutDirty()
        {
            if (m_OnDirtyLayoutCallback != null) m_OnDirtyLayoutCallback();
        }

        public void RegisterDirtyLayoutCallback(UnityAction action)
        {
            m_OnDirtyLayoutCallback += action;
        }

        // Nothing is drawn, so there is no size to match: the rect keeps its size.
        public virtual void SetNativeSize()
        {
        }
    }
}
