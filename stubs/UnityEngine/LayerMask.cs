// Stand-in for the Unity engine (UnityEngine.LayerMask): the engine's built-in layer names and masks.
using System;

namespace UnityEngine
{
    [Serializable]
    public struct LayerMask
    {
        [SerializeField] int m_Mask;

        /// <summary>
        /// Only the built-in layers exist here. Unity also resolves layers named in the project
        /// settings.
        /// </summary>
        static readonly string[] s_Names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI" };

        public int value { get { return m_Mask; } set { m_Mask = value; } }
        public static implicit operator int(LayerMask mask) { return mask.m_Mask; }
        public static implicit operator LayerMask(int intVal) { LayerMask m; m.m_Mask = intVal; return m; }

        public static string LayerToName(int layer) { return layer >= 0 && layer < s_Names.Length ? s_Names[layer] : ""; }
        public static int NameToLayer(string layerName)
        {
            if (string.IsNullOrEmpty(layerName)) return -1;
            return Array.IndexOf(s_Names, layerName);
        }
        public static int GetMask(params string[] layerNames)
        {
            int m = 0;
            if (layerNames != null)
                foreach (string n in layerNames) { int l = NameToLayer(n); if (l >= 0) m |= 1 << l; }
            return m;
        }
    }
}
