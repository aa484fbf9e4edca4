// Stand-in for the Unity engine (UnityEngine.UI.GraphicRaycaster): the component that lets a canvas receive pointer
// events. No pointer device exists, so it keeps nothing and casts no rays.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class GraphicRaycaster : UIBehaviour
    {
    }
}
