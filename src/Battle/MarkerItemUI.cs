using UnityEngine;

namespace Battle
{
	/// <summary>
	/// The marker a team's roulette shows over the point that holds a roulette item (a view
	/// object; the team keeps it with TeamUI).
	/// </summary>
	public class MarkerItemUI : MonoBehaviour
	{
	}
}
