/*
 * Tweens the object from its Awake-time local position to localPosition and back in a loop while
 * enabled. Each enable restarts from the origin, and disabling cancels the tween.
 */
using UnityEngine;
public class MovePingPong : MonoBehaviour {
	public Vector3 localPosition;
	private Vector3 originPosition;
	public LeanTweenType tweenType;
	public float time = 0.5f;

	void Awake () {		
		originPosition =transform.localPosition;
	}
	void OnEnable () {
		transform.localPosition = originPosition;
		LeanTween.moveLocal(gameObject,localPosition,time).setEase(tweenType)
		.setLoopPingPong();
	}

	void OnDisable ()
	{
		LeanTween.cancel(gameObject);
	}
}
