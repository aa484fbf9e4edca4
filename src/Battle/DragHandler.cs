/*
 * Passes Unity EventSystem pointer-down, drag, end-drag and pointer-up events on this object to
 * optional delegates that other code assigns. Each handler does nothing while its delegate is
 * null.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Battle
{
    public class DragHandler : MonoBehaviour, IPointerDownHandler, IDragHandler, IEndDragHandler, IPointerUpHandler
    {
        public void OnPointerDown(PointerEventData eventData)
        {
            if (onDown != null)
            {
                onDown(eventData);
            }
        }
        public void OnDrag(PointerEventData eventData)
        {
            if (onDrag != null)
            {
                onDrag(eventData);
            }
        }
        public void OnEndDrag(PointerEventData eventData)
        {
            if (onEnd != null)
            {
                onEnd(eventData);
            }
        }
        public void OnPointerUp(PointerEventData eventData)
        {
            if (onUp != null)
            {
                onUp(eventData);
            }
        }

        /// <summary>
        /// These are public fields, so callers can assign handlers or combine them with +=. The
        /// EventSystem only raises OnDrag and OnEndDrag once a drag has begun past its drag
        /// threshold.
        /// </summary>
        public Action<PointerEventData> onDown;
        public Action<PointerEventData> onDrag;
        public Action<PointerEventData> onEnd;
        public Action<PointerEventData> onUp;
    }
}
