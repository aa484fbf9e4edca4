using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Runs work as a coroutine of the given MonoBehaviour (so it stops with it): after a delay, over a
/// duration with t going 0..1, or every frame. The returned R is the handle; Abort(r) clears its action so
/// the coroutine ends without calling it again.
/// </summary>
public static class RunUtil
{
    public static R RunAfter(MonoBehaviour host, float delay, Action action)
    {
        R r = new R(action);
        host.StartCoroutine(AfterRoutine(r, delay));
        return r;
    }

    public static R RunLerp(MonoBehaviour host, float duration, Action<float> action)
    {
        R r = new R(action);
        host.StartCoroutine(LerpRoutine(r, duration));
        return r;
    }

    public static R RunEachFrame(MonoBehaviour host, Action action)
    {
        R r = new R(action);
        host.StartCoroutine(EachFrameRoutine(r));
        return r;
    }

    public static void Abort(R r)
    {
        if (r != null)
        {
            r.action = null;
            r.lerpAction = null;
        }
    }

    private static IEnumerator AfterRoutine(R r, float delay)
    {
        if (delay > 0f)
        {
            yield return new WaitForSeconds(delay);
        }
        if (r.action != null)
        {
            r.action();
        }
    }

    private static IEnumerator LerpRoutine(R r, float duration)
    {
        float elapsed = 0f;
        while (r.lerpAction != null && elapsed < duration)
        {
            r.lerpAction(Mathf.Clamp01(elapsed / duration));
            yield return null;
            elapsed += Time.deltaTime;
        }
        if (r.lerpAction != null)
        {
            r.lerpAction(1f);
        }
    }

    private static IEnumerator EachFrameRoutine(R r)
    {
        while (r.action != null)
        {
            r.action();
            yield return null;
        }
    }
}
