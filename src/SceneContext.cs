/*
 * Base class for full-screen scene contexts: it drives their show and hide lifecycle on top of
 * `BaseContext`. `InternalShow` and `InternalHide` run in a fixed order: status change,
 * `BeforeShow` or `BeforeHide`, linking or unlinking scenes, waiting for readiness, a
 * slide-and-fade transition, then `AfterShow` or `AfterHide`. Child `ModuleContext`s collected in
 * `BeforeLoad` receive the same lifecycle calls when they are active. The shared top header, the
 * footer and the background are updated through `SceneManager`, and only when this context is the
 * current state. The context's own `ContextEnum` is worked out lazily from the GameObject name.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using UnityEngine.UI;
using System.Linq;
using UnityEngine.EventSystems;
using System;
using TMPro;

[BasicView]
public abstract class SceneContext : BaseContext
{
    /// <summary>
    /// `readonly` fixes only the list reference; the list contents can still be changed at runtime.
    /// </summary>
    public static readonly List<ContextEnum> SkipUpdateResourceContext = new List<ContextEnum>()
    {
        ContextEnum.SCENE_BATTLE,
        ContextEnum.SCENE_STRENGTHEN_RESULT,
        ContextEnum.SCENE_LEARN_SKILL,

        ContextEnum.SCENE_GACHA_RESULT,
        ContextEnum.SCENE_ANIMATION_GACHA,
        ContextEnum.SCENE_ANIMATION_NEW_MONSTER,
        ContextEnum.SCENE_ANIMATION_EVOLUTION,
        ContextEnum.SCENE_ANIMATION_STRENGTHEN,
        ContextEnum.SCENE_ANIMATION_FUSION,
        ContextEnum.SCENE_ANIMATION_REBIRTH,
        ContextEnum.SCENE_ANIMATION_NEW_MONSTER,
        ContextEnum.SCENE_GACHA_RESULT_ANIMATION_NEW,
        ContextEnum.SCENE_QUEST_REWARD,
        ContextEnum.SCENE_GOOD_JOB_MULTI,
        ContextEnum.SCENE_GOOD_JOB_SINGLE,
        ContextEnum.SCENE_EVRARIO_RESULT,
        ContextEnum.SCENE_EVRARIO_RESULT_DETAIL,

        ContextEnum.SCENE_ANIMATION_AWAKE,
    };

    public static readonly List<ContextEnum> SkipSystemDialogContext = new List<ContextEnum>()
    {
        ContextEnum.SCENE_BATTLE,
        ContextEnum.SCENE_STRENGTHEN_RESULT,
        ContextEnum.SCENE_LEARN_SKILL,

        ContextEnum.SCENE_GACHA_RESULT,
        ContextEnum.SCENE_ANIMATION_GACHA,
        ContextEnum.SCENE_ANIMATION_NEW_MONSTER,

        ContextEnum.SCENE_EVRARIO_ROOM,
        ContextEnum.SCENE_EVRARIO_ROOM_LIST,
        ContextEnum.SCENE_EVRARIO_RESULT,
        ContextEnum.SCENE_EVRARIO_RESULT_DETAIL,

        ContextEnum.SCENE_SELECT_TEAM_PVP,
        ContextEnum.SCENE_PVP_SETTING,
        ContextEnum.SCENE_ROOM,
        ContextEnum.SCENE_ROOM_LIST,

        ContextEnum.SCENE_EVRARIO_SELECT_MONSTER,
    };

    /// <summary>
    /// When a monster box context reloads, it plays its show transition again if the next state is
    /// in this list (see `ReloadInternal`).
    /// </summary>
    public static readonly List<ContextEnum> MonsterBoxHandler = new List<ContextEnum>()
    {
        ContextEnum.SCENE_MONSTER_BOX_MAIN,
        ContextEnum.SCENE_STRENGTHEN,
        ContextEnum.SCENE_SELL_MONSTER,

        ContextEnum.SCENE_EVOLUTION,
        ContextEnum.SCENE_REBIRTH,

        ContextEnum.SCENE_MONSTER_ITEM_SELECT_MONSTER,
        ContextEnum.SCENE_MONSTER_RENTAL_FOR_RELEASE,
        ContextEnum.SCENE_EDIT_TEAM_SELECT_MONSTER,
        ContextEnum.SCENE_MONSTER_HOLDER_LEARN_SKILL
    };

    /// <summary>
    /// Same role as `MonsterBoxHandler`, but for the skill jewel box context.
    /// </summary>
    public static readonly List<ContextEnum> SkillBoxHandler = new List<ContextEnum>()
    {
        ContextEnum.SCENE_SKILL_JEWEL_BOX_HOLDER,
        ContextEnum.SCENE_SELL_SKILL_JEWEL,
    };

    public ContextBackgroundType BackGround;
    public Color BackgroundColor = Color.white;
    public Material BackgroundMaterial;

    /// <summary>
    /// Set to true on every `BeforeShow`; this class never sets it back to false.
    /// </summary>
    public bool IsAddHistory { get; protected set; }

    /// <summary>
    /// Passed to `SceneManager.LinkScene` on show and `UnLinkScene` on hide; `AddLink` fills it.
    /// </summary>
    [HideInInspector]
    public Dictionary<ContextEnum, object> LinkScenes = new Dictionary<ContextEnum, object>();

    /// <summary>
    /// Collected in `BeforeLoad` from children, including inactive ones. Only modules active in the
    /// hierarchy at each lifecycle call receive that call.
    /// </summary>
    [HideInInspector]
    public List<ModuleContext> Modules = new List<ModuleContext>();

    public bool isTitleTextMeshPro;
    public bool isShowHeader;
    public bool isShowBtnBack;
    public bool IsShowHelpBtn;
    public string title;
    public Sprite headerImage;
    public ContextEnum backTo;
    public Action OnBtnHelpClick;
    public Action OnBtnBackClick;

    /// <summary>
    /// Shared by `ShowTransition` and `HideTransition`. It is set to true by
    /// `ShowTransitionCallBack` when the position tween completes.
    /// </summary>
    protected bool isTransitionCompleted;
    private GameObject topHeaderGO;
    private TopHeaderController topController;
    [HideInInspector]
    public string LocalState = string.Empty;
    protected CanvasGroup canvasGroup;

    protected Canvas canvas;
    protected GraphicRaycaster graphicRaycaster;

    /// <summary>
    /// A CanvasScaler `matchWidthOrHeight` of 0 matches width and 1 matches height; `CanvasMatch`
    /// picks between them.
    /// </summary>
    protected const float CANVAS_MATCH_WIDTH = 0f;
    protected const float DEFAULT_CANVAS_MATCH = 1f;

    public int SizeHeader = 28;

    #region Transition
    protected const float DELAY_SHOW_ANIM = 0.15f;

    #endregion

    #region Get Set

    private ContextEnum _currentContextEnum;
    /// <summary>
    /// On first read, it strips a "(Clone)" suffix from the GameObject name and asks `SceneManager`
    /// for the matching enum. While the lookup returns NONE, the lookup is repeated on each read.
    /// </summary>
    public ContextEnum CurrentContextEnum
    {
        get
        {
            if (_currentContextEnum == ContextEnum.NONE)
            {
                string realName = this.gameObject.name;

                // The check is greater than 0, so "SceneShop(Clone)" becomes "SceneShop", but a
                // name that begins with "(Clone)" is left as it is.
                if (realName.IndexOf("(Clone)") > 0)
                {
                    realName = realName.Substring(0, realName.IndexOf("(Clone)"));
                }

                this._currentContextEnum = SceneManager.Instance.GetPrefabEnum(realName);
            }

            return _currentContextEnum;
        }
    }

    #endregion

    protected abstract FooterButtonType ActiveFooterButton { get; }

    protected virtual void OnApplicationQuit()
    {
    }

    #region Unity Method
    /// <summary>
    /// Makes sure a Canvas, a CanvasGroup and a GraphicRaycaster exist, adding any that are
    /// missing, because later steps use all three without null checks.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();
        this._rectTransform = GetComponent<RectTransform>();

        canvas = GetComponent<Canvas>();
        if (canvas == null)
        {
            canvas = this.gameObject.AddComponent<Canvas>();
        }
        canvasGroup = GetComponent<CanvasGroup>();
        if (canvasGroup == null)
        {
            canvasGroup = this.gameObject.AddComponent<CanvasGroup>();
        }

        graphicRaycaster = GetComponent<GraphicRaycaster>();
        if (graphicRaycaster == null)
        {
            graphicRaycaster = this.gameObject.AddComponent<GraphicRaycaster>();
        }

        this.StartCoroutine(FixSceneContext());
    }

    /// <summary>
    /// Does nothing when this scene has no top header controller, that is, when `isShowHeader` was
    /// false at `BeforeLoad`.
    /// </summary>
    public void EscapeClick()
    {
        if (this.topController != null)
        {
            this.topController.BackClick();
        }
    }

    /// <summary>
    /// Returns 0 (match width) when `GameUtil.bIsIphoneX_Resolution` is set, and 1 (match height)
    /// otherwise.
    /// </summary>
    protected virtual float CanvasMatch
    {
        get
        {
            if (GameUtil.bIsIphoneX_Resolution)
            {
                return CANVAS_MATCH_WIDTH;
            }
            return DEFAULT_CANVAS_MATCH;
        }
    }

    private void ChangeCanvasMatch()
    {
        // Only tweens when the scaler's current value differs from the target. For example, it
        // goes from 1 to 0 over `TRANSITION_TIME` when entering an iPhone X layout scene.
        if (SceneManager.Instance.Scaler != null && SceneManager.Instance.Scaler.matchWidthOrHeight != this.CanvasMatch)
        {
            LeanTween.value(this.gameObject, SceneManager.Instance.Scaler.matchWidthOrHeight, this.CanvasMatch, GameDefine.TRANSITION_TIME).setOnUpdate(this.UpdateCanvasMatch);
        }
    }

    private void UpdateCanvasMatch(float val)
    {
        SceneManager.Instance.Scaler.matchWidthOrHeight = val;
    }

    protected virtual IEnumerator FixSceneContext()
    {
        // Starts fully transparent; the show transition later fades alpha from 0 to 1.
        canvasGroup.alpha = 0f;
        yield return new WaitForEndOfFrame();
        // Applied after the first frame ends, once the Canvas is set up, so every scene starts
        // with its own sorting at order 0.
        canvas.overrideSorting = true;
        canvas.sortingOrder = 0;

        // Turns off raycasts on all TextMeshPro texts, including inactive ones, so text does not
        // block clicks meant for elements underneath.
        var listGUI = this.gameObject.GetComponentsInChildren<TextMeshProUGUI>();
        foreach (var item in listGUI)
        {
            item.raycastTarget = false;
        }
    }

    #endregion

    #region Handle Canvas
    public void FixSortingOrder(int index)
    {
        StartCoroutine(FixSortingOrderInternal(index));
    }

    /// <summary>
    /// Waits one frame before setting the order. If this starts in the same frame as
    /// `FixSceneContext`, the given index is applied after that method's end-of-frame reset to 0.
    /// </summary>
    private IEnumerator FixSortingOrderInternal(int index)
    {
        yield return null;
        this.canvas.sortingOrder = index;
    }
    #endregion

    #region Load Show Hide

    public override void PassParams(params object[] args)
    {
        base.PassParams(args);
    }

    public virtual object[] GetBackParams()
    {
        return null;
    }

    public virtual bool IsInorgeBackKey
    {
        get
        {
            return false;
        }
    }

    public virtual void PassLinkScene(ContextEnum contextEnum, object obj)
    {
        Logger.LogMe(string.Format("Please Override LinkScene : [{0}]", contextEnum));
    }
    #endregion

    #region Show Hide

    /// <summary>
    /// Adds child modules it has not seen before, so repeated loads do not register a module twice.
    /// If a header is wanted, it makes sure the shared header exists by initialising the common
    /// modules first.
    /// </summary>
    public override void BeforeLoad()
    {
        base.BeforeLoad();

        ModuleContext[] listModule = this.gameObject.GetComponentsInChildren<ModuleContext>(true);

        foreach (ModuleContext module in listModule)
        {
            if (!this.Modules.Contains(module))
            {
                Modules.Add(module);
            }
        }

        if (isShowHeader)
        {
            if (SceneManager.Instance.TopHeaderController == null)
            {
                SceneManager.Instance.MyPageRealScene.InitCommonModule();
            }

            topController = SceneManager.Instance.TopHeaderController;
            topHeaderGO = topController.gameObject;
        }
    }

    public override void AfterLoad()
    {
        // Unity's overloaded `==` is true for a destroyed object, so a context destroyed during
        // loading skips the rest.
        if (this == null)
        {
            return;
        }
        base.AfterLoad();

        // Parks the scene off-screen to the left at three times `MOVE_DISTANCE` until it is shown.
        this.RectTransform.anchoredPosition = new Vector2(-BaseContext.MOVE_DISTANCE * 3, 0);
    }

    #endregion

    #region Before/After Show

    /// <summary>
    /// With `BACK`, this scene takes the reference context's sibling index, which moves that
    /// context one place up. In any other case, or with no context, it becomes the last child index
    /// of `RootContext`.
    /// </summary>
    public void SetIndexToTop(SceneContext context, RefContextPositon refContextPositon)
    {
        if (context)
        {
            switch (refContextPositon)
            {
                case RefContextPositon.BACK:
                    int siblingIndex = context.gameObject.transform.GetSiblingIndex();
                    this.gameObject.transform.SetSiblingIndex(siblingIndex);
                    break;
                default:
                    this.gameObject.transform.SetSiblingIndex(SceneManager.Instance.RootContext.childCount - 1);
                    break;
            }
        }
        else
        {
            this.gameObject.transform.SetSiblingIndex(SceneManager.Instance.RootContext.childCount - 1);
        }
    }

    /// <summary>
    /// Marks a switch as in progress; `AfterShow` clears the mark. Battle is handled separately: it
    /// gets no footer update or raycast change, its header is destroyed, and the gacha scene and
    /// the scene cache are cleared.
    /// </summary>
    public override void BeforeShow()
    {
        SceneManager.Instance.IsInSwitchProcess = true;
        base.BeforeShow();

        // reset iidentify id
        if (IdentifyId != string.Empty)
        {
            // A fresh GUID replaces the id on each show, but only for a context that already
            // carries a non-empty id.
            IdentifyId = Guid.NewGuid().ToString();
        }

        if (this.CurrentContextEnum != ContextEnum.SCENE_BATTLE)
        {
            MainMenuViewModel.ActiveFooterButton(this.ActiveFooterButton);
            CanvasGroup canvasGroup = GetComponent<CanvasGroup>();
            if (canvasGroup != null)
            {
                // Re-enables input that `BeforeHide` turned off.
                canvasGroup.blocksRaycasts = true;
            }
        }

        if (this.CurrentContextEnum == ContextEnum.SCENE_BATTLE)
        {
            var gachaContext = SceneManager.Instance.GetCache(ContextEnum.SCENE_GACHA);
            if (gachaContext != null)
            {
                var gachaContextComp = gachaContext.GetComponent<SceneGachaViewModel>();
                if (gachaContextComp != null)
                {
                    gachaContextComp.ClearCaheGacha();
                    GameUtil.DestroyObj(gachaContextComp.gameObject);
                }
            }

            // Entering battle empties the whole scene cache, after the cached gacha context has
            // been cleaned up and destroyed.
            SceneManager.Instance.ClearCache();
        }
        this.IsAddHistory = true;

        this.ChangeCanvasMatch();

        about_to_fade_in();

        void about_to_fade_in()
        {
            foreach (ModuleContext module in this.Modules)
            {
                if (module.gameObject.activeInHierarchy)
                {
                    module.BeforeShow();
                }
            }

            StopCoroutine("WaitForShow");
            if (this.CurrentContextEnum != ContextEnum.SCENE_BATTLE)
            {
                this.isShowTopHeader(isShowHeader, isShowBtnBack, title, backTo);
            }
            else
            {
                GameUtil.DestroyObj(topHeaderGO);
            }

            // The background changes only when this context is the current state, so a scene shown
            // in the background does not replace the active scene's backdrop.
            if (SceneManager.Instance.CurrentState != null && this.CurrentContextEnum == SceneManager.Instance.CurrentState.ContextEnum)
            {
                SceneManager.Instance.ChangeBackground(BackGround, BackgroundColor, BackgroundMaterial);
            }
        }
    }

    public virtual void NotifySceneChange(ContextEnum contextEnum, BaseContext.ContextStatus contextStatus)
    {
        SceneManager.Instance.NotifySceneContextChange(contextEnum, contextStatus);
    }

    /// <summary>
    /// Repeats the header and background step of `BeforeShow` without notifying modules.
    /// </summary>
    public override void GetHeaderAndBackGround()
    {
        base.GetHeaderAndBackGround();

        if (this.CurrentContextEnum != ContextEnum.SCENE_BATTLE)
        {
            this.isShowTopHeader(isShowHeader, isShowBtnBack, title, backTo);
        }
        else
        {
            GameUtil.DestroyObj(topHeaderGO);
        }

        if (SceneManager.Instance.CurrentState != null && this.CurrentContextEnum == SceneManager.Instance.CurrentState.ContextEnum)
        {
            SceneManager.Instance.ChangeBackground(BackGround, BackgroundColor, BackgroundMaterial);
        }
    }

    /// <summary>
    /// Ends the switch, hides the indicator and loading screen, and notifies active modules and
    /// `SceneManager`. It then starts the header and footer check and broadcasts the new status.
    /// After a return from battle, it also clears and disables the screen fader.
    /// </summary>
    public override void AfterShow()
    {
        SceneManager.Instance.IsInSwitchProcess = false;

        UIIndicator.Hide();
        base.AfterShow();

        foreach (ModuleContext module in this.Modules)
        {
            if (module.gameObject.activeInHierarchy)
            {
                module.AfterShow();
            }
        }
        SceneManager.Instance.HideLoading();
        SceneManager.Instance.TransitionCompleted();

        SceneManager.Instance.CheckMaintenScene(this.CurrentContextEnum);
        this.StartCoroutine(VerifyComponentStatus());
        this.NotifySceneChange(CurrentContextEnum, Status);

        if (SceneManager.Instance.isBattleBack)
        {
            if (SceneManager.Instance.ScreenFaderImg != null)
            {
                SceneManager.Instance.ScreenFaderImg.color = new Color(0, 0, 0, 0);
                SceneManager.Instance.ScreenFaderImg.GetComponent<Canvas>().enabled = false;
            }
        }

    }

    /// <summary>
    /// Waits one frame so that scene switching has settled. Then, only if this is still the current
    /// state, it shows or hides the header and footer to match `HideModules()`.
    /// </summary>
    protected virtual IEnumerator VerifyComponentStatus()
    {
        yield return null;

        if (SceneManager.Instance.CurrentState != null && SceneManager.Instance.CurrentState.ContextEnum == CurrentContextEnum)
        {
            // A status at or above `SHOW_TRANSITION` counts as shown or showing, so `Hide` is only
            // called on a visible header and `Show` only on a hidden one.
            if (HideModules().Contains(ContextEnum.MODULE_HEADER))
            {
                if (SceneManager.Instance.HeaderViewModel != null && SceneManager.Instance.HeaderViewModel.Status >= BaseContext.ContextStatus.SHOW_TRANSITION)
                {
                    SceneManager.Instance.HeaderViewModel.Hide();
                }
            }
            else
            {
                if (SceneManager.Instance.HeaderViewModel != null && SceneManager.Instance.HeaderViewModel.Status < BaseContext.ContextStatus.SHOW_TRANSITION)
                {
                    SceneManager.Instance.HeaderViewModel.Show();
                }
            }

            if (HideModules().Contains(ContextEnum.MODULE_FOOTER))
            {
                if (SceneManager.Instance.MainMenuViewModel != null && SceneManager.Instance.MainMenuViewModel.Status >= BaseContext.ContextStatus.SHOW_TRANSITION)
                {
                    SceneManager.Instance.MainMenuViewModel.Hide();
                }
            }
            else
            {
                if (SceneManager.Instance.MainMenuViewModel != null && SceneManager.Instance.MainMenuViewModel.Status < BaseContext.ContextStatus.SHOW_TRANSITION)
                {
                    SceneManager.Instance.MainMenuViewModel.Show();
                }
            }

        }
    }

    #endregion

    #region Data

    public void Reload(params object[] args)
    {
        StartCoroutine(ReloadInternal(args));
    }

    /// <summary>
    /// Plays the hide transition, then calls `OnReloadHide`. It plays the show transition again
    /// only when the next state still belongs to this scene.
    /// </summary>
    private IEnumerator ReloadInternal(params object[] args)
    {
        yield return StartCoroutine(HideTransition());

        this.OnReloadHide(args);

        // It shows again when this is the skill jewel box and the next state is in
        // `SkillBoxHandler`, or when this is the monster box and the next state is in
        // `MonsterBoxHandler`, or when the next state is this context. For example, the monster
        // box reloading with next state `SCENE_STRENGTHEN` shows again.
        if ((this.CurrentContextEnum == ContextEnum.SCENE_SKILL_JEWEL_BOX
            && (SkillBoxHandler.Contains(SceneManager.Instance.NextState))
            || (this.CurrentContextEnum == ContextEnum.SCENE_MONSTER_BOX
            && MonsterBoxHandler.Contains(SceneManager.Instance.NextState))
            || SceneManager.Instance.NextState == this.CurrentContextEnum)
            )
        {
            yield return StartCoroutine(ShowTransition());

            this.OnReloadShow(args);
        }
    }

    public virtual void OnReloadHide(params object[] args)
    {
    }

    public virtual void OnReloadShow(params object[] args)
    {

    }

    #endregion

    #region Transition

    /// <summary>
    /// Slides horizontally from the hidden x position to the shown x position while fading alpha
    /// from 0 to 1. Both tweens last 1.5 times `TRANSITION_TIME`, and only the slide's completion
    /// ends the wait.
    /// </summary>
    protected override IEnumerator ShowTransition()
    {
        this.canvasGroup.alpha = 0f;
        this._rectTransform.anchoredPosition = HideAnchorPosition();

        this.isTransitionCompleted = false;

        LeanTween.value(this.gameObject, this._rectTransform.anchoredPosition.x, ShowAnchorPosition().x, GameDefine.TRANSITION_TIME * 1.5f).setOnUpdate(this.UpdateRectPos).setOnComplete(this.ShowTransitionCallBack).setEase(LeanTweenType.easeOutQuad);
        LeanTween.value(this.gameObject, 0f, 1f, GameDefine.TRANSITION_TIME * 1.5f).setOnUpdate(this.UpdateAlpha);

        while (!isTransitionCompleted)
        {
            yield return null;
        }
    }

    protected override IEnumerator HideTransition()
    {
        this.isTransitionCompleted = false;
        // Reuses `ShowTransitionCallBack` to set the shared completion flag when the move
        // finishes.
        LeanTween.move(this._rectTransform, HideAnchorPosition(), GameDefine.TRANSITION_TIME * 1.5f).setOnComplete(this.ShowTransitionCallBack).setEase(LeanTweenType.easeOutQuad);
        LeanTween.value(this.gameObject, 1f, 0f, GameDefine.TRANSITION_TIME * 1.5f).setOnUpdate(this.UpdateAlpha);

        while (!isTransitionCompleted)
        {
            yield return null;
        }
    }

    protected virtual bool IsLockFooter
    {
        get
        {
            return false;
        }
    }

    /// <summary>
    /// The y position is forced to 0, so slide tweens only change x.
    /// </summary>
    public void UpdateRectPos(float val)
    {
        this._rectTransform.anchoredPosition = new Vector2(val, 0f);
    }

    public void UpdateAlpha(float val)
    {
        this.canvasGroup.alpha = val;
    }

    public void ShowTransitionCallBack()
    {
        this.isTransitionCompleted = true;
    }

    /// <summary>
    /// Order matters here. Position and status are set first, stuck dialogs are cleared, then
    /// `BeforeShow` runs and scenes are linked. After `IsReadyShow` is true it runs the transition,
    /// applies the footer lock, sets the status to `SHOW` and calls `AfterShow`.
    /// </summary>
    protected override IEnumerator InternalShow()
    {
        this.RectTransform.localPosition = ShowAnchorPosition();
        Status = BaseContext.ContextStatus.SHOW_TRANSITION;
        this.canvasGroup.interactable = true;

        SceneManager.Instance.ForceHideStuckDialog();
        this.BeforeShow();

        SceneManager.Instance.LinkScene(this.LinkScenes);

        while (!IsReadyShow)
        {
            yield return null;
        }

        yield return StartCoroutine(ShowTransition());

        // The footer is unlocked after the transition unless `IsLockFooter` is overridden to
        // return true.
        if (IsLockFooter)
        {
            MainMenuViewModel.ToogltFooterLock(true);
        }
        else
        {
            MainMenuViewModel.ToogltFooterLock(false);
        }

        Status = BaseContext.ContextStatus.SHOW;
        this.AfterShow();

        // The shown position is set again after `AfterShow`, in case the transition or module
        // callbacks moved the scene.
        this.RectTransform.localPosition = ShowAnchorPosition();
        SceneManager.Instance.MyPageRealScene.FlyController.FlyControl.StartFly(true);
    }

    /// <summary>
    /// The reverse of `InternalShow`. It marks the scene as hiding, locks the footer, blocks
    /// interaction, hides a shown header and stops the fly effect. Then it runs `BeforeHide`,
    /// unlinks scenes, waits for `IsReadyHide`, transitions out, parks the scene and calls
    /// `AfterHide`.
    /// </summary>
    protected override IEnumerator InternalHide()
    {
        Status = BaseContext.ContextStatus.HIDE_TRANSITION;
        MainMenuViewModel.ToogltFooterLock(true);
        this.canvasGroup.interactable = false;

        if (this.topController != null && this.topController.Status == BaseContext.ContextStatus.SHOW)
        {
            this.topController.Hide();
        }

        SceneManager.Instance.MyPageRealScene.FlyController.FlyControl.StartFly(false);

        this.BeforeHide();

        SceneManager.Instance.UnLinkScene(this.LinkScenes);

        while (!IsReadyHide)
        {
            yield return null;
        }

        yield return StartCoroutine(HideTransition());

        Status = BaseContext.ContextStatus.HIDE;
        this.RectTransform.anchoredPosition = HideAnchorPosition();
        this.AfterHide();
    }

    public override void BeforeHide()
    {
        base.BeforeHide();

        foreach (ModuleContext module in this.Modules)
        {
            if (module.gameObject.activeInHierarchy)
            {
                module.BeforeHide();
            }
        }

        // Stops input during the hide; `BeforeShow` turns it back on.
        CanvasGroup canvasGroup = GetComponent<CanvasGroup>();
        if (canvasGroup != null)
        {
            canvasGroup.blocksRaycasts = false;
        }
    }

    public override void AfterHide()
    {
        base.AfterHide();
        foreach (ModuleContext module in this.Modules)
        {
            if (module.gameObject.activeInHierarchy)
            {
                module.AfterHide();
            }
        }

        // Moves the scene back to the off-screen x used by `AfterLoad`, keeping y and z, and
        // resets its scale to 1.
        this.gameObject.transform.localPosition = new Vector3(-BaseContext.MOVE_DISTANCE * 3, this.gameObject.transform.localPosition.y, this.gameObject.transform.localPosition.z);
        this.gameObject.transform.localScale = Vector3.one;
    }

    #endregion

    #region Zoom In

    public override void BeforeZoomIn()
    {
        base.BeforeZoomIn();
        SceneManager.Instance.TopHeaderController.Hide();
    }


    #endregion

    #region Handle Context

    /// <summary>
    /// Inserts the link or overwrites an existing value for the same key, so each scene has at most
    /// one entry.
    /// </summary>
    public void AddLink(ContextEnum linkScene, object value)
    {
        if (this.LinkScenes.ContainsKey(linkScene))
        {
            this.LinkScenes[linkScene] = value;
        }
        else
        {
            this.LinkScenes.Add(linkScene, value);
        }
    }

    protected override void AddCache()
    {
        SceneManager.Instance.AddCache(CurrentContextEnum, this.gameObject);
    }
    public void DestroyScene()
    {
        this.InternalDestroy();
    }

    /// <summary>
    /// Cached contexts are left alone. Otherwise it unloads, detaches every registered listener and
    /// destroys the GameObject.
    /// </summary>
    protected override void InternalDestroy()
    {
        if (!IsCache)
        {
            BeforeUnLoad();

            foreach (IListener listener in listeners)
            {
                listener.detach();
            }
            GameUtil.DestroyObj(this.gameObject);
        }
    }

    #endregion

    public virtual bool IsClearOldContext
    {
        get
        {
            return false;
        }
    }

    #region PopupHandling
    public virtual void OnPopupToken(int action, bool isSelect)
    {
    }
    #endregion

    #region Header
    public void LockBtnBack(bool isLock)
    {
        this.topController.LockBtnBack(isLock);
    }

    /// <summary>
    /// Does nothing unless this context is the current state's context and its enum matches. In
    /// that case it hides any current header and, if `isShow` is true, shows it again once the
    /// scene is ready.
    /// </summary>
    public void isShowTopHeader(bool isShow, bool isShowBtnBack, string title, ContextEnum backTo = ContextEnum.NONE)
    {
        if (SceneManager.Instance.CurrentState == null || !SceneManager.Instance.CurrentState.Context.Equals(this))
        {
            return;
        }

        if (SceneManager.Instance.CurrentState != null)
        {
            if (this.CurrentContextEnum != SceneManager.Instance.CurrentState.ContextEnum)
            {
                return;
            }
        }

        if (topController != null)
        {
            topController.HideHeader();
        }

        if (isShow)
        {
            StartCoroutine(WaitForShow(title, isShowBtnBack, backTo));
        }
    }

    /// <summary>
    /// Requires `topController`, which `BeforeLoad` only sets when `isShowHeader` is true. The
    /// title is always sent with size 28.
    /// </summary>
    public void ChangeHeaderName(string Title)
    {
        if (SceneManager.Instance.CurrentState == null || !SceneManager.Instance.CurrentState.Context.Equals(this))
        {
            return;
        }

        if (SceneManager.Instance.CurrentState != null)
        {
            if (this.CurrentContextEnum != SceneManager.Instance.CurrentState.ContextEnum)
            {
                return;
            }
        }

        topController.ChangeTitle(Title, 28);
    }
    #endregion

    public override void AfterZoomIn()
    {
        base.AfterZoomIn();
    }

    public override void ForceDestroyScene()
    {
        base.ForceDestroyScene();
    }

    /// <summary>
    /// Waits for `IsReadyShow`, then exits if the header was destroyed in the meantime, for example
    /// on battle. Otherwise it shows and configures the header and adds the help and back handlers
    /// when they are set.
    /// </summary>
    private IEnumerator WaitForShow(string title, bool isShowBtnBack, ContextEnum backTo)
    {
        while (!IsReadyShow) { yield return null; }

        if (topHeaderGO == null || topController == null)
        {
            yield break;
        }

        topHeaderGO.GetComponent<BaseContext>().Show();
        topController.process(title, isShowBtnBack, backTo, this, isTitleTextMeshPro, IsShowHelpBtn);

        // Uses `+=`, so each run adds these handlers to the header's actions on top of any that
        // are already subscribed.
        if (IsShowHelpBtn && OnBtnHelpClick != null)
        {
            topController.OnHelpBtnClickAction += OnBtnHelpClick;
        }

        if (isShowBtnBack && OnBtnBackClick != null)
        {
            topController.OnBackBtnClickAction += OnBtnBackClick;
        }
    }
}
