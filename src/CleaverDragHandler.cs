/*
 * Forwards UI drag gestures to a GachaAniViewModel. Drag start records the pointer position and
 * plays a pull sound, each drag step reports start and current positions, and release ends the
 * drag. Init must run first.
 */
using Spine;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class CleaverDragHandler : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler {
	private Vector2 startPosition;
	
	private GachaAniViewModel gachaAniViewModel;
	
	public void Init (GachaAniViewModel gacha) {
		gachaAniViewModel = gacha;
	}

    public void OnBeginDrag(PointerEventData eventData)
    {
		startPosition = eventData.position;
		gachaAniViewModel.OnSoundPullTrigger();
	}

    public void OnDrag(PointerEventData eventData)
    {
        gachaAniViewModel.UpdateDrag(startPosition, eventData.position);
    }
	
	public void OnEndDrag(PointerEventData eventData)
	{
		gachaAniViewModel.EndDrag();
	}
}
