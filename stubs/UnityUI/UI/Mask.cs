// Stand-in for the Unity engine (UnityEngine.UI.Mask): a component that would clip the graphics below it; it keeps
// nothing and clips nothing, because nothing is drawn.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Mask : UIBehaviour
    {
    }
}
