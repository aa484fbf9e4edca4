// Stand-in for the Spine runtime: namespaces that src imports but uses no type from (Spine.Unity, whose
// SkeletonAnimation/SkeletonDataAsset/AtlasAsset are global here as in the older spine-unity, Spine.Unity.Modules,
// Spine.Unity.Modules.AttachmentTools, spinesharp). A namespace exists only through a type declared in it, so each
// holds an empty marker class.
namespace Spine.Unity
{
    public static class SpineUnityNamespace
    {
    }
}

namespace Spine.Unity.Modules
{
    public static class SpineUnityModulesNamespace
    {
    }
}

namespace Spine.Unity.Modules.AttachmentTools
{
    public static class AttachmentToolsNamespace
    {
    }
}

namespace spinesharp
{
    public static class SpinesharpNamespace
    {
    }
}
