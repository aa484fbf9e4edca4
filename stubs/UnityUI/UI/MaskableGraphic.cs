// Stand-in for the Unity engine (UnityEngine.UI.MaskableGraphic): a Graphic that a Mask may clip; nothing is clipped
// because nothing is drawn.
namespace UnityEngine.UI
{
    public abstract class MaskableGraphic : Graphic
    {
    }
}
