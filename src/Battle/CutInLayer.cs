using UnityEngine;

namespace Battle
{
	/// <summary>
	/// The dark layer behind a special skill cut-in; its canvas order decides what it covers.
	/// </summary>
	public class CutInLayer : MonoBehaviour
	{
		public Canvas blackLayer;

		public void SetBlackLayer(int sortingOrder)
		{
			if (blackLayer == null)
			{
				blackLayer = GetComponent<Canvas>();
			}
			if (blackLayer != null)
			{
				blackLayer.overrideSorting = true;
				blackLayer.sortingOrder = sortingOrder;
			}
		}
	}
}
