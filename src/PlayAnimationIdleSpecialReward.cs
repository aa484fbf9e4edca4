/*
 * Plays reward animations through Animator triggers. PlayTriggerShowReward stores a callback that
 * PlaySoundEnd later invokes, and HideShowAnimation fades the canvas group out and then hides the
 * object.
 */
using UnityEngine;
using System;

public class PlayAnimationIdleSpecialReward : MonoBehaviour {

	public Animator animator;
	public GameObject ShowAnimation;
	public CanvasGroup canvasGroup;
	private Action actionCallBack;

	public void PlayTrigger()
	{
		animator.SetTrigger ("PlayIdle");
	}

	public void PlayTriggerShowReward(Action callBack)
	{
		actionCallBack = callBack;
		animator.SetTrigger ("ShowReward");
	}

	public void PlaySoundEnd()
	{
		actionCallBack ();
	}
	public void HideShowAnimation()
	{
		// Alpha goes from 1 to 0 over 0.25 seconds; after hiding, it is reset to 1 so the next
		// showing starts fully visible.
		LeanTween.value (gameObject, 1f, 0f, 0.25f).setOnUpdate(UpdateValueAlpha).setOnComplete (() => {
			GameUtil.ActiveObject (ShowAnimation, false);
			UpdateValueAlpha(1f);
		});
	}

	public void UpdateValueAlpha(float val)
	{
		canvasGroup.alpha = val;
	}
}
