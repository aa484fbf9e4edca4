// Stand-in for the Unity engine (UnityEngine.SpriteRenderer): keeps a sprite and its tint color besides the Renderer
// values; draws nothing. Its bounds follow the sprite.
namespace UnityEngine
{
    public sealed class SpriteRenderer : Renderer
    {
        [SerializeField] Sprite m_Sprite;
        [SerializeField] Color m_Color = Color.white;

        public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; } }
        public Color color { get { return m_Color; } set { m_Color = value; } }

        internal override Bounds LocalBounds()
        {
            if (m_Sprite != null) return m_Sprite.bounds;
            return base.LocalBounds();
        }
    }
}
