/*
 * Base for dialogs shown over the current scene. Awake makes sure a Canvas, CanvasGroup and
 * GraphicRaycaster exist and lifts the canvas to sorting order 50 or higher. While a dialog shows,
 * the scene's CanvasGroup stops blocking raycasts, and a button handler calls DialogCallBack,
 * which hides the dialog and runs the callback at the given index in CustomCallbacks. AfterHide
 * asks SceneManager for the next dialog, restores the scene's raycasts once no dialogs remain, and
 * decrements the static dialogCount, clearing dialog textures at zero.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[BasicView]
public class DialogContext : ModuleContext
{
    private const int ORDER_SORTING = 6;
    protected const string DIALOG_SORTING_LAYER_NAME = "Default";
    
    protected CanvasGroup canvasGroup = null;

    protected Canvas canvas;

    protected GraphicRaycaster graphicRaycaster;

    /// <summary>
    /// Indexed by DialogCallBack; CreateCallBacks builds it so that argument order gives the
    /// indexes.
    /// </summary>
    public List<Callback> CustomCallbacks = null;

    /// <summary>
    /// Set in AfterShow and cleared in BeforeShow and on the first DialogCallBack, so each shown
    /// dialog answers at most one click.
    /// </summary>
    protected bool ClickEnable = false;
    
    /// <summary>
    /// Forced dialogs sort higher, register with the back-click handler, count against
    /// SceneManager.CurDialogWithOutHandle and are never cached.
    /// </summary>
    public bool IsForceDialog = false;

    public bool IsClone = false;


    /// <summary>
    /// Incremented in every dialog's AfterShow and decremented in every AfterHide; reaching zero
    /// clears dialog textures.
    /// </summary>
    public static int dialogCount = 0;
     public static readonly List<ContextEnum> AllowDuplicateList = new List<ContextEnum>()
        {
            ContextEnum.DIALOG_MESSAGE,
            ContextEnum.DIALOG_MESSAGE_BIG,
            ContextEnum.DIALOG_TUTORIAL_A,
            ContextEnum.DIALOG_NEW_SKILL,
            ContextEnum.DIALOG_CONFIRM_NEW_SKILL,
            ContextEnum.DIALOG_NEW_SKILL_DETAIL,
            ContextEnum.DIALOG_CUSTOM_WEBVIEW,
            ContextEnum.DIALOG_CUSTOM_MESSAGE,
            ContextEnum.DIALOG_REWARD_MISSION,
            ContextEnum.DIALOG_END_MISSION,
            ContextEnum.DIALOG_START_MISSION,
            ContextEnum.DIALOG_MONSTER_RENTAL_MONSTER_RETURN_COMPLETE,
            ContextEnum.DIALOG_ONE_TIME_PACKAGE,
            ContextEnum.DIALOG_API_ERROR,
            ContextEnum.DIALOG_CONTINUE_BATTLE,
            ContextEnum.DIALOG_CONFIRM,
            ContextEnum.DIALOG_SHOW_CONDITION,
            ContextEnum.DIALOG_EVENT_BANNER,
            ContextEnum.DIALOG_LOGIN_STAMP,
            ContextEnum.DIALOG_LOGIN_BONUS,
            ContextEnum.DIALOG_BATTLE_MESSAGE,
            ContextEnum.DIALOG_STAMP_EXPIRE,
            ContextEnum.DIALOG_UNLOCK_GACHA,
            ContextEnum.DIALOG_POINT_REWARD_ARENA,
            ContextEnum.DIALOG_GUILD_CONFIRM,
            ContextEnum.DIALOG_INTRO_GAME,
            ContextEnum.DIALOG_INTRO_GAME_TYPE_2,
            ContextEnum.DIALOG_ANIMATION_COLLECTION,
            ContextEnum.DIALOG_HEROES_CHALLENGE_SCORE_REWARD,
            ContextEnum.DIALOG_REWARD_GROWTH_PACK,
            ContextEnum.DIALOG_BUY_GROWTH_PACK,
            ContextEnum.DIALOG_INTRODUCE_AREA_REWARD,
            ContextEnum.DIALOG_ADMIN_MESSAGE
        };
    
    /// <summary>
    /// Forced or cloned dialogs are not cached, which makes InternalDestroy destroy them.
    /// </summary>
    public override bool IsCache
    {
        get { return IsForceDialog == false && IsClone == false; }
    }

    public override void OnEnable()
    {
    }

    protected override void AddCache()
    {
        SceneManager.Instance.AddCache(CurrentContextEnum, gameObject);
    }

    /// <summary>
    /// Adds any missing component after base.Awake, so FixContext and the show and hide coroutines
    /// can use them without further checks.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();
        canvas = GetComponent<Canvas>();
        if (canvas == null)
        {
            canvas = gameObject.AddComponent<Canvas>();
        }

        canvasGroup = GetComponent<CanvasGroup>();
        if (canvasGroup == null)
        {
            canvasGroup = gameObject.AddComponent<CanvasGroup>();
        }

        graphicRaycaster = GetComponent<GraphicRaycaster>();
        if (graphicRaycaster == null)
        {
            graphicRaycaster = gameObject.AddComponent<GraphicRaycaster>();
        }

        StartCoroutine(FixContext());
    }

    /// <summary>
    /// ClickEnable turns on only here, once the fade-in has finished.
    /// </summary>
    public override void AfterShow()
    {
        ClickEnable = true;
        base.AfterShow();
        dialogCount++; // add for animation controll
        if (IsForceDialog)
        {
            BaseRealScene.Instance.RegisterBackClick(this);
        }
        NotifyDialogChange(CurrentContextEnum, Status);
    }

    public virtual void NotifyDialogChange(ContextEnum contextEnum, ContextStatus contextStatus)
    {
        SceneManager.Instance.NotifyDialogContextChange(contextEnum, contextStatus);
    }

    public override void BeforeHide()
    {
        base.BeforeHide();
        if (IsForceDialog)
        {
            BaseRealScene.Instance.UnregisBackClidck(this);
        }
    }

    private ContextEnum _currentContextEnum = ContextEnum.NONE;

    /// <summary>
    /// Resolved once from the object name with any "(Clone)" suffix removed, then cached; NONE
    /// means it has not been resolved yet.
    /// </summary>
    public ContextEnum CurrentContextEnum
    {
        get
        {
            if (_currentContextEnum == ContextEnum.NONE)
            {
                var name = gameObject.name;
                if (name.IndexOf("(Clone)") > 0)
                {
                    name = name.Substring(0, name.IndexOf("(Clone)"));
                }
                _currentContextEnum = SceneManager.Instance.GetPrefabEnum(name);
            }

            return _currentContextEnum;
        }
    }

    /// <summary>
    /// After the first frame, raises the sorting order to at least sortingOrder and never lowers a
    /// higher one. Forced dialogs add 10 plus SceneManager.CurDialogWithOutHandle, so a value of 2
    /// gives a floor of 50 + 10 + 2 = 62.
    /// </summary>
    protected virtual IEnumerator FixContext(int sortingOrder = 50)
    {
        canvasGroup.alpha = 0f;
        yield return new WaitForEndOfFrame();
        canvas.overrideSorting = true;
        canvas.sortingLayerName = DIALOG_SORTING_LAYER_NAME;
        if (IsForceDialog)
        {
            sortingOrder += 10 + SceneManager.Instance.CurDialogWithOutHandle;
        }

        if (canvas.sortingOrder < sortingOrder)
        {
            canvas.sortingOrder = sortingOrder;
        }
    }

    /// <summary>
    /// Copies the arguments in order, so the first callback becomes index 0 for DialogCallBack.
    /// </summary>
    public static List<Callback> CreateCallBacks(params Callback[] customCallBacks)
    {
        List<Callback> Callbacks = new List<Callback>();
        foreach (var item in customCallBacks)
        {
            Callbacks.Add(item);
        }

        return Callbacks;
    }

    /// <summary>
    /// Hide starts before the callback runs, so the callback sees Status HIDE_TRANSITION. With no
    /// args the callback receives the dialog itself, otherwise it receives args. A null list or an
    /// index past its end invokes nothing, while a null entry is logged.
    /// </summary>
    protected void DialogCallBack(int index = 0, params object[] args)
    {
        if (ClickEnable == false)
        {
            return;
        }

        ClickEnable = false;

        if (Status != ContextStatus.HIDE_TRANSITION)
        {
            Hide();
            if (CustomCallbacks != null && CustomCallbacks.Count > index)
            {
                if (CustomCallbacks[index] != null)
                {
                    if (args == null || args.Length == 0)
                    {
                        CustomCallbacks[index](this);
                    }
                    else
                    {
                        CustomCallbacks[index](args);
                    }
                }
                else
                {
                    Logger.LogMe(string.Format("Canot callback with index = {0}", index));
                }
            }
        }
    }

    /// <summary>
    /// Counts down a forced dialog and drops it from ListDialogWithoutHandle before ShowNextDialog.
    /// Scene raycasts return only when SceneManager._diaglogs is empty, and the scene change is
    /// then re-notified with the scene's current status.
    /// </summary>
    public override void AfterHide()
    {
        base.AfterHide();
        if (IsForceDialog && SceneManager.Instance.CurDialogWithOutHandle > 0)
        {
            SceneManager.Instance.CurDialogWithOutHandle--;
            if (SceneManager.Instance.ListDialogWithoutHandle.Contains(this))
            {
                SceneManager.Instance.ListDialogWithoutHandle.Remove(this);
            }
        }

        SceneManager.Instance.ShowNextDialog();
         
        if (SceneManager.Instance._diaglogs.Count == 0)
        {
            if (SceneManager.Instance.CurrentState != null &&
                SceneManager.Instance.CurrentState.Context != null)
            {
                var sceneRaycaster = SceneManager.Instance.CurrentState.Context.GetComponent<CanvasGroup>();
                if (sceneRaycaster != null)
                {
                    sceneRaycaster.blocksRaycasts = true;
                }
            }
        }

        // Forced clones are destroyed here directly once their hide completes.
        if (IsForceDialog && IsClone)
        {
            GameUtil.DestroyObj(gameObject);
        }
        dialogCount--; // add for animation controll
        if (dialogCount == 0)
        {
            TextureManager.Instance.ClearDialogTexture();
        }
        if (SceneManager.Instance._diaglogs.Count == 0)
        {
            NotifyDialogChange(CurrentContextEnum, Status);

            if (SceneManager.Instance.CurrentState != null &&
                SceneManager.Instance.CurrentState.Context != null)
                SceneManager.Instance.NotifySceneContextChange(SceneManager.Instance.CurrentState.ContextEnum,
                    SceneManager.Instance.CurrentState.Context.Status);
        }
    }

     public override void BeforeLoad()
    {
        base.BeforeLoad();
    }


    /// <summary>
    /// Disables clicks until AfterShow and stops the current scene's CanvasGroup from blocking
    /// raycasts; AfterHide restores it once no dialogs remain.
    /// </summary>
    public override void BeforeShow()
    {
        ClickEnable = false;
        base.BeforeShow();   

        //Set IdentifyId
        if (IdentifyId != string.Empty)
            IdentifyId = System.Guid.NewGuid().ToString();

        if (SceneManager.Instance.CurrentState != null &&
            SceneManager.Instance.CurrentState.Context != null)
        {
            var sceneRaycaster = SceneManager.Instance.CurrentState.Context.GetComponent<CanvasGroup>();
            if (sceneRaycaster != null)
            {
                sceneRaycaster.blocksRaycasts = false;
            }
        }
    }

    /// <summary>
    /// Moves to the show position and enables interaction before BeforeShow, then fades in and sets
    /// SHOW before AfterShow.
    /// </summary>
    protected override IEnumerator InternalShow()
    {
        Status = ContextStatus.SHOW_TRANSITION;
        if (canvasGroup != null)
        {
            canvasGroup.interactable = true;
        }
        RectTransform.anchoredPosition = ShowAnchorPosition();
        BeforeShow();

        while (!IsReadyShow)
        {
            yield return null;
        }

        yield return StartCoroutine(ShowTransition());

        Status = ContextStatus.SHOW;
        AfterShow();
    }

    /// <summary>
    /// Acts only for non-cached dialogs: runs BeforeUnLoad, detaches every listener and destroys
    /// the object; cached dialogs are kept.
    /// </summary>
    protected override void InternalDestroy()
    {
        if (!IsCache)
        {
            BeforeUnLoad();
            foreach (var item in listeners)
            {
                item.detach();
            }

            GameUtil.DestroyObj(gameObject);
        }
    }

    protected override IEnumerator ShowTransition()
    {
        yield return StartCoroutine(FadeIn());
    }

    /// <summary>
    /// Re-fetches the CanvasGroup and adds one if missing. After the fade it always ends at HIDE
    /// and the hide position, then calls AfterHide.
    /// </summary>
    protected override IEnumerator InternalHide()
    {
        Status = ContextStatus.HIDE_TRANSITION;
        canvasGroup = GetComponent<CanvasGroup>();
        if (canvasGroup == null)
        {
            canvasGroup = gameObject.AddComponent<CanvasGroup>();
        }
        canvasGroup.interactable = false;
        BeforeHide();

        while (!IsReadyHide)
        {
            yield return null;
        }

        yield return StartCoroutine(HideTransition());

        Status = ContextStatus.HIDE;
        RectTransform.anchoredPosition = HideAnchorPosition();
        AfterHide();
    }

    /// <summary>
    /// Unlike DialogCallBack there is no ClickEnable check, and the callback runs as soon as the
    /// hide starts rather than after it finishes.
    /// </summary>
    public void SendMessageBack(Callback callback, params object[] args)
    {
        Hide();
        if (callback != null)
        {
            callback(args);
        }
    }
}
