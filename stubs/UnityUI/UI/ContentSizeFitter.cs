// Stand-in for the Unity engine (UnityEngine.UI.ContentSizeFitter): a component that would resize its rect to its
// content; no layout pass runs, so it keeps nothing and resizes nothing.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class ContentSizeFitter : UIBehaviour
    {
    }
}
