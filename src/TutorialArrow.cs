/*
 * Moves the object's local Y to 0 and back in a 0.6-second ping-pong loop that ignores time scale.
 */
using UnityEngine;

public class TutorialArrow : MonoBehaviour {

	void Start () {
        Move();
	}

    void Move() {
        LeanTween.moveLocalY(gameObject, 0, 0.6f).setEase(LeanTweenType.easeInQuad).setLoopPingPong().setIgnoreTimeScale(true);
    }
}
