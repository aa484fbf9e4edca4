// Stand-in for the Unity engine (UnityEngine.CanvasRenderer): the per-graphic renderer of a canvas; it keeps nothing
// and draws nothing.
namespace UnityEngine
{
    public sealed class CanvasRenderer : Component
    {
    }
}
