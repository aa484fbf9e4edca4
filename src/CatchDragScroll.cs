/*
 * Forwards the EventSystem begin-drag and end-drag callbacks on this object to the two UnityEvents
 * set in the inspector.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class CatchDragScroll : MonoBehaviour, IBeginDragHandler, IEndDragHandler
{
	//ドラッグ開始時に呼ばれるイベント
	public UnityEvent onBeginDrag;
	//ドラッグ終了時に呼ばれるイベント
	public UnityEvent onEndDrag;

	public void OnBeginDrag (PointerEventData data)
	{
		onBeginDrag.Invoke();
	}

	public void OnEndDrag (PointerEventData data)
	{
		onEndDrag.Invoke();
	}
}
