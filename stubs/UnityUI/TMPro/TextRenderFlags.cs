// Stand-in for TextMesh Pro (TMPro.TextRenderFlags): whether a label writes its laid-out text into its mesh.
namespace TMPro
{
    public enum TextRenderFlags
    {
        DontRender = 0x0,
        Render = 0xFF
    }
}
