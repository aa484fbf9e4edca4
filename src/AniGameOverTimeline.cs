/*
 * Relays an animation-complete event to AniGameOver.
 */
using UnityEngine;

public class AniGameOverTimeline : MonoBehaviour
{
	public AniGameOver aniGameOver;

	public void OnAnimationComplete() {
		aniGameOver.OnAnimationComplete();
	}
}
