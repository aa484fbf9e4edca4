/*
 * Stops the linked carousel's automatic movement whenever this object is disabled.
 */
using UnityEngine;

public class StopAutoMoveDeactive : MonoBehaviour {

	public LoopScroll  LoopScroll;

	void OnDisable()
	{
		if (LoopScroll != null)
		{
			LoopScroll.StopAutoMove();
		}
	}
}
