// Stand-in for the Unity engine (UnityEngine.ColorUtility): colours to and from HTML hex strings.
using System;
using System.Globalization;

namespace UnityEngine
{
    public static class ColorUtility
    {
        public static string ToHtmlStringRGB(Color color) { Color32 c = color; return string.Format("{0:X2}{1:X2}{2:X2}", c.r, c.g, c.b); }
        public static string ToHtmlStringRGBA(Color color) { Color32 c = color; return string.Format("{0:X2}{1:X2}{2:X2}{3:X2}", c.r, c.g, c.b, c.a); }

        static readonly string[] s_Names = { "red", "cyan", "blue", "darkblue", "lightblue", "purple", "yellow", "lime", "fuchsia", "white", "silver", "grey", "black", "orange", "brown", "maroon", "green", "olive", "navy", "teal", "aqua", "magenta" };
        static readonly string[] s_Hex = { "FF0000", "00FFFF", "0000FF", "0000A0", "ADD8E6", "800080", "FFFF00", "00FF00", "FF00FF", "FFFFFF", "C0C0C0", "808080", "000000", "FFA500", "A52A2A", "800000", "008000", "808000", "000080", "008080", "00FFFF", "FF00FF" };

        public static bool TryParseHtmlString(string htmlString, out Color color)
        {
            color = new Color(0, 0, 0, 1);
            if (string.IsNullOrEmpty(htmlString)) return false;
            string s = htmlString.Trim();
            if (!s.StartsWith("#"))
            {
                int i = Array.IndexOf(s_Names, s.ToLowerInvariant());
                if (i < 0) return false;
                s = s_Hex[i];
            }
            else s = s.Substring(1);
            if (s.Length == 3 || s.Length == 4)
            {
                string e = "";
                foreach (char ch in s) e += new string(ch, 2);
                s = e;
            }
            if (s.Length != 6 && s.Length != 8) return false;
            uint v;
            if (!uint.TryParse(s, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out v)) return false;
            if (s.Length == 6) v = (v << 8) | 0xFF;
            color = new Color32((byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v);
            return true;
        }
    }
}
