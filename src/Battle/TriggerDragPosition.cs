/*
 * Passes drag events on this UI object to a PlayerRouletteControl: each drag reports the pointer's
 * screen position, and the end of a drag ends it there. Drag start does nothing, and Init must run
 * before any drag arrives.
 */
using UnityEngine.EventSystems;
using Battle;
using UnityEngine;

namespace Battle {
	public class TriggerDragPosition : MonoBehaviour, IBeginDragHandler, IEndDragHandler, IDragHandler {
		PlayerRouletteControl playerRoulette;

		public void Init (PlayerRouletteControl playerRoulette) {
			this.playerRoulette = playerRoulette;
		}

		#region IBeginDragHandler implementation

		public void OnBeginDrag (PointerEventData eventData) {

		}

		#endregion

		#region IDragHandler implementation

		public void OnDrag (PointerEventData eventData) {
			this.playerRoulette.UpdateDrag (eventData.position);
		}

		#endregion

		#region IEndDragHandler implementation

		public void OnEndDrag (PointerEventData eventData) {
			playerRoulette.EndDrag ();
		}

		#endregion
	}
}
