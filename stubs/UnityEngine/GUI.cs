// Stand-in for the Unity engine's immediate-mode GUI (UnityEngine.GUI, GUILayout, GUIStyle, GUIStyleState,
// GUIContent, GUILayoutOption): nothing is drawn and nothing is clicked; calls return their input values.
using System;

namespace UnityEngine
{
    public class GUIStyleState
    {
        public Color textColor { get; set; } = Color.black;
        public Texture2D background { get; set; }
    }

    public class GUIStyle
    {
        public GUIStyle() { }
        /// <summary>
        /// Only the font size and style, alignment, word wrap and the normal state's text color and
        /// background are copied. Unity's copy constructor copies every setting, so here font,
        /// richText, padding, margin and the other states start at their defaults.
        /// </summary>
        public GUIStyle(GUIStyle other)
        {
            if (other == null) return;
            fontSize = other.fontSize; fontStyle = other.fontStyle; alignment = other.alignment; wordWrap = other.wordWrap;
            normal.textColor = other.normal.textColor; normal.background = other.normal.background;
        }
        public static GUIStyle none { get { return new GUIStyle(); } }
        public string name { get; set; } = "";
        public int fontSize { get; set; }
        public FontStyle fontStyle { get; set; }
        public Font font { get; set; }
        public TextAnchor alignment { get; set; }
        public bool wordWrap { get; set; }
        public bool richText { get; set; } = true;
        public float fixedWidth { get; set; }
        public float fixedHeight { get; set; }
        public GUIStyleState normal { get; set; } = new GUIStyleState();
        public GUIStyleState hover { get; set; } = new GUIStyleState();
        public GUIStyleState active { get; set; } = new GUIStyleState();
        public GUIStyleState focused { get; set; } = new GUIStyleState();
        public RectOffset padding { get; set; } = new RectOffset();
        public RectOffset margin { get; set; } = new RectOffset();
        public RectOffset border { get; set; } = new RectOffset();
        /// <summary>
        /// Always zero size and zero height here, where Unity measures the content with the style's
        /// font and padding.
        /// </summary>
        public Vector2 CalcSize(GUIContent content) { return Vector2.zero; }
        public float CalcHeight(GUIContent content, float width) { return 0f; }
    }

    [Serializable]
    public class RectOffset
    {
        public RectOffset() { }
        public RectOffset(int left, int right, int top, int bottom) { this.left = left; this.right = right; this.top = top; this.bottom = bottom; }
        public int left { get; set; }
        public int right { get; set; }
        public int top { get; set; }
        public int bottom { get; set; }
        public int horizontal { get { return left + right; } }
        public int vertical { get { return top + bottom; } }
        public Rect Add(Rect rect) { return new Rect(rect.x - left, rect.y - top, rect.width + horizontal, rect.height + vertical); }
        public Rect Remove(Rect rect) { return new Rect(rect.x + left, rect.y + top, rect.width - horizontal, rect.height - vertical); }
        public override string ToString() { return string.Format("RectOffset (l:{0} r:{1} t:{2} b:{3})", left, right, top, bottom); }
    }

    public class GUIContent
    {
        public GUIContent() { }
        public GUIContent(string text) { this.text = text; }
        public GUIContent(Texture image) { this.image = image; }
        public GUIContent(string text, Texture image) { this.text = text; this.image = image; }
        public string text { get; set; } = "";
        public Texture image { get; set; }
        public string tooltip { get; set; } = "";
        public static GUIContent none { get { return new GUIContent(); } }
    }

    public sealed class GUILayoutOption
    {
        internal GUILayoutOption() { }
    }

    public enum ScaleMode { StretchToFill = 0, ScaleAndCrop = 1, ScaleToFit = 2 }

