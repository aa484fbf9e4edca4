/*
 * Forwards the timeline's completion event to AniStageClear, which deactivates its object.
 */
using UnityEngine;

public class AniStageClearTimeline : MonoBehaviour
{
	public AniStageClear aniStageClear;

	public void OnAnimationComplete()
	{
		aniStageClear.OnAnimationComplete();
	}
}
