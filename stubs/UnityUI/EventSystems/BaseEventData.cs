// Stand-in for the Unity engine (UnityEngine.EventSystems.BaseEventData): the data passed with a UI event; keeps the
// event system it came from.
namespace UnityEngine.EventSystems
{
    public class BaseEventData
    {
        readonly EventSystem m_EventSystem;

        public BaseEventData(EventSystem eventSystem)
        {
            m_EventSystem = eventSystem;
        }
    }
}
