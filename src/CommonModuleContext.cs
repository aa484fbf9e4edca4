/*
 * Base for cached shared modules drawn at a low sorting order, below dialogs, which use 50 or
 * more. Each module links its scenes through SceneManager when shown and unlinks them when hidden.
 * Unlike BaseContext, hiding leaves the module at its hide position instead of destroying it.
 */
using System.Collections;
using UnityEngine;

[BasicView]
public class CommonModuleContext : SceneContext
{
    protected const int ORDER_SORTING = 5;   
    public override bool IsCache
    {
        get { return true; }
    }

    protected override FooterButtonType ActiveFooterButton
    {
        get { return FooterButtonType.NONE; }
    }

    protected override void Awake()
    {
        base.Awake();
    }
    /// <summary>
    /// Starts transparent and, at the end of the first frame, overrides the canvas sorting order to
    /// ORDER_SORTING.
    /// </summary>
    protected override IEnumerator FixSceneContext()
    {
        canvasGroup.alpha = 0f;
        yield return new WaitForEndOfFrame();
        canvas.overrideSorting = true;
        canvas.sortingOrder = ORDER_SORTING;
    }

    /// <summary>
    /// Removes the Unity clone suffix before the prefab lookup, so "Menu(Clone)" becomes "Menu". A
    /// name that begins with the suffix is kept whole because the test is &gt; 0.
    /// </summary>
    public ContextEnum CurrentContextEnum
    {
        get
        {
            var name = gameObject.name;
            if (name.IndexOf("(Clone)") > 0)
            {
                name = name.Substring(0, name.IndexOf("(Clone)"));
            }

            return SceneManager.Instance.GetPrefabEnum(name);
        }
    }
    
    /// <summary>
    /// Status is checked after the wait and again after the transition, so a Hide started meanwhile
    /// stops this show from reaching SHOW and AfterShow.
    /// </summary>
    protected override IEnumerator InternalShow()
    {
        Status = ContextStatus.SHOW_TRANSITION;
        canvasGroup.interactable = true;
        RectTransform.anchoredPosition = ShowAnchorPosition();
        BeforeShow();
        SceneManager.Instance.LinkScene(LinkScenes);
        while (!IsReadyShow)
        {
            yield return null;
        }

        if (Status != ContextStatus.SHOW_TRANSITION)
            yield break;

        yield return StartCoroutine(ShowTransition());

        if (Status != ContextStatus.SHOW_TRANSITION)
            yield break;

        Status = ContextStatus.SHOW;
        AfterShow();
    }

    public override void AfterShow()
    {
    }

    public override   void NotifySceneChange(ContextEnum contextEnum, ContextStatus contextStatus)
    {
    }

    public override  void BeforeShow()
    {
        CanvasGroup canvasGroup = GetComponent<CanvasGroup>();
        if (canvasGroup != null)
        {
            canvasGroup.interactable = true;
            canvasGroup.blocksRaycasts = true;
        }
    }

    /// <summary>
    /// Always ends at HIDE and the hide position, with no Status recheck and no InternalDestroy.
    /// </summary>
    protected override IEnumerator InternalHide()
    {
        Status = ContextStatus.HIDE_TRANSITION;
        canvasGroup.interactable = false;
        BeforeHide();
        SceneManager.Instance.UnLinkScene(LinkScenes);
        while (!IsReadyHide)
        {
            yield return null;
        }

        yield return StartCoroutine(HideTransition());

        Status = ContextStatus.HIDE;
        RectTransform.anchoredPosition = HideAnchorPosition();
        AfterHide();
    }
    public virtual void Hide()
    {
        if (Status == ContextStatus.HIDE || Status == ContextStatus.HIDE_TRANSITION)
            return;
        StartCoroutine(InternalHide());
    }

    /// <summary>
    /// An inactive GameObject is never shown, since a coroutine cannot be started on it.
    /// </summary>
    public override void Show()
    {

        if (Status == ContextStatus.SHOW || Status == ContextStatus.SHOW_TRANSITION || !gameObject.activeSelf )
            return;

        StartCoroutine(InternalShow());
    }
    /// <summary>
    /// Registers in the common module cache under the enum resolved from the object name.
    /// </summary>
    protected override void AddCache()
    {
        SceneManager.Instance.AddCommonModuleCache(CurrentContextEnum, this);
    }
}
