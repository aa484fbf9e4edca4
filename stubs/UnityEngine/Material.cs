// Stand-in for the Unity engine (UnityEngine.Material): keeps the colours, floats, vectors, textures, offsets, scales
// and keywords set on it. (Its shader property and Material(Shader) constructor live beside the Shader stand-in in
// the UI folder, as a partial part of this class.)
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public partial class Material : Object
    {
        readonly Dictionary<string, Color> m_Colors = new Dictionary<string, Color>();
        readonly Dictionary<string, float> m_Floats = new Dictionary<string, float>();
        readonly Dictionary<string, Vector4> m_Vectors = new Dictionary<string, Vector4>();
        readonly Dictionary<string, Texture> m_Textures = new Dictionary<string, Texture>();
        readonly Dictionary<string, Vector2> m_Offsets = new Dictionary<string, Vector2>();
        readonly Dictionary<string, Vector2> m_Scales = new Dictionary<string, Vector2>();
        readonly HashSet<string> m_Keywords = new HashSet<string>();

        public Material() { }
        public Material(Material source)
        {
            if (source is null) return;
            m_Name = source.m_Name;
            CopyPropertiesFromMaterial(source);
            CopyExtra(source);
        }
        partial void CopyExtra(Material source);

        internal static Material Placeholder(string name) { return new Material { m_Name = name }; }

        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
        public Vector2 mainTextureOffset { get { return GetTextureOffset("_MainTex"); } set { SetTextureOffset("_MainTex", value); } }
        public Vector2 mainTextureScale { get { return GetTextureScale("_MainTex"); } set { SetTextureScale("_MainTex", value); } }
        public int renderQueue { get; set; } = 2000;
        /// <summary>
        /// Fixed at 1 here. In Unity the count comes from the material's shader.
        /// </summary>
        public int passCount { get { return 1; } }
        public MaterialGlobalIlluminationFlags globalIlluminationFlags { get; set; }
        public bool enableInstancing { get; set; }

        public string[] shaderKeywords
        {
            get { return m_Keywords.ToArray(); }
            set { m_Keywords.Clear(); if (value != null) foreach (string k in value) m_Keywords.Add(k); }
        }
        public void EnableKeyword(string keyword) { m_Keywords.Add(keyword); }
        public void DisableKeyword(string keyword) { m_Keywords.Remove(keyword); }
        public bool IsKeywordEnabled(string keyword) { return m_Keywords.Contains(keyword); }

        /// <summary>
        /// True here only for names set on this material, plus "_Color" and "_MainTex". Unity asks
        /// the shader whether it declares the property.
        /// </summary>
        public bool HasProperty(string name)
        {
            return m_Colors.ContainsKey(name) || m_Floats.ContainsKey(name) || m_Vectors.ContainsKey(name) || m_Textures.ContainsKey(name)
                || name == "_Color" || name == "_MainTex";
        }
        public bool HasProperty(int nameID) { return HasProperty(Shader_PropertyName(nameID)); }

        public void SetColor(string name, Color value) { m_Colors[name] = value; }
        public Color GetColor(string name) { Color c; return m_Colors.TryGetValue(name, out c) ? c : (name == "_Color" ? Color.white : Color.clear); }
        public void SetFloat(string name, float value) { m_Floats[name] = value; }
        public float GetFloat(string name) { float f; return m_Floats.TryGetValue(name, out f) ? f : 0f; }
        public void SetInt(string name, int value) { m_Floats[name] = value; }
        public int GetInt(string name) { return (int)GetFloat(name); }
        public void SetVector(string name, Vector4 value) { m_Vectors[name] = value; }
        public Vector4 GetVector(string name) { Vector4 v; return m_Vectors.TryGetValue(name, out v) ? v : Vector4.zero; }
        public void SetTexture(string name, Texture value) { m_Textures[name] = value; }
        public Texture GetTexture(string name) { Texture t; return m_Textures.TryGetValue(name, out t) ? t : null; }
        public void SetTextureOffset(string name, Vector2 value) { m_Offsets[name] = value; }
        public Vector2 GetTextureOffset(string name) { Vector2 v; return m_Offsets.TryGetValue(name, out v) ? v : Vector2.zero; }
        public void SetTextureScale(string name, Vector2 value) { m_Scales[name] = value; }
        public Vector2 GetTextureScale(string name) { Vector2 v; return m_Scales.TryGetValue(name, out v) ? v : Vector2.one; }

        public void SetColor(int nameID, Color value) { SetColor(Shader_PropertyName(nameID), value); }
        public Color GetColor(int nameID) { return GetColor(Shader_PropertyName(nameID)); }
        public void SetFloat(int nameID, float value) { SetFloat(Shader_PropertyName(nameID), value); }
        public float GetFloat(int nameID) { return GetFloat(Shader_PropertyName(nameID)); }
        public void SetTexture(int nameID, Texture value) { SetTexture(Shader_PropertyName(nameID), value); }
        public Texture GetTexture(int nameID) { return GetTexture(Shader_PropertyName(nameID)); }
        public void SetVector(int nameID, Vector4 value) { SetVector(Shader_PropertyName(nameID), value); }
        public Vector4 GetVector(int nameID) { return GetVector(Shader_PropertyName(nameID)); }

        /// <summary>Property ids (as Shader.PropertyToID gives them) map back to names through this table.</summary>
        static readonly Dictionary<int, string> s_IdNames = new Dictionary<int, string>();
        public static int PropertyId(string name)
        {
            lock (s_IdNames)
            {
                foreach (var p in s_IdNames) if (p.Value == name) return p.Key;
                int id = s_IdNames.Count + 1;
                s_IdNames[id] = name;
                return id;
            }
        }
        static string Shader_PropertyName(int id) { lock (s_IdNames) { string n; return s_IdNames.TryGetValue(id, out n) ? n : "#" + id; } }

        public void CopyPropertiesFromMaterial(Material mat)
        {
            if (mat is null) return;
            foreach (var p in mat.m_Colors) m_Colors[p.Key] = p.Value;
            foreach (var p in mat.m_Floats) m_Floats[p.Key] = p.Value;
            foreach (var p in mat.m_Vectors) m_Vectors[p.Key] = p.Value;
            foreach (var p in mat.m_Textures) m_Textures[p.Key] = p.Value;
            foreach (var p in mat.m_Offsets) m_Offsets[p.Key] = p.Value;
            foreach (var p in mat.m_Scales) m_Scales[p.Key] = p.Value;
            foreach (string k in mat.m_Keywords) m_Keywords.Add(k);
            renderQueue = mat.renderQueue;
        }

        public void Lerp(Material start, Material end, float t)
        {
            foreach (var p in start.m_Colors) m_Colors[p.Key] = Color.Lerp(p.Value, end.GetColor(p.Key), t);
            foreach (var p in start.m_Floats) m_Floats[p.Key] = Mathf.Lerp(p.Value, end.GetFloat(p.Key), t);
        }

        internal override Object CloneAsset() { Material m = new Material(this); return m; }
    }

    [Flags]
    public enum MaterialGlobalIlluminationFlags { None = 0, RealtimeEmissive = 1, BakedEmissive = 2, EmissiveIsBlack = 4, AnyEmissive = 3 }
}
