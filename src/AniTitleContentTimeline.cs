/*
 * Shows the title background on enable and the lightning content after 94/60 ≈ 1.57 s. Disabling
 * cancels the pending reveal and hides both, so each enable restarts the sequence.
 */
using System;
using System.Collections;
using UnityEngine;

public class AniTitleContentTimeline : MonoBehaviour
{
	public GameObject TitleBackground;

	public GameObject LightningContent;

	private void OnEnable()
	{
		float seconds = 94f / 60f;
		TitleBackground.SetActive(true);
		IEnumerator routine = OnDelayActive(LightningContent, seconds, null);
		StartCoroutine(routine);
	}

	private void OnDisable()
	{
		StopAllCoroutines();
		setActive(LightningContent, false);
		setActive(TitleBackground, false);
	}

	private void setActive(GameObject go, bool active)
	{
		if (go != null && go.activeSelf != active)
		{
			go.SetActive(active);
		}
	}

	private IEnumerator OnDelayActive(GameObject go, float time, Action action = null)
	{
		yield return new WaitForSeconds(time);
		go.SetActive(true);
		if (action != null)
		{
			action();
		}
	}
}
