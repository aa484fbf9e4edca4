using System.Collections;
using UnityEngine;

/// <summary>
/// A dialog that can open and close while game time is stopped (Time.timeScale 0, e.g. the
/// battle pause, give-up and continue dialogs). Its fades run on unscaled time, so the show and
/// hide finish even when the scaled clock stands still. Subclasses may place themselves on a
/// fixed sorting order through FixDialog/FixDialogContext once the dialog canvas is set up.
/// </summary>
[BasicView]
public class DialogTimeScaleContext : DialogContext
{
    /// <summary>
    /// Runs DialogContext's canvas set-up first, then lets the subclass pick its own layer.
    /// </summary>
    protected override IEnumerator FixContext(int sortingOrder = 50)
    {
        yield return StartCoroutine(base.FixContext(sortingOrder));
        FixDialog();
    }

    /// <summary>
    /// Called once the dialog canvas is set up; the default keeps DialogContext's order.
    /// </summary>
    protected virtual void FixDialog()
    {
    }

    /// <summary>
    /// Puts the dialog canvas on the dialog sorting layer at exactly the given order, e.g. the
    /// force-dialog layer so a message draws above every other dialog.
    /// </summary>
    protected void FixDialogContext(int sortingOrder)
    {
        if (canvas == null)
        {
            return;
        }
        canvas.overrideSorting = true;
        canvas.sortingLayerName = DIALOG_SORTING_LAYER_NAME;
        canvas.sortingOrder = sortingOrder;
    }

    protected override IEnumerator ShowTransition()
    {
        yield return StartCoroutine(UnscaledFade(0f, 1f));
    }

    protected override IEnumerator HideTransition()
    {
        yield return StartCoroutine(UnscaledFade(1f, 0f));
        RectTransform.anchoredPosition = ShowAnchorPosition();
    }

    /// <summary>
    /// Ends a hide that is stuck in HIDE_TRANSITION: the running transition is dropped and the
    /// dialog is put in the state InternalHide would have left it in, then AfterHide runs.
    /// </summary>
    public void ForceHideDialog()
    {
        if (Status != ContextStatus.HIDE_TRANSITION)
        {
            return;
        }
        StopAllCoroutines();
        if (canvasGroup != null)
        {
            canvasGroup.alpha = 0f;
        }
        Status = ContextStatus.HIDE;
        RectTransform.anchoredPosition = HideAnchorPosition();
        AfterHide();
    }

    /// <summary>
    /// Same as BaseContext's fade, but timed with Time.unscaledDeltaTime.
    /// </summary>
    private IEnumerator UnscaledFade(float fromAlpha, float toAlpha)
    {
        var group = GetComponent<CanvasGroup>();
        if (group != null)
        {
            float transitionTime = GameDefine.TRANSITION_TIME;
            RectTransform.anchoredPosition = ShowAnchorPosition();

            float timeCount = 0f;
            while (timeCount < transitionTime)
            {
                group.alpha = Mathf.Lerp(fromAlpha, toAlpha, timeCount / transitionTime);
                timeCount += Time.unscaledDeltaTime;
                yield return null;
            }
            group.alpha = toAlpha;
        }
    }
}
