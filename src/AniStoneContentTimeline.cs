/*
 * Reveals three stones in sequence on enable: Stone1 at once, Stone2 after 52/60 ≈ 0.87 s and
 * Stone3 after 148/60 ≈ 2.47 s. Disabling stops any pending reveal and hides all three, so the
 * next enable replays the sequence from the start.
 */
using System;
using System.Collections;
using UnityEngine;

public class AniStoneContentTimeline : MonoBehaviour
{
	public GameObject Stone1;

	public GameObject Stone2;

	public GameObject Stone3;

	private void OnEnable()
	{
		float seconds = 52f / 60f;
		Stone1.SetActive(true);
		IEnumerator routine = OnDelayActive(Stone2, seconds, null);
		StartCoroutine(routine);
		seconds = 148f / 60f;
		routine = OnDelayActive(Stone3, seconds, null);
		StartCoroutine(routine);
	}

	private void OnDisable()
	{
		StopAllCoroutines();
		DeactiveGO(Stone1);
		DeactiveGO(Stone2);
		DeactiveGO(Stone3);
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

	private void DeactiveGO(GameObject go)
	{
		if (go != null)
		{
			go.SetActive(false);
		}
	}
}
