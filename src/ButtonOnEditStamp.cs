/*
 * A UI component that receives pointer-up events and holds a stamp icon control and an edit-stamp
 * view model; its pointer-up handler body is empty.
 */
using UnityEngine;

using UnityEngine.UI;

using Foundation.Databinding;

using UnityEngine.EventSystems;

public class ButtonOnEditStamp : MonoBehaviour, IPointerUpHandler
{
    public StampIconControl StampIconControl;
    public SceneEditStampViewModel SceneEditStampViewModel;	

	#region IPointerUpHandler implementation

	public void OnPointerUp (PointerEventData eventData)
	{
	}

	#endregion
}
