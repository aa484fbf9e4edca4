using System.Collections.Generic;
using UnityEngine;

namespace Battle
{
	/// <summary>
	/// The fever gauge over the monster panel: the gauge grows with the team's fever (the panel
	/// scales goFeverGauge), its blue and red parts follow the panel's colouring, it sits at a
	/// height set per screen (SetBound), and during a coop or special skill it is drawn above
	/// their layers (SetUpCoop) until put back (ResetLayer).
	/// </summary>
	public class FeverGaugeUI : MonoBehaviour
	{
		// Canvas order of the gauge while a coop or special skill plays.
		public const int COOP_ORDER = 25;

		public GameObject goFeverGauge;
		public List<GameObject> goBlues = new List<GameObject>();
		public List<GameObject> goReds = new List<GameObject>();
		public Canvas canvas;
		public float scale = 1f;

		int defaultOrder;
		bool hasDefault;

		Canvas Canvas
		{
			get
			{
				if (canvas == null)
				{
					canvas = GetComponent<Canvas>();
				}
				if (canvas != null && !hasDefault)
				{
					defaultOrder = canvas.sortingOrder;
					hasDefault = true;
				}
				return canvas;
			}
		}

		/// <summary>
		/// The gauge's lower bound: its height (world y) on this screen.
		/// </summary>
		public void SetBound(float y)
		{
			Vector3 pos = transform.position;
			transform.position = new Vector3(pos.x, y, pos.z);
		}

		public void SetUpCoop()
		{
			Canvas c = Canvas;
			if (c != null)
			{
				c.overrideSorting = true;
				c.sortingOrder = COOP_ORDER;
			}
		}

		public void ResetLayer()
		{
			Canvas c = Canvas;
			if (c != null)
			{
				c.sortingOrder = defaultOrder;
			}
		}
	}
}
