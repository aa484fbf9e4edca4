// Stand-in for the Unity engine (UnityEngine.EventSystems handler interfaces: IEventSystemHandler, IPointerDownHandler,
// IPointerUpHandler, IPointerClickHandler, IBeginDragHandler, IDragHandler, IEndDragHandler): the interfaces a component
// implements to receive pointer events. No input device exists here; a caller (a test, the host) delivers events by
// calling them.
namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }

    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }

    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }

    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }

    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }

    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }

    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }
}
