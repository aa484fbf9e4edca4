/*
 * Forwards pointer-down events on this UI object to the OnDown callback, if one is assigned.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Battle
{
	public class RouletteInfoHandler : MonoBehaviour, IPointerDownHandler

	{
		public Action<PointerEventData> OnDown;

		public void OnPointerDown(PointerEventData eventData)
		{
			if (OnDown != null)
			{
				OnDown(eventData);
			}
		}
	}
}
