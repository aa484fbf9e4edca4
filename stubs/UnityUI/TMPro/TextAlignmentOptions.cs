// Stand-in for TextMesh Pro (TMPro.TextAlignmentOptions): how a label's text is aligned (horizontal flag | vertical
// flag).
namespace TMPro
{
    public enum TextAlignmentOptions
    {
        TopLeft = 1 | 256,
        Top = 2 | 256,
        TopRight = 4 | 256,
        Left = 1 | 512,
        Center = 2 | 512,
        Right = 4 | 512,
        BottomLeft = 1 | 1024,
        Bottom = 2 | 1024,
        BottomRight = 4 | 1024
    }
}
