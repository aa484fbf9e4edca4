// Stand-in for the Unity engine (UnityEngine.EventSystems.EventTriggerType): the kinds of event an EventTrigger entry
// can listen for (the pointer and drag events of the handler interfaces here).
namespace UnityEngine.EventSystems
{
    public enum EventTriggerType
    {
        PointerDown = 2,
        PointerUp = 3,
        PointerClick = 4,
        Drag = 5,
        BeginDrag = 13,
        EndDrag = 14
    }
}
