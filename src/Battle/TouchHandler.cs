/*
 * Forwards pointer down and pointer up events on this object to the OnDown and OnUp callbacks; a
 * callback left null means that event is ignored.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System;

namespace Battle {
	public class TouchHandler : MonoBehaviour, IPointerDownHandler, IPointerUpHandler {
		public Action<PointerEventData> OnDown;
		public Action<PointerEventData> OnUp;

		public void OnPointerDown (PointerEventData eventData) {
			if (OnDown != null) {
				OnDown (eventData);
			}
		}

		public void OnPointerUp (PointerEventData eventData) {
			if (OnUp != null) {
				OnUp (eventData);
			}
		}
	}
}
