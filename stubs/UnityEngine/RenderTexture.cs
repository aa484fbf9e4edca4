// Stand-in for the Unity engine (UnityEngine.RenderTexture): a render target that keeps its size; nothing renders into it.
namespace UnityEngine
{
    /// <summary>
    /// Keeps only size, format and a created flag; GetTemporary always makes a new texture, unlike
    /// Unity, which reuses pooled ones.
    /// </summary>
    public class RenderTexture : Texture
    {
        public static RenderTexture active { get; set; }
        public int depth { get; set; }
        public RenderTextureFormat format { get; set; }
        public int antiAliasing { get; set; } = 1;
        public bool useMipMap { get; set; }
        bool m_Created;

        public RenderTexture(int width, int height, int depth) : this(width, height, depth, RenderTextureFormat.Default) { }
        public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
        {
            m_Width = width; m_Height = height; this.depth = depth; this.format = format;
        }

        public bool Create() { m_Created = true; return true; }
        public void Release() { m_Created = false; }
        public bool IsCreated() { return m_Created; }
        public void DiscardContents() { }

        public static RenderTexture GetTemporary(int width, int height) { return new RenderTexture(width, height, 0); }
        public static RenderTexture GetTemporary(int width, int height, int depthBuffer) { return new RenderTexture(width, height, depthBuffer); }
        public static RenderTexture GetTemporary(int width, int height, int depthBuffer, RenderTextureFormat format) { return new RenderTexture(width, height, depthBuffer, format); }
        public static void ReleaseTemporary(RenderTexture temp) { if (temp != null) temp.Release(); }
    }

    public enum RenderTextureFormat { ARGB32 = 0, Depth = 1, ARGBHalf = 2, Default = 7, RGB565 = 4, ARGB4444 = 5, DefaultHDR = 9 }
}