    public static class GUI
    {
        public static bool enabled { get; set; } = true;
        public static Color color { get; set; } = Color.white;
        public static Color backgroundColor { get; set; } = Color.white;
        public static Color contentColor { get; set; } = Color.white;
        public static int depth { get; set; }
        public static bool changed { get; set; }
        public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;
        /// <summary>
        /// Every button returns false, so code behind a click never runs; Unity returns true on the
        /// frame the button is clicked.
        /// </summary>
        public static bool Button(Rect position, string text) { return false; }
        public static bool Button(Rect position, string text, GUIStyle style) { return false; }
        public static bool Button(Rect position, Texture image) { return false; }
        public static bool Button(Rect position, GUIContent content) { return false; }
        public static void Label(Rect position, string text) { }
        public static void Label(Rect position, string text, GUIStyle style) { }
        public static void Box(Rect position, string text) { }
        /// <summary>
        /// Text fields and areas hand the input back unchanged and ignore maxLength, unlike Unity,
        /// which returns the text as the user edited it.
        /// </summary>
        public static string TextField(Rect position, string text) { return text; }
        public static string TextField(Rect position, string text, int maxLength) { return text; }
        public static string TextField(Rect position, string text, GUIStyle style) { return text; }
        public static string TextArea(Rect position, string text) { return text; }
        public static bool Toggle(Rect position, bool value, string text) { return value; }
        public static void DrawTexture(Rect position, Texture image) { }
        public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode) { }
        public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode, bool alphaBlend) { }
        public static void FocusControl(string name) { }
        public static void SetNextControlName(string name) { }
    }

    public static class GUILayout
    {
        /// <summary>
        /// These options ignore their argument, so no width or height is ever recorded.
        /// </summary>
        public static GUILayoutOption Width(float width) { return new GUILayoutOption(); }
        public static GUILayoutOption Height(float height) { return new GUILayoutOption(); }
        public static GUILayoutOption MinWidth(float w) { return new GUILayoutOption(); }
        public static GUILayoutOption MinHeight(float h) { return new GUILayoutOption(); }
        public static GUILayoutOption ExpandWidth(bool expand) { return new GUILayoutOption(); }
        public static GUILayoutOption ExpandHeight(bool expand) { return new GUILayoutOption(); }
        public static bool Button(string text, params GUILayoutOption[] options) { return false; }
        public static bool Button(string text, GUIStyle style, params GUILayoutOption[] options) { return false; }
        public static bool Button(Texture image, params GUILayoutOption[] options) { return false; }
        public static void Label(string text, params GUILayoutOption[] options) { }
        public static void Label(string text, GUIStyle style, params GUILayoutOption[] options) { }
        public static void Label(Texture image, params GUILayoutOption[] options) { }
        public static void Box(string text, params GUILayoutOption[] options) { }
        public static bool Toggle(bool value, string text, params GUILayoutOption[] options) { return value; }
        public static bool Toggle(bool value, string text, GUIStyle style, params GUILayoutOption[] options) { return value; }
        public static string TextField(string text, params GUILayoutOption[] options) { return text; }
        public static string TextArea(string text, params GUILayoutOption[] options) { return text; }
        public static void Space(float pixels) { }
        public static void FlexibleSpace() { }
        public static void BeginArea(Rect screenRect) { }
        public static void BeginArea(Rect screenRect, GUIStyle style) { }
        public static void EndArea() { }
        public static void BeginHorizontal(params GUILayoutOption[] options) { }
        public static void BeginHorizontal(GUIStyle style, params GUILayoutOption[] options) { }
        public static void EndHorizontal() { }
        public static void BeginVertical(params GUILayoutOption[] options) { }
        public static void BeginVertical(GUIStyle style, params GUILayoutOption[] options) { }
        public static void EndVertical() { }
        /// <summary>
        /// The scroll position comes back as passed and is never moved by input, as it would be in
        /// Unity.
        /// </summary>
        public static Vector2 BeginScrollView(Vector2 scrollPosition, params GUILayoutOption[] options) { return scrollPosition; }
        public static Vector2 BeginScrollView(Vector2 scrollPosition, GUIStyle style, params GUILayoutOption[] options) { return scrollPosition; }
        public static void EndScrollView() { }
    }
}
