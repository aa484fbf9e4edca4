// Stand-in for the Unity engine (UnityEngine.UI.Text): a label that keeps its text, font, size, alignment and line spacing
// (rich-text tags take no room). Nothing is drawn; preferredWidth/preferredHeight are a plain estimate from the characters
// (see TextEstimate). Changing what affects the size calls the registered dirty-layout callbacks.
namespace UnityEngine.UI
{
    public class Text : MaskableGraphic
    {
        [SerializeField] Font m_Font;
        [SerializeField] int m_FontSize = 14;
        [SerializeField] TextAnchor m_Alignment = TextAnchor.UpperLeft;
        [SerializeField] bool m_RichText = true;
        [SerializeField] float m_LineSpacing = 1f;
        [SerializeField] protected string m_Text = string.Empty;

        public virtual string text
        {
            get { return m_Text; }
            set
            {
                string v = value ?? string.Empty;
                if (m_Text == v) return;
                m_Text = v;
                SetLayoutDirty();
            }
        }

        public Font font
        {
            get { return m_Font; }
            set
            {
                if (m_Font == value) return;
                m_Font = value;
                SetAllDirty();
            }
        }

        public int fontSize
        {
            get { return m_FontSize; }
            set
            {
                if (m_FontSize == value) return;
                m_FontSize = value;
                SetLayoutDirty();
            }
        }

        public TextAnchor alignment
        {
            get { return m_Alignment; }
            set { if (m_Alignment != value) { m_Alignment = value; SetLayoutDirty(); } }
        }

        public float lineSpacing
        {
            get { return m_LineSpacing; }
            set { if (m_LineSpacing != value) { m_LineSpacing = value; SetLayoutDirty(); } }
        }

        public override Texture mainTexture
        {
            get { return null; }
        }

        public virtual float preferredWidth
        {
            get { return TextEstimate.PreferredWidth(m_Text, m_FontSize, m_RichText); }
        }

        // Wrapped at the rect's width.
        public virtual float preferredHeight
        {
            get
            {
                RectTransform rt = rectTransform;
                float wrap = rt != null ? rt.rect.width : 0f;
                return TextEstimate.PreferredHeight(m_Text, m_FontSize, m_RichText, wrap, m_LineSpacing);
            }
        }
    }
}
