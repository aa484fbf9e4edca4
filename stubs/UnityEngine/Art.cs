// Stand-in for the Unity engine's art assets (UnityEngine.Texture, Font, AudioClip): blank placeholders that keep
// what is set on them. Nothing is drawn or played.
using System;

namespace UnityEngine
{
    public class Texture : Object
    {
        internal int m_Width, m_Height;
        public virtual int width { get { return m_Width; } set { m_Width = value; } }
        public virtual int height { get { return m_Height; } set { m_Height = value; } }
        public TextureWrapMode wrapMode { get; set; }
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
        public int anisoLevel { get; set; } = 1;
        public float mipMapBias { get; set; }
        public Vector2 texelSize { get { return new Vector2(m_Width == 0 ? 0 : 1f / m_Width, m_Height == 0 ? 0 : 1f / m_Height); } }
        /// <summary>
        /// Always gives IntPtr.Zero in this stub, where Unity returns the texture's native graphics
        /// handle.
        /// </summary>
        public IntPtr GetNativeTexturePtr() { return IntPtr.Zero; }
    }

    public sealed class Font : Object
    {
        public Font() { }
        public Font(string name) { m_Name = name; }
        public Material material { get; set; }
        public string[] fontNames { get; set; } = new string[0];
        public bool dynamic { get { return true; } }
        public int fontSize { get; set; } = 14;
        public static Font CreateDynamicFontFromOSFont(string fontname, int size) { return new Font(fontname) { fontSize = size }; }
        /// <summary>
        /// Gives an empty array here, unlike Unity, which lists the fonts installed on the system.
        /// </summary>
        public static string[] GetOSInstalledFontNames() { return new string[0]; }
        /// <summary>
        /// Reports every character as present, where Unity checks whether the font has a glyph for
        /// it.
        /// </summary>
        public bool HasCharacter(char c) { return true; }
        public void RequestCharactersInTexture(string characters) { }
        public void RequestCharactersInTexture(string characters, int size) { }
        public void RequestCharactersInTexture(string characters, int size, FontStyle style) { }
    }

    public enum FontStyle { Normal = 0, Bold = 1, Italic = 2, BoldAndItalic = 3 }

    public sealed class AudioClip : Object
    {
        public float length { get; set; }
        public int samples { get; set; }
        public int channels { get; set; } = 1;
        public int frequency { get; set; } = 44100;
        public bool LoadAudioData() { return true; }
        public bool UnloadAudioData() { return true; }
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { m_Name = name, samples = lengthSamples, channels = channels, frequency = frequency, length = frequency == 0 ? 0 : (float)lengthSamples / frequency };
        }
    }
}
