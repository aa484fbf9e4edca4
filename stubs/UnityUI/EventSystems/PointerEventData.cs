// Stand-in for the Unity engine (UnityEngine.EventSystems.PointerEventData): the data of one pointer event (position,
// delta, press position, pointer id, button, click count, the objects pressed and entered). It only holds what its
// creator sets.
namespace UnityEngine.EventSystems
{
    public class PointerEventData : BaseEventData
    {
        public enum InputButton
        {
            Left = 0,
            Right = 1,
            Middle = 2
        }

        public PointerEventData(EventSystem eventSystem) : base(eventSystem)
        {
            pointerId = -1;
            position = Vector2.zero;
            delta = Vector2.zero;
            pressPosition = Vector2.zero;
            clickCount = 0;
            button = InputButton.Left;
        }

        public GameObject pointerEnter { get; set; }
        public GameObject pointerPress { get; set; }
        public int pointerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 delta { get; set; }
        public Vector2 pressPosition { get; set; }
        public int clickCount { get; set; }
        public InputButton button { get; set; }
    }
}
