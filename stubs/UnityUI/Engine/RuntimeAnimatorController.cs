// Stand-in for the Unity engine (UnityEngine.RuntimeAnimatorController): an animator controller asset; a named
// placeholder.
namespace UnityEngine
{
    public class RuntimeAnimatorController : Object
    {
    }
}
