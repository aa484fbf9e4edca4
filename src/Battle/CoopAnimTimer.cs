using UnityEngine;

namespace Battle
{
	/// <summary>
	/// The timing of the coop attack's opening, in seconds: the music, the cut-in, the coop text,
	/// the roulettes' effect and start, and the pause before the next member's roulette.
	/// </summary>
	public class CoopAnimTimer : MonoBehaviour
	{
		public float playBgm = 0.5f;
		public float cutInAppear = 0.5f;
		public float appearTxtCoop = 1f;
		public float runCoop = 1f;
		public float effectRoulette = 0.5f;
		public float nextRou = 0.5f;
	}
}
