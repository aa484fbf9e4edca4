/*
 * Deactivates its own object once layer 0's current state has played past one full length
 * (normalizedTime > 1). This applies to looping states too, and nothing happens without an enabled
 * Animator.
 */
using UnityEngine;

public class AnimatorAutoDisable : MonoBehaviour
{
	private Animator animator;

	private void Start()
	{
		animator = gameObject.GetComponent<Animator>();
	}

	private void Update()
	{
		if (animator != null && animator.enabled && animator.GetCurrentAnimatorStateInfo(0).normalizedTime > 1f)
		{
			gameObject.SetActive(false);
		}
	}
}
