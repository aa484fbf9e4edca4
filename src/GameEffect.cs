/*
 * Starts LeanTween scale pops: Scale grows from 1 to 1.2 over 0.1 s, and ScaleFinish cancels
 * running tweens first, then grows to 1.5 over 0.5 s.
 */
using UnityEngine;

public class GameEffect
{
	static public void Scale(GameObject go)
	{
		go.transform.localScale = Vector3.one;
		LeanTween.scale(go, Vector3.one * 1.2f, 0.1f).setEase(LeanTweenType.easeInOutBack);
	}

	static public void ScaleFinish(GameObject go)
	{
		LeanTween.cancel(go);
		go.transform.localScale = Vector3.one;
		LeanTween.scale(go, Vector3.one * 1.5f, 0.5f).setEase(LeanTweenType.easeOutQuad);
	}
}
