/*
 * Shows the stage-clear banner with SHOW when enabled and hides it when disabled. EndShow fires
 * HIDE and returns 0.35 to the caller, and OnAnimationComplete deactivates the whole object.
 */
using Battle;
using UnityEngine;

public class AniStageClear : MonoBehaviour
{
	[SerializeField]
	private Animator animator;

	[SerializeField]
	private GameObject aniStageClear;

	[SerializeField]
	private void OnEnable()
	{
		Utils.ActiveObject(aniStageClear, true);
		animator.SetTrigger("SHOW");
	}

	private void OnDisable()
	{
		Utils.ActiveObject(aniStageClear, false);
		// IDLE is set only while the animator's own object is still active.
		if (animator != null && animator.gameObject.activeSelf)
		{
			animator.SetTrigger("IDLE");
		}
	}

	public float EndShow()
	{
		animator.SetTrigger("HIDE");
		return 0.35f;
	}

	public void OnAnimationComplete()
	{
		base.gameObject.SetActive(false);
	}
}
