// Stand-in for the Unity engine (UnityEngine.UI.Image): keeps the sprite, override sprite, image type, fill amount and
// method and preserveAspect; SetNativeSize gives the rect the sprite's size. Nothing is drawn.
namespace UnityEngine.UI
{
    public class Image : MaskableGraphic
    {
        public enum Type
        {
            Simple,
            Sliced,
            Tiled,
            Filled
        }

        public enum FillMethod
        {
            Horizontal,
            Vertical,
            Radial90,
            Radial180,
            Radial360
        }

        [SerializeField] Sprite m_Sprite;
        [System.NonSerialized] Sprite m_OverrideSprite;
        [SerializeField] Type m_Type = Type.Simple;
        [SerializeField] bool m_PreserveAspect;
        [SerializeField] FillMethod m_FillMethod = FillMethod.Radial360;
        [SerializeField] float m_FillAmount = 1.0f;

        public Sprite sprite
        {
            get { return m_Sprite; }
            set
            {
                if (m_Sprite == value) return;
                m_Sprite = value;
                SetAllDirty();
            }
        }

        public Sprite overrideSprite
        {
            get { return m_OverrideSprite == null ? sprite : m_OverrideSprite; }
            set
            {
                if (m_OverrideSprite == value) return;
                m_OverrideSprite = value;
                SetAllDirty();
            }
        }

        /// <summary>
        /// Type, preserveAspect, fillMethod and fillAmount are only stored in this stub; in Unity
        /// their setters also mark the graphic's vertices dirty when the value changes.
        /// </summary>
        public Type type
        {
            get { return m_Type; }
            set { m_Type = value; }
        }

        public bool preserveAspect
        {
            get { return m_PreserveAspect; }
            set { m_PreserveAspect = value; }
        }

        public FillMethod fillMethod
        {
            get { return m_FillMethod; }
            set { m_FillMethod = value; }
        }

        public float fillAmount
        {
            get { return m_FillAmount; }
            set { m_FillAmount = Mathf.Clamp01(value); }
        }

        /// <summary>
        /// With no sprite this stub returns null, while Unity's Image falls back to its material's
        /// texture or a white texture.
        /// </summary>
        public override Texture mainTexture
        {
            get
            {
                Sprite s = overrideSprite;
                return s != null ? s.texture : null;
            }
        }

        // Gives the rect the pixel size of the sprite, as the engine does.
        public override void SetNativeSize()
        {
            Sprite s = overrideSprite;
            RectTransform rt = rectTransform;
            if (s == null || rt == null) return;
            rt.anchorMax = rt.anchorMin;
            rt.sizeDelta = new Vector2(s.rect.width, s.rect.height);
            SetAllDirty();
        }
    }
}
