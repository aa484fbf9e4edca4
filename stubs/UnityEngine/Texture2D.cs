// Stand-in for the Unity engine (UnityEngine.Texture2D): a texture that really keeps its pixels (SetPixel/GetPixel,
// Resize, PackTextures, PNG encode; LoadImage reads the size of a PNG/JPEG and leaves blank pixels). Nothing is drawn.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
    public class Texture2D : Texture
    {
        Color32[] m_Pixels;
        public TextureFormat format { get; private set; } = TextureFormat.RGBA32;
        public int mipmapCount { get; private set; } = 1;
        public bool alphaIsTransparency { get; set; }
        /// <summary>
        /// Always true in this stub; in Unity an imported texture without Read/Write enabled, or
        /// one after Apply with makeNoLongerReadable, reports false.
        /// </summary>
        public bool isReadable { get { return true; } }

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) : this(width, height, textureFormat, mipChain, false) { }
        /// <summary>
        /// Both mipChain and linear are ignored, so mipmapCount stays 1; Unity builds a full mip
        /// chain when mipChain is true.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain, bool linear)
        {
            format = textureFormat;
            Allocate(width, height);
        }

        void Allocate(int w, int h)
        {
            m_Width = Math.Max(0, w);
            m_Height = Math.Max(0, h);
            m_Pixels = new Color32[m_Width * m_Height];
        }

        static Texture2D s_White, s_Black;
        public static Texture2D whiteTexture { get { if (s_White == null) { s_White = new Texture2D(4, 4); s_White.Fill(Color.white); } return s_White; } }
        public static Texture2D blackTexture { get { if (s_Black == null) { s_Black = new Texture2D(4, 4); s_Black.Fill(Color.black); } return s_Black; } }

        void Fill(Color c) { Color32 p = c; for (int i = 0; i < m_Pixels.Length; i++) m_Pixels[i] = p; }

        internal static Texture2D Placeholder(string name)
        {
            Texture2D t = new Texture2D(4, 4) { m_Name = name };
            t.Fill(Color.white);
            return t;
        }

        int Index(int x, int y)
        {
            if (m_Width == 0 || m_Height == 0) return -1;
            x = wrapMode == TextureWrapMode.Clamp ? Mathf.Clamp(x, 0, m_Width - 1) : ((x % m_Width) + m_Width) % m_Width;
            y = wrapMode == TextureWrapMode.Clamp ? Mathf.Clamp(y, 0, m_Height - 1) : ((y % m_Height) + m_Height) % m_Height;
            return y * m_Width + x;
        }

        public void SetPixel(int x, int y, Color color)
        {
            if (x < 0 || y < 0 || x >= m_Width || y >= m_Height) return;
            m_Pixels[y * m_Width + x] = color;
        }
        public Color GetPixel(int x, int y) { int i = Index(x, y); return i < 0 ? Color.clear : (Color)m_Pixels[i]; }
        public Color GetPixelBilinear(float u, float v)
        {
            if (m_Width == 0 || m_Height == 0) return Color.clear;
            float fx = u * m_Width - 0.5f, fy = v * m_Height - 0.5f;
            int x0 = (int)Math.Floor(fx), y0 = (int)Math.Floor(fy);
            float tx = fx - x0, ty = fy - y0;
            Color a = Color.Lerp(GetPixel(x0, y0), GetPixel(x0 + 1, y0), tx);
            Color b = Color.Lerp(GetPixel(x0, y0 + 1), GetPixel(x0 + 1, y0 + 1), tx);
            return Color.Lerp(a, b, ty);
        }

        public Color[] GetPixels() { return GetPixels(0, 0, m_Width, m_Height); }
        public Color[] GetPixels(int miplevel) { return GetPixels(); }
        public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
        {
            Color[] r = new Color[Math.Max(0, blockWidth * blockHeight)];
            for (int j = 0; j < blockHeight; j++)
                for (int i = 0; i < blockWidth; i++) r[j * blockWidth + i] = GetPixel(x + i, y + j);
            return r;
        }
        public Color32[] GetPixels32() { return (Color32[])m_Pixels.Clone(); }
        public Color32[] GetPixels32(int miplevel) { return GetPixels32(); }

        public void SetPixels(Color[] colors) { SetPixels(0, 0, m_Width, m_Height, colors); }
        public void SetPixels(Color[] colors, int miplevel) { SetPixels(colors); }
        public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors)
        {
            if (colors == null) throw new ArgumentNullException("colors");
            for (int j = 0; j < blockHeight; j++)
                for (int i = 0; i < blockWidth; i++)
                {
                    int k = j * blockWidth + i;
                    if (k < colors.Length) SetPixel(x + i, y + j, colors[k]);
                }
        }
        public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors, int miplevel) { SetPixels(x, y, blockWidth, blockHeight, colors); }
        public void SetPixels32(Color32[] colors)
        {
            if (colors == null) throw new ArgumentNullException("colors");
            Array.Copy(colors, m_Pixels, Math.Min(colors.Length, m_Pixels.Length));
        }
        public void SetPixels32(Color32[] colors, int miplevel) { SetPixels32(colors); }

        /// <summary>
        /// All Apply overloads do nothing here, so pixels always stay readable; in Unity, Apply
        /// uploads the pixels to the GPU, and makeNoLongerReadable frees the CPU copy.
        /// </summary>
        public void Apply() { }
        public void Apply(bool updateMipmaps) { }
        public void Apply(bool updateMipmaps, bool makeNoLongerReadable) { }
        /// <summary>
        /// Does nothing, and format is left unchanged; Unity converts the texture to a compressed
        /// format.
        /// </summary>
        public void Compress(bool highQuality) { }

        public bool Resize(int width, int height)
        {
            Allocate(width, height);
            return true;
        }
        public bool Resize(int width, int height, TextureFormat format, bool hasMipMap)
        {
            this.format = format;
            return Resize(width, height);
        }

        /// <summary>Copies pixels from the active RenderTexture (blank: nothing is rendered) into this texture.</summary>
        public void ReadPixels(Rect source, int destX, int destY) { ReadPixels(source, destX, destY, true); }
        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps)
        {
            for (int j = 0; j < (int)source.height; j++)
                for (int i = 0; i < (int)source.width; i++) SetPixel(destX + i, destY + j, Color.black);
        }

        /// <summary>Reads the size of a PNG or JPEG image; the pixels stay blank (white), as no decoder is rebuilt.</summary>
        public bool LoadImage(byte[] data) { return LoadImage(data, false); }
        public bool LoadImage(byte[] data, bool markNonReadable)
        {
            int w, h;
            if (!ImageSize(data, out w, out h)) return false;
            Allocate(w, h);
            Fill(Color.white);
            return true;
        }
        /// <summary>
        /// Data is always read as 4 RGBA bytes per pixel, whatever the format, and short data
        /// simply leaves the remaining pixels alone; Unity reads by the texture's format and
        /// reports an error when too little data is given.
        /// </summary>
        public void LoadRawTextureData(byte[] data)
        {
            for (int i = 0; i < m_Pixels.Length && i * 4 + 3 < data.Length; i++)
                m_Pixels[i] = new Color32(data[i * 4], data[i * 4 + 1], data[i * 4 + 2], data[i * 4 + 3]);
        }
        public byte[] GetRawTextureData()
        {
            byte[] r = new byte[m_Pixels.Length * 4];
            for (int i = 0; i < m_Pixels.Length; i++) { r[i * 4] = m_Pixels[i].r; r[i * 4 + 1] = m_Pixels[i].g; r[i * 4 + 2] = m_Pixels[i].b; r[i * 4 + 3] = m_Pixels[i].a; }
            return r;
        }

        internal static bool ImageSize(byte[] d, out int w, out int h)
        {
            w = h = 0;
            if (d == null || d.Length < 24) return false;
            if (d[0] == 0x89 && d[1] == 'P' && d[2] == 'N' && d[3] == 'G')
            {
                w = (d[16] << 24) | (d[17] << 16) | (d[18] << 8) | d[19];
                h = (d[20] << 24) | (d[21] << 16) | (d[22] << 8) | d[23];
                return true;
            }
            if (d[0] == 0xFF && d[1] == 0xD8)
            {
                int i = 2;
                while (i + 9 < d.Length)
                {
                    if (d[i] != 0xFF) { i++; continue; }
                    byte m = d[i + 1];
                    int len = (d[i + 2] << 8) | d[i + 3];
                    if (m >= 0xC0 && m <= 0xCF && m != 0xC4 && m != 0xC8 && m != 0xCC)
                    {
                        h = (d[i + 5] << 8) | d[i + 6];
                        w = (d[i + 7] << 8) | d[i + 8];
                        return true;
                    }
                    i += 2 + len;
                }
            }
            return false;
        }

        /// <summary>Encodes the pixels as a real PNG file (8-bit RGBA).</summary>
        public byte[] EncodeToPNG()
        {
            using (MemoryStream ms = new MemoryStream())
            {
                ms.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A }, 0, 8);
                byte[] ihdr = new byte[13];
                WriteBE(ihdr, 0, m_Width); WriteBE(ihdr, 4, m_Height);
                ihdr[8] = 8; ihdr[9] = 6;
                WriteChunk(ms, "IHDR", ihdr);
                byte[] raw = new byte[(m_Width * 4 + 1) * m_Height];
                int k = 0;
                for (int y = m_Height - 1; y >= 0; y--)   // PNG rows go top-down; texture rows bottom-up
                {
                    raw[k++] = 0;
                    for (int x = 0; x < m_Width; x++)
                    {
                        Color32 p = m_Pixels[y * m_Width + x];
                        raw[k++] = p.r; raw[k++] = p.g; raw[k++] = p.b; raw[k++] = p.a;
                    }
                }
                using (MemoryStream zs = new MemoryStream())
                {
                    using (ZLibStream z = new ZLibStream(zs, CompressionLevel.Optimal, true)) z.Write(raw, 0, raw.Length);
                    WriteChunk(ms, "IDAT", zs.ToArray());
                }
                WriteChunk(ms, "IEND", new byte[0]);
                return ms.ToArray();
            }
        }
        /// <summary>
        /// Both overloads return PNG bytes and ignore quality; Unity returns JPEG-encoded data.
        /// </summary>
        public byte[] EncodeToJPG() { return EncodeToPNG(); }
        public byte[] EncodeToJPG(int quality) { return EncodeToPNG(); }

        static void WriteBE(byte[] b, int o, int v) { b[o] = (byte)(v >> 24); b[o + 1] = (byte)(v >> 16); b[o + 2] = (byte)(v >> 8); b[o + 3] = (byte)v; }

        static void WriteChunk(Stream s, string type, byte[] data)
        {
            byte[] len = new byte[4]; WriteBE(len, 0, data.Length);
            s.Write(len, 0, 4);
            byte[] t = System.Text.Encoding.ASCII.GetBytes(type);
            s.Write(t, 0, 4);
            s.Write(data, 0, data.Length);
            uint crc = Crc(Crc(0xFFFFFFFFu, t), data) ^ 0xFFFFFFFFu;
            byte[] c = new byte[4]; WriteBE(c, 0, (int)crc);
            s.Write(c, 0, 4);
        }

        static uint[] s_CrcTable;
        static uint Crc(uint crc, byte[] data)
        {
            if (s_CrcTable == null)
            {
                uint[] t = new uint[256];
                for (uint n = 0; n < 256; n++)
                {
                    uint c = n;
                    for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
                    t[n] = c;
                }
                s_CrcTable = t;
            }
            foreach (byte b in data) crc = s_CrcTable[(crc ^ b) & 0xFF] ^ (crc >> 8);
            return crc;
        }

        /// <summary>Packs the textures into this one (rows, left to right), returning each one's UV rect.</summary>
        public Rect[] PackTextures(Texture2D[] textures, int padding) { return PackTextures(textures, padding, 2048, false); }
        public Rect[] PackTextures(Texture2D[] textures, int padding, int maximumAtlasSize) { return PackTextures(textures, padding, maximumAtlasSize, false); }
        public Rect[] PackTextures(Texture2D[] textures, int padding, int maximumAtlasSize, bool makeNoLongerReadable)
        {
            int n = textures == null ? 0 : textures.Length;
            Rect[] uv = new Rect[n];
            int size = 1;
            List<int[]> pos = null;
            while (size <= maximumAtlasSize)
            {
                pos = Layout(textures, padding, size);
                if (pos != null) break;
                size *= 2;
            }
            // When nothing fits within maximumAtlasSize, the layout runs unbounded while the atlas
            // stays that size, so SetPixel drops the pixels that fall outside; Unity instead
            // scales the textures down to fit.
            if (pos == null) { size = maximumAtlasSize; pos = Layout(textures, padding, int.MaxValue / 4); }
            Allocate(size, size);
            for (int i = 0; i < n; i++)
            {
                Texture2D t = textures[i];
                if (t == null) continue;
                int px = pos[i][0], py = pos[i][1];
                for (int y = 0; y < t.m_Height; y++)
                    for (int x = 0; x < t.m_Width; x++) SetPixel(px + x, py + y, t.m_Pixels[y * t.m_Width + x]);
                uv[i] = new Rect((float)px / size, (float)py / size, (float)t.m_Width / size, (float)t.m_Height / size);
            }
            return uv;
        }

        static List<int[]> Layout(Texture2D[] textures, int padding, int size)
        {
            List<int[]> r = new List<int[]>();
            int x = 0, y = 0, rowH = 0;
            foreach (Texture2D t in textures ?? new Texture2D[0])
            {
                int w = t == null ? 0 : t.m_Width, h = t == null ? 0 : t.m_Height;
                if (x + w > size) { x = 0; y += rowH + padding; rowH = 0; }
                if (w > size || y + h > size) return null;
                r.Add(new[] { x, y });
                x += w + padding;
                rowH = Math.Max(rowH, h);
            }
            return r;
        }
    }
}
