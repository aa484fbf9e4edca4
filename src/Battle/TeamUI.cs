/*
 * Pairs a team value with the marker item UI used for that team.
 */
using UnityEngine;

namespace Battle {
	public class TeamUI {
		public TeamEnum teamEnum;
		public MarkerItemUI markerItem;
	}
}
