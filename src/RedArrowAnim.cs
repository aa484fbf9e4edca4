/*
 * Bobs an object vertically in a loop while it is enabled. On the first enable it records the
 * local position, and on later enables it restores it. AniArrow then runs four LeanTween moves,
 * each followed by a wait of the same length, and restarts itself by name; OnDisable stops it by
 * that name. ArrowUp through ActiveArrowDown form a separate chain linked by completion callbacks.
 */
using UnityEngine;
using System.Collections;

public class RedArrowAnim : MonoBehaviour {
    bool init = false;
    public float TimeTweenUp = 0.1f;
    public float TimeTweenDown = 0.3f;
    Vector3 originPos;
    public int direction = 1;

    public IEnumerator AniArrow() {
        // Each target is relative to the current localY, so the cycle nets to zero only if each
        // tween finishes before the next one starts. direction -1 mirrors the motion.
        LeanTween.moveLocalY(gameObject, gameObject.transform.localPosition.y - 10 * direction, TimeTweenUp);
        yield return new WaitForSeconds(TimeTweenUp);
        LeanTween.moveLocalY(gameObject, gameObject.transform.localPosition.y - 12 * direction, TimeTweenDown);
        yield return new WaitForSeconds(TimeTweenDown);
        LeanTween.moveLocalY(gameObject, gameObject.transform.localPosition.y + 10 * direction, TimeTweenUp);
        yield return new WaitForSeconds(TimeTweenUp);
        LeanTween.moveLocalY(gameObject, gameObject.transform.localPosition.y + 12 * direction, TimeTweenDown);
        yield return new WaitForSeconds(TimeTweenDown);

        // Restarts by string name so StopCoroutine("AniArrow") in OnDisable can stop it.
        if(isActiveAndEnabled)
        StartCoroutine("AniArrow");
    }

    void OnEnable() {
        StartAni();
    }

    void StartAni() {

        if(isActiveAndEnabled) {
            // Restoring the saved origin undoes any offset left when a disable stopped the cycle
            // partway.
            if(!init) {
                init = true;
                originPos = transform.localPosition;
            } else
                transform.localPosition = originPos;

            StartCoroutine("AniArrow");
        }
    }

    void OnDisable() {
        StopCoroutine("AniArrow");
    }

    /// <summary>
    /// The four methods call each other in a ring, so once started the chain loops with no stop
    /// condition.
    /// </summary>
    public void ArrowUp() {
        LeanTween.moveLocalY(this.gameObject, this.gameObject.transform.localPosition.y + 10 * direction, TimeTweenUp).setOnComplete(ActiveArrowUp);
    }

    public void ActiveArrowUp() {
        LeanTween.moveLocalY(this.gameObject, this.gameObject.transform.localPosition.y + 12 * direction, TimeTweenDown).setOnComplete(ArrowDown);
    }

    public void ArrowDown() {
        LeanTween.moveLocalY(this.gameObject, this.gameObject.transform.localPosition.y - 10 * direction, TimeTweenUp).setOnComplete(ActiveArrowDown);
    }

    public void ActiveArrowDown() {
        LeanTween.moveLocalY(this.gameObject, this.gameObject.transform.localPosition.y - 12 * direction, TimeTweenDown).setOnComplete(ArrowUp);
    }
}
