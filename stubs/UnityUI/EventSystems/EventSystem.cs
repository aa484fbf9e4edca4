// Stand-in for the Unity engine (UnityEngine.EventSystems.EventSystem): the scene's UI event system. Keeps the current
// (last enabled) event system, the selected GameObject and the drag threshold. No input device feeds it, so no pointer
// is ever over a UI object.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public class EventSystem : UIBehaviour
    {
        static readonly List<EventSystem> s_EventSystems = new List<EventSystem>();

        [SerializeField] int m_DragThreshold = 10;

        GameObject m_CurrentSelected;

        public static EventSystem current
        {
            get
            {
                for (int i = s_EventSystems.Count - 1; i >= 0; i--)
                {
                    if (s_EventSystems[i] == null) s_EventSystems.RemoveAt(i);
                }
                return s_EventSystems.Count > 0 ? s_EventSystems[s_EventSystems.Count - 1] : null;
            }
            set
            {
                s_EventSystems.Remove(value);
                if (value != null) s_EventSystems.Add(value);
            }
        }

        public int pixelDragThreshold
        {
            get { return m_DragThreshold; }
            set { m_DragThreshold = value; }
        }

        public GameObject currentSelectedGameObject
        {
            get { return m_CurrentSelected; }
        }

        public void SetSelectedGameObject(GameObject selected, BaseEventData pointer)
        {
            m_CurrentSelected = selected;
        }

        // No pointer device exists, so no pointer is over any UI object.
        public bool IsPointerOverGameObject()
        {
            return false;
        }

        void OnEnable()
        {
            s_EventSystems.Remove(this);
            s_EventSystems.Add(this);
        }

        void OnDisable()
        {
            s_EventSystems.Remove(this);
        }
    }
}
