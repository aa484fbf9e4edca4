using UnityEngine;

namespace Battle
{
	/// <summary>
	/// What a team shows on a critical hit: the effect, and whether (and how hard) the camera
	/// shakes.
	/// </summary>
	public class Critical : MonoBehaviour
	{
		public AttachPrefab goCritical;
		public bool iSnake = true;
		public float snakeValue = 1f;
	}
}
