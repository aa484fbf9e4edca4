// Stand-in for the Unity engine (UnityEngine.EventSystems.UIBehaviour): the base of the UI components, a plain
// MonoBehaviour. Keeps nothing of its own and draws nothing.
namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        public virtual bool IsActive()
        {
            return isActiveAndEnabled;
        }
    }
}
