// Stand-in for the Unity engine (UnityEngine.UI text measuring, an internal helper): the plain size estimate used by
// Text and the TextMeshPro stand-ins for preferredWidth/preferredHeight, since no font is rasterised. A full-width
// character (CJK, kana, full-width forms) counts one em, any other character half an em; a line is 1.2 em high;
// rich-text tags take no room.
using System;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine.UI
{
    internal static class TextEstimate
    {
        public const float LineHeightEm = 1.2f;

        public static bool IsFullWidth(char c)
        {
            return (c >= 0x1100 && c <= 0x115F) || (c >= 0x2E80 && c <= 0xA4CF) || (c >= 0xAC00 && c <= 0xD7A3)
                || (c >= 0xF900 && c <= 0xFAFF) || (c >= 0xFE30 && c <= 0xFE4F) || (c >= 0xFF00 && c <= 0xFF60)
                || (c >= 0xFFE0 && c <= 0xFFE6);
        }

        // Removes <...> tags, as a rich-text label shows only the text between them.
        public static string StripTags(string text)
        {
            if (string.IsNullOrEmpty(text) || text.IndexOf('<') < 0) return text ?? string.Empty;
            StringBuilder sb = new StringBuilder(text.Length);
            int i = 0;
            while (i < text.Length)
            {
                char c = text[i];
                if (c == '<')
                {
                    int close = text.IndexOf('>', i + 1);
                    if (close > i + 1 && text.IndexOf('<', i + 1, close - i - 1) < 0)
                    {
                        i = close + 1;
                        continue;
                    }
                }
                sb.Append(c);
                i++;
            }
            return sb.ToString();
        }

        public static float CharWidth(char c, float fontSize)
        {
            return IsFullWidth(c) ? fontSize : fontSize * 0.5f;
        }

        public static float LineWidth(string line, float fontSize)
        {
            float w = 0f;
            for (int i = 0; i < line.Length; i++)
            {
                if (line[i] == '\r') continue;
                w += CharWidth(line[i], fontSize);
            }
            return w;
        }

        public static string[] Lines(string text, bool richText)
        {
            string shown = richText ? StripTags(text) : (text ?? string.Empty);
            return shown.Split('\n');
        }

        // The widest line, unwrapped.
        public static float PreferredWidth(string text, float fontSize, bool richText)
        {
            float max = 0f;
            foreach (string line in Lines(text, richText))
                max = Math.Max(max, LineWidth(line, fontSize));
            return max;
        }

        // The number of lines once each is wrapped at wrapWidth (no wrapping when wrapWidth <= 0) times the line height.
        public static float PreferredHeight(string text, float fontSize, bool richText, float wrapWidth, float lineSpacing)
        {
            if (string.IsNullOrEmpty(text)) return 0f;
            int lines = 0;
            foreach (string line in Lines(text, richText))
            {
                float w = LineWidth(line, fontSize);
                if (wrapWidth > 0f && w > wrapWidth) lines += (int)Math.Ceiling(w / wrapWidth);
                else lines += 1;
            }
            return lines * fontSize * LineHeightEm * lineSpacing;
        }
    }
}
