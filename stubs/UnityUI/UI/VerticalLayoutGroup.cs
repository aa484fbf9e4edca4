// Stand-in for the Unity engine (UnityEngine.UI.VerticalLayoutGroup): a column layout's settings; children are not moved.
namespace UnityEngine.UI
{
    public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
    }
}
