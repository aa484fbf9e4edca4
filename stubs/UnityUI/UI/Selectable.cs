// Stand-in for the Unity engine (UnityEngine.UI.Selectable): the base of the controls a user can press. Keeps
// interactable; IsInteractable also honours the CanvasGroups on it and above it, as the engine does.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Selectable : UIBehaviour
    {
        [SerializeField] bool m_Interactable = true;

        public bool interactable
        {
            get { return m_Interactable; }
            set { m_Interactable = value; }
        }

        // False when this control, or an enabled CanvasGroup on it or on an object above it, is not interactable.
        public virtual bool IsInteractable()
        {
            if (!m_Interactable) return false;
            for (Transform t = transform; t != null; t = t.parent)
            {
                foreach (CanvasGroup g in t.GetComponents<CanvasGroup>())
                {
                    if (g.enabled && !g.interactable) return false;
                }
            }
            return true;
        }
    }
}
