/*
 * Plays the title intro: backgrounds and stone turn on at once, other parts appear after fixed
 * delays, and StartContent arrives last. It then enables tapping, scales in from 0.6 to 1 over
 * 0.45 seconds with an overshoot ease, and hides the background, stone and monster objects when
 * the tween ends. Disabling stops pending activations and hides everything, so enabling again
 * replays the intro.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class AniGameTitleTimeline : MonoBehaviour
{
	public AniGameTitle aniGameTitle;

	public GameObject BackgroundEffect;
	public GameObject BackgroundCircle;
	public GameObject StoneContent;
	public GameObject TitleContent;
	public GameObject Monster01;
	public GameObject Monster02;
	public GameObject Monster03;
	public GameObject StartContent;

	void OnEnable() {
		BackgroundEffect.SetActive(true);
		BackgroundCircle.SetActive(true);
		StoneContent.SetActive(true);
		
		StartCoroutine(OnDelayActive(TitleContent,4.1833333f));
		StartCoroutine(OnDelayActive(Monster01,1.0f));
		StartCoroutine(OnDelayActive(Monster02,1.9333333f));
		StartCoroutine(OnDelayActive(Monster03,3.4333333f));
		// At about 6.97 seconds, after the last monster (3.43) and the title (4.18), so tapping
		// opens only once the start button appears.
		StartCoroutine(OnDelayActive(StartContent,6.9666667f,OnTweenStartButton));
	}

	void OnDisable() {
		StopAllCoroutines();
		DeactiveGO(TitleContent);
		DeactiveGO(StartContent);
		OnEndMainTimeline();
	}


	private void OnTweenStartButton() {
		// Tapping is enabled before the scale-in tween starts, so a tap is accepted during it.
		OnCanTap();
		StartContent.transform.localScale = new Vector3(0.6f,0.6f,1f);
		LTDescr descr = LeanTween.scale(StartContent,new Vector3(1f,1f,1f),0.45f);
		descr.setEase(LeanTweenType.easeOutBack);
		descr.setOnComplete(OnEndMainTimeline);
	}

	private void OnEndMainTimeline() {
		DeactiveGO(BackgroundEffect);
		DeactiveGO(BackgroundCircle);
		DeactiveGO(StoneContent);
		DeactiveGO(Monster01);
		DeactiveGO(Monster02);
		DeactiveGO(Monster03);
	}

	/// <summary>
	/// Waits the given seconds, activates the object, then runs the optional action.
	/// </summary>
	IEnumerator OnDelayActive(GameObject go,float time,System.Action action=null) {
		yield return new WaitForSeconds(time);
		go.SetActive(true);

		if(action != null) {
			action();
		}
	}

	public void OnCanTap() {
		aniGameTitle.CanTap();
	}

	private void DeactiveGO(GameObject go) {
		if(go != null) {
			go.SetActive(false);
		}
	}
}
