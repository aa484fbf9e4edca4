// Stand-in for the Unity engine (UnityEngine.Sprite): a rectangle of a texture with pivot, border and size in world
// units; nothing is drawn.
using System;

namespace UnityEngine
{
    public sealed class Sprite : Object
    {
        Texture2D m_Texture;
        Rect m_Rect;
        Vector2 m_Pivot;
        float m_PixelsPerUnit = 100f;
        Vector4 m_Border;

        public Sprite() { }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) { return Create(texture, rect, pivot, 100f, 0u, SpriteMeshType.Tight, Vector4.zero); }
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit) { return Create(texture, rect, pivot, pixelsPerUnit, 0u, SpriteMeshType.Tight, Vector4.zero); }
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit, uint extrude) { return Create(texture, rect, pivot, pixelsPerUnit, extrude, SpriteMeshType.Tight, Vector4.zero); }
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit, uint extrude, SpriteMeshType meshType) { return Create(texture, rect, pivot, pixelsPerUnit, extrude, meshType, Vector4.zero); }
        /// <summary>
        /// The extrude and meshType arguments are ignored and no mesh is built; in Unity they
        /// decide the outline and padding of the mesh the sprite is drawn with.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit, uint extrude, SpriteMeshType meshType, Vector4 border)
        {
            if (texture == null) return null;
            return new Sprite
            {
                m_Name = texture.name,
                m_Texture = texture,
                m_Rect = rect,
                m_Pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height),
                m_PixelsPerUnit = pixelsPerUnit <= 0f ? 100f : pixelsPerUnit,
                m_Border = border
            };
        }

        internal static Sprite Placeholder(string name)
        {
            Texture2D t = Texture2D.Placeholder(name);
            Sprite s = Create(t, new Rect(0, 0, t.width, t.height), new Vector2(0.5f, 0.5f));
            s.m_Name = name;
            return s;
        }

        public Texture2D texture { get { return m_Texture; } }
        public Texture2D associatedAlphaSplitTexture { get { return null; } }
        public Rect rect { get { return m_Rect; } }
        public Rect textureRect { get { return m_Rect; } }
        public Vector2 textureRectOffset { get { return Vector2.zero; } }
        public Vector2 pivot { get { return m_Pivot; } }
        public float pixelsPerUnit { get { return m_PixelsPerUnit; } }
        public Vector4 border { get { return m_Border; } }
        public bool packed { get { return false; } }
        public Bounds bounds
        {
            get
            {
                Vector2 size = new Vector2(m_Rect.width / m_PixelsPerUnit, m_Rect.height / m_PixelsPerUnit);
                Vector2 center = new Vector2((m_Rect.width / 2f - m_Pivot.x) / m_PixelsPerUnit, (m_Rect.height / 2f - m_Pivot.y) / m_PixelsPerUnit);
                return new Bounds(center, size);
            }
        }
        /// <summary>
        /// These three give empty arrays in this stub, while Unity returns the sprite's mesh data,
        /// which has at least one quad of vertices and triangles.
        /// </summary>
        public Vector2[] uv { get { return new Vector2[0]; } }
        public Vector2[] vertices { get { return new Vector2[0]; } }
        public ushort[] triangles { get { return new ushort[0]; } }
    }
}
