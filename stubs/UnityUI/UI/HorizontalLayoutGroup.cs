// Stand-in for the Unity engine (UnityEngine.UI.HorizontalLayoutGroup): a row layout's settings; children are not moved.
namespace UnityEngine.UI
{
    public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
    }
}
