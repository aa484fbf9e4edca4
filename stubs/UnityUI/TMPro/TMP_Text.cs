// Stand-in for TextMesh Pro (TMPro.TMP_Text): the base of the TextMesh Pro labels. Keeps text, font asset, font size,
// alignment, vertex color gradient and font material (reading fontMaterial gives the label its own copy, as TextMesh
// Pro does). ForceMeshUpdate lays the characters out as plain quads (see UnityEngine.UI.TextEstimate for the sizes) into
// textInfo and the label's mesh; nothing is drawn.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public abstract class TMP_Text : MaskableGraphic
    {
        [SerializeField] protected string m_text = string.Empty;
        [SerializeField] protected TMP_FontAsset m_fontAsset;
        [SerializeField] protected Material m_sharedMaterial;
        [SerializeField] protected float m_fontSize = 36f;
        [SerializeField] protected TextAlignmentOptions m_textAlignment = TextAlignmentOptions.TopLeft;
        [SerializeField] protected VertexGradient m_fontColorGradient = new VertexGradient(Color.white);
        [SerializeField] protected bool m_isRichText = true;

        bool m_OwnsMaterial;
        bool m_havePropertiesChanged = true;
        TextRenderFlags m_renderMode = TextRenderFlags.Render;
        readonly TMP_TextInfo m_textInfo = new TMP_TextInfo();
        Mesh m_mesh;

        public virtual string text
        {
            get { return m_text; }
            set
            {
                string v = value ?? string.Empty;
                if (m_text == v) return;
                m_text = v;
                m_havePropertiesChanged = true;
                SetLayoutDirty();
            }
        }

        // The vertex colors of the next layout follow it.
        public override Color color
        {
            get { return base.color; }
            set
            {
                base.color = value;
                m_havePropertiesChanged = true;
            }
        }

        // With no font set, the default font asset of TMP_Settings is used, as TextMesh Pro does when it loads.
        public TMP_FontAsset font
        {
            get
            {
                if (m_fontAsset == null) m_fontAsset = TMP_Settings.defaultFontAsset;
                return m_fontAsset;
            }
            set
            {
                if (m_fontAsset == value) return;
                m_fontAsset = value;
                m_sharedMaterial = value != null ? value.material : null;
                m_OwnsMaterial = false;
                m_havePropertiesChanged = true;
                SetAllDirty();
            }
        }

        // The font's material unless another was set.
        public virtual Material fontSharedMaterial
        {
            get
            {
                if (m_sharedMaterial == null && font != null) m_sharedMaterial = font.material;
                return m_sharedMaterial;
            }
            set
            {
                if (m_sharedMaterial == value) return;
                m_sharedMaterial = value;
                m_OwnsMaterial = false;
                m_havePropertiesChanged = true;
            }
        }

        // This label's own copy of its material, made on first read.
        public virtual Material fontMaterial
        {
            get
            {
                Material shared = fontSharedMaterial;
                if (!m_OwnsMaterial && shared != null)
                {
                    Material copy = new Material(shared);
                    copy.name = shared.name + " (Instance)";
                    m_sharedMaterial = copy;
                    m_OwnsMaterial = true;
                }
                return m_sharedMaterial;
            }
            set
            {
                if (m_sharedMaterial == value && m_OwnsMaterial) return;
                m_sharedMaterial = value;
                m_OwnsMaterial = true;
                m_havePropertiesChanged = true;
            }
        }

        public float fontSize
        {
            get { return m_fontSize; }
            set
            {
                if (m_fontSize == value) return;
                m_fontSize = value;
                m_havePropertiesChanged = true;
                SetLayoutDirty();
            }
        }

        public TextAlignmentOptions alignment
        {
            get { return m_textAlignment; }
            set
            {
                if (m_textAlignment == value) return;
                m_textAlignment = value;
                m_havePropertiesChanged = true;
            }
        }

        public VertexGradient colorGradient
        {
            get { return m_fontColorGradient; }
            set
            {
                m_fontColorGradient = value;
                m_havePropertiesChanged = true;
            }
        }

        public bool havePropertiesChanged
        {
            get { return m_havePropertiesChanged; }
            set
            {
                m_havePropertiesChanged = value;
                if (value) SetAllDirty();
            }
        }

        // TextRenderFlags.DontRender: ForceMeshUpdate fills textInfo but leaves the mesh alone.
        public TextRenderFlags renderMode
        {
            get { return m_renderMode; }
            set { m_renderMode = value; m_havePropertiesChanged = true; }
        }

        public Mesh mesh
        {
            get
            {
                if (m_mesh == null)
                {
                    m_mesh = new Mesh();
                    m_mesh.name = "TextMeshPro Mesh";
                }
                return m_mesh;
            }
        }

        // Brought up to date first when a property changed since the last layout.
        public TMP_TextInfo textInfo
        {
            get
            {
                if (m_havePropertiesChanged) ForceMeshUpdate();
                return m_textInfo;
            }
        }

        // Lays the shown characters (rich-text tags removed) out left to right from the origin, one quad of
        // TextEstimate width and fontSize height per visible character, in the label's color, a new line 1.2 em lower;
        // white space takes room but gets no quad. Fills textInfo and, unless renderMode is DontRender, the mesh.
        public void ForceMeshUpdate()
        {
            string shown = m_isRichText ? TextEstimate.StripTags(m_text) : (m_text ?? string.Empty);
            List<TMP_CharacterInfo> chars = new List<TMP_CharacterInfo>();
            List<Vector3> verts = new List<Vector3>();
            List<Vector2> uvs = new List<Vector2>();
            List<int> tris = new List<int>();
            float size = m_fontSize;
            float x = 0f, baseLine = 0f;
            foreach (char c in shown)
            {
                if (c == '\r') continue;
                TMP_CharacterInfo ci = new TMP_CharacterInfo();
                ci.baseLine = baseLine;
                if (c == '\n')
                {
                    ci.isVisible = false;
                    ci.vertexIndex = verts.Count;
                    chars.Add(ci);
                    x = 0f;
                    baseLine -= size * TextEstimate.LineHeightEm;
                    continue;
                }
                float w = TextEstimate.CharWidth(c, size);
                ci.isVisible = !char.IsWhiteSpace(c);
                ci.vertexIndex = verts.Count;
                if (ci.isVisible)
                {
                    int v0 = verts.Count;
                    verts.Add(new Vector3(x, baseLine, 0f));
                    verts.Add(new Vector3(x, baseLine + size, 0f));
                    verts.Add(new Vector3(x + w, baseLine + size, 0f));
                    verts.Add(new Vector3(x + w, baseLine, 0f));
                    uvs.Add(new Vector2(0f, 0f));
                    uvs.Add(new Vector2(0f, 1f));
                    uvs.Add(new Vector2(1f, 1f));
                    uvs.Add(new Vector2(1f, 0f));
                    tris.Add(v0); tris.Add(v0 + 1); tris.Add(v0 + 2);
                    tris.Add(v0 + 2); tris.Add(v0 + 3); tris.Add(v0);
                }
                chars.Add(ci);
                x += w;
            }

            TMP_MeshInfo mi = new TMP_MeshInfo();
            mi.vertices = verts.ToArray();
            mi.uvs0 = uvs.ToArray();
            mi.uvs2 = new Vector2[verts.Count];
            mi.colors32 = new Color32[verts.Count];
            Color32 vertexColor = color;
            for (int i = 0; i < mi.colors32.Length; i++) mi.colors32[i] = vertexColor;
            mi.triangles = tris.ToArray();
            m_textInfo.characterCount = chars.Count;
            m_textInfo.characterInfo = chars.ToArray();
            m_textInfo.meshInfo = new[] { mi };
            m_havePropertiesChanged = false;

            if (m_renderMode != TextRenderFlags.DontRender)
            {
                Mesh m = mesh;
                m.Clear();
                m.vertices = mi.vertices;
                m.uv = mi.uvs0;
                m.uv2 = mi.uvs2;
                m.colors32 = mi.colors32;
                m.triangles = mi.triangles;
                m.RecalculateBounds();
            }
        }
    }
}
