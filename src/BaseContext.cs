/*
 * Base for UI screens and dialogs that moves each context through the statuses HIDE,
 * SHOW_TRANSITION, SHOW, HIDE_TRANSITION and ZOOM_IN using coroutines. Awake starts a load
 * sequence: BeforeLoad, then AddCache, then a wait to the end of the frame, then AfterLoad. After
 * that, Show and Hide run InternalShow or InternalHide. Each calls its Before hook, waits on
 * IsReadyShow or IsReadyHide, runs a transition coroutine and finishes with its After hook.
 * Transitions fade the CanvasGroup alpha, fade a shared screen fader image, or tween position and
 * scale with LeanTween for zoom, and listeners registered here are detached when the object is
 * destroyed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Foundation.Databinding.Model;
using UnityEngine;

[BasicView]
[RequireComponent(typeof (RectTransform))]
public class BaseContext : CommonBehaviour
{
    /// <summary>
    /// Horizontal offset used by HideAnchorPosition, so a hidden context sits 854 units along x
    /// from its shown position at zero.
    /// </summary>
    [HideInInspector] public static readonly float MOVE_DISTANCE = 854f;
    protected RectTransform _rectTransform;
    public bool ReLoadDataOnEnable = true;

    /// <summary>
    /// Holds every listener added by the Register methods; OnDestroy calls detach on each non-null
    /// entry.
    /// </summary>
    protected List<IListener> listeners = new List<IListener>();
    private bool _isInProcess;
    private TransitionType _sceneTransition;

    public string IdentifyId = string.Empty;
    /// <summary>
    /// Looks up the component on first use while _rectTransform is still null, then returns the
    /// cached reference.
    /// </summary>
    public RectTransform RectTransform
    {
        get
        {
            if (_rectTransform == null)
            {
                _rectTransform = GetComponent<RectTransform>();
            }

            return _rectTransform;
        }
    }

    /// <summary>
    /// Read by HideContextConfirm; only this class and subclasses can set it.
    /// </summary>
    public bool IsInProcess
    {
        get { return _isInProcess; }
        protected set { _isInProcess = value; }
    }

    public virtual Vector3 ShowAnchorPosition()
    {
        return Vector3.zero;
    }

    /// <summary>
    /// The show position shifted by MOVE_DISTANCE on x. FadeOut and the subclass InternalHide
    /// methods move the context here.
    /// </summary>
    public virtual Vector3 HideAnchorPosition()
    {
        return new Vector3(MOVE_DISTANCE, 0, 0);
    }

    /// <summary>
    /// Current step of the cycle. Show, Hide and ZoomIn read it to ignore repeated requests, and
    /// the transition coroutines write it.
    /// </summary>
    public ContextStatus Status { get; protected set; }

    public override bool FromData()
    {
        return false;
    }

    /// <summary>
    /// Calls the CommonBehaviour Awake directly, without the RectTransform caching and load
    /// coroutine that this class's Awake adds.
    /// </summary>
    protected void BaseAwake()
    {
        base.Awake();
    }

    /// <summary>
    /// Canvas sortingOrder saved by FadeZoomIn before it raises the order to 25, and restored by
    /// FadeZoomOut.
    /// </summary>
    private int PreCanvasLayer;
    /// <summary>
    /// Caches the RectTransform before anything else because InternalFade and InternalFadeBlack
    /// read _rectTransform directly. It then starts the load sequence.
    /// </summary>
    protected override void Awake()
    {
        _rectTransform = GetComponent<RectTransform>();
        base.Awake();     
        StartCoroutine(LoadInternal());
    }

    public virtual void OnEnable()
    {
    }

    /// <summary>
    /// BeforeLoad and AddCache run within the Awake call, while AfterLoad is deferred to the end of
    /// that frame.
    /// </summary>
    private IEnumerator LoadInternal()
    {
        BeforeLoad();
        AddCache();
        yield return new WaitForEndOfFrame();
        AfterLoad();
    }

    /// <summary>
    /// Resets Status to HIDE, so a following Show always starts the regular InternalShow rather
    /// than being ignored or taking the zoom-out path.
    /// </summary>
    public virtual void PassParams(params object[] args)
    {
        Status = ContextStatus.HIDE;
    }

    public virtual void BeforeLoad()
    {
    }

    public virtual void AfterLoad()
    {
    }

    public virtual void GetHeaderAndBackGround() { }
    /// <summary>
    /// Re-enables input and raycasts on the CanvasGroup, undoing BeforeHide; a context without a
    /// CanvasGroup is left unchanged.
    /// </summary>
    public virtual void BeforeShow()
    {
        var canvasGroup = GetComponent<CanvasGroup>();
        if (canvasGroup != null) { 
            canvasGroup.interactable = true;
            canvasGroup.blocksRaycasts = true;
        }
    }

    /// <summary>
    /// Ignores the request while already shown or showing. A context left in ZOOM_IN by ZoomIn
    /// returns through the zoom-out tween. From HIDE or HIDE_TRANSITION it gets the regular
    /// fade-in, which overwrites a running hide's status.
    /// </summary>
    public virtual void Show()
    {
        if (Status == ContextStatus.SHOW || Status == ContextStatus.SHOW_TRANSITION)
            return;
        if (Status != ContextStatus.ZOOM_IN)
            StartCoroutine(InternalShow());
        else
        {

            StartCoroutine(InternalShowZoomOut());
        }
    }

    /// <summary>
    /// Sets SHOW_TRANSITION before the first yield, so a second Show is ignored and a running
    /// InternalHide sees its status replaced; AfterShow sets SHOW at the end.
    /// </summary>
    protected virtual IEnumerator InternalShow()
    {
        Status = ContextStatus.SHOW_TRANSITION;
        BeforeShow();

        while (!IsReadyShow)
        {
            yield return null;
        }

        yield return StartCoroutine(ShowTransition());

        AfterShow();
    }

    /// <summary>
    /// Keeps the header blocked for the whole zoom-out and skips BeforeShow. GetHeaderAndBackGround
    /// is called first as a subclass hook.
    /// </summary>
    protected virtual IEnumerator InternalShowZoomOut()
    {
        if(SceneManager.Instance.HeaderViewModel != null)
        {
            SceneManager.Instance.HeaderViewModel.BlockScreen = true;
        }
        GetHeaderAndBackGround();

        Status = ContextStatus.SHOW_TRANSITION;

        while (!IsReadyShow)
        {
            yield return null;
        }

        yield return StartCoroutine(ShowTransitionZoomOut());

        AfterShow();
        if (SceneManager.Instance.HeaderViewModel != null)
        {
            SceneManager.Instance.HeaderViewModel.BlockScreen = false;
        }
    }

    /// <summary>
    /// Finishes only if Status is still HIDE_TRANSITION after the fade. A Show started in the
    /// meantime sets SHOW_TRANSITION, and then AfterHide and InternalDestroy are skipped for the
    /// context now being shown.
    /// </summary>
    protected virtual IEnumerator InternalHide()
    {
        Status = ContextStatus.HIDE_TRANSITION;
        BeforeHide();
        while (!IsReadyHide)
        {
            yield return null;
        }
        yield return StartCoroutine(HideTransition());
        if (Status == ContextStatus.HIDE_TRANSITION)
        {
            Status = ContextStatus.HIDE;
            AfterHide();
            InternalDestroy();
        }
    }
    /// <summary>
    /// Status becomes HIDE once HideZoomIn returns. The tween's completion callback
    /// OnCompleteFadeZoomIn sets ZOOM_IN, which Show uses to choose the zoom-out path, and
    /// AfterZoomIn runs after a further 0.5 second wait.
    /// </summary>
    protected virtual IEnumerator InternalZoomIn()
    {
        Status = ContextStatus.HIDE_TRANSITION;
        BeforeZoomIn();
        yield return StartCoroutine(HideZoomIn());
        Status = ContextStatus.HIDE;
       
        yield return new WaitForSeconds(0.5f);
        AfterZoomIn();

    }
    public virtual void BeforeZoomIn()
    {
       
    }
    public virtual void AfterZoomIn()
    {
    }

    public virtual void ForceDestroyScene()
    {
    
    }
    
    protected virtual IEnumerator ShowTransition()
    {
        yield return StartCoroutine(FadeIn());
    }

    protected virtual IEnumerator ShowTransitionZoomOut()
    {
        yield return StartCoroutine(FadeZoomOut());
    }
    
    /// <summary>
    /// The header is unblocked only when no retry is pending and the current scene is not
    /// SCENE_MYPAGE. Status becomes SHOW last.
    /// </summary>
    public virtual void AfterShow()
    {
        if (SceneManager.Instance.HeaderViewModel != null && !GUIAsyncController.IsRetry && SceneManager.Instance.CurrentState != null && SceneManager.Instance.CurrentState.ContextEnum != ContextEnum.SCENE_MYPAGE)
        {
            SceneManager.Instance.HeaderViewModel.BlockScreen = false;
        }
        if (SceneManager.Instance.MyPageRealScene != null)
        {
            SceneManager.Instance.MyPageRealScene.EventControl.enabled = true;
        }
        Status = ContextStatus.SHOW;
    }

    /// <summary>
    /// Turns off input and raycasts at the start of a hide so the fading context cannot be clicked.
    /// </summary>
    public virtual void BeforeHide()
    {
        CanvasGroup canvasGroup = GetComponent<CanvasGroup>();
        if (canvasGroup != null)
        {
            canvasGroup.interactable = false;
            canvasGroup.blocksRaycasts = false;
        }
    }

    /// <summary>
    /// Starts a fresh hide whatever the Status, unlike Hide, which ignores a context already hidden
    /// or hiding.
    /// </summary>
    public virtual void ForceHide()
    {
        this.StopCoroutine("InternalHide");
        StartCoroutine(InternalHide());
    }

    /// <summary>
    /// The this == null test catches a Unity object that has already been destroyed, since
    /// UnityEngine.Object overrides equality.
    /// </summary>
    public virtual void Hide()
    {
        if (Status == ContextStatus.HIDE || Status == ContextStatus.HIDE_TRANSITION)
            return;
        if (this == null)
            return;
        StartCoroutine(InternalHide());
    }

    /// <summary>
    /// Same guards as Hide, but runs InternalZoomIn, which ends without AfterHide or
    /// InternalDestroy.
    /// </summary>
    public virtual void ZoomIn()
    {
        if (Status == ContextStatus.HIDE || Status == ContextStatus.HIDE_TRANSITION)
            return;
        if (this == null)
            return;
        StartCoroutine(InternalZoomIn());
    }
    protected virtual IEnumerator HideTransition()
    {
        Logger.Log("HideTransition", string.Empty, string.Empty);
        yield return StartCoroutine(FadeOut());
    }
    protected virtual IEnumerator HideZoomIn()
    {
        Logger.Log("HideZoomIn", string.Empty, string.Empty);
        yield return StartCoroutine(FadeZoomIn());
    }
    public virtual void AfterHide()
    {
    }

    public virtual void BeforeUnLoad()
    {
    }

    public virtual void AfterUnload()
    {
    }

    protected virtual void InternalDestroy()
    {
        
    }

    public virtual List<ContextEnum> HideModules()
    {
        return new List<ContextEnum>();
    }

    /// <summary>
    /// Both InternalShow variants poll this once per frame before the transition starts; a subclass
    /// returning false holds the show back.
    /// </summary>
    public virtual bool IsReadyShow
    {
        get { return true; }
    }

    public virtual bool IsReadyHide
    {
        get { return true; }
    }
    
    /// <summary>
    /// Defaults to true; DialogContext returns false for forced and cloned dialogs, and its
    /// InternalDestroy then destroys them.
    /// </summary>
    public virtual bool IsCache
    {
        get { return true; }
    }

    public void RegisterListener<T>(CRUDOnChange<T> onchange) where T : BaseModel, UserModel, new()
    {
        var listener = new Listener<T>(onchange);
        
        listeners.Add(listener);
    }

    public void RegisterListenterSceneChange(SceneContextChange onChange)
    {
        var listenner = new SceneContextListener(onChange);
        listeners.Add(listenner);
    }

    public void RegisterListenterDialogChange(DialogContextChange onChange)
    {
        var listenner = new DialogContextListener(onChange);
        listeners.Add(listenner);
    }

    public void RegisterListenterCustomEvent(CustomEvent onCustomEvent)
    {
        var listenner = new CustomEventListener(onCustomEvent);
        listeners.Add(listenner);
    }

    protected virtual void AddCache()
    {
    }

    /// <summary>
    /// Reparents under rectParent and resets scale, local position and both offsets, so the rect
    /// matches its anchors inside the new parent.
    /// </summary>
    public void SetParentAndReset(RectTransform rectParent)
    {
        var rect = GetComponent<RectTransform>();
        rect.SetParent(rectParent);
        rect.localScale = Vector3.one;
        rect.localPosition = Vector3.zero;
        rect.offsetMax = Vector2.zero;
        rect.offsetMin = Vector2.zero;
    }

    public delegate void Callback(params object[] args);

    /// <summary>
    /// A negative transitionTime means GameDefine.TRANSITION_TIME is used, as resolved in
    /// InternalFade.
    /// </summary>
    protected IEnumerator FadeIn(Callback callback = null, float transitionTime = -1f)
    {
        yield return StartCoroutine(InternalFade(0f, 1f, callback, transitionTime));
    }

    /// <summary>
    /// Reverses FadeZoomIn: restores the saved sorting order and tweens scale back to one and local
    /// position to the origin, over 0.3 seconds by default. Without a Canvas no tween starts.
    /// </summary>
    protected IEnumerator FadeZoomOut(Callback callback = null, float transitionTime = 0.3f)
    {
        if (SceneManager.Instance.HeaderViewModel != null)
        {
            SceneManager.Instance.HeaderViewModel.BlockScreen = true;
        }
        Canvas canvas = GetComponent<Canvas>();
        if (canvas != null)
        {
            canvas.sortingOrder = PreCanvasLayer;
            LeanTween.scale(this.gameObject, Vector3.one, transitionTime);
            LeanTween.moveLocalX(this.gameObject, 0, transitionTime).setOnComplete(OnCompleteFadeZoomOut);
            LeanTween.moveLocalY(this.gameObject, 0, transitionTime);
            yield return transitionTime;
        }
    }

    public System.Action OnCompleteFadeZoomOutCallback;
    /// <summary>
    /// Runs when the x tween completes: unblocks the header, snaps to the show position and invokes
    /// OnCompleteFadeZoomOutCallback if one is set.
    /// </summary>
    private void OnCompleteFadeZoomOut()
    {
        if (SceneManager.Instance.HeaderViewModel != null)
        {
            SceneManager.Instance.HeaderViewModel.BlockScreen = false;
        }
        RectTransform.anchoredPosition = ShowAnchorPosition();
        if (OnCompleteFadeZoomOutCallback != null)
        {
            OnCompleteFadeZoomOutCallback();
        }
    }

    /// <summary>
    /// Fades the shared screen fader image from transparent to opaque; FadeInBlack runs the same
    /// fade in reverse.
    /// </summary>
    protected IEnumerator FadeOutBlack(Callback callback = null, float transitionTime = -1f)
    {
        yield return StartCoroutine(InternalFadeBlack(0f, 1f, callback, transitionTime));
    }

    protected IEnumerator FadeInBlack(Callback callback = null, float transitionTime = -1f)
    {
        yield return StartCoroutine(InternalFadeBlack(1f, 0f, callback, transitionTime));
    }

    /// <summary>
    /// When SceneManager or its fader image is missing, only the callback runs. Otherwise the fader
    /// canvas is enabled, and this context is made fully opaque and moved to its show position
    /// across two frames. The fader image's alpha is then lerped from fromAlpha to toAlpha, and
    /// ending at alpha zero disables the fader canvas again.
    /// </summary>
    protected IEnumerator InternalFadeBlack(float fromAlpha, float toAlpha, Callback callback, float transitionTime)
    {
        if (SceneManager.Instance == null || SceneManager.Instance.ScreenFaderImg == null || SceneManager.Instance.ScreenFaderImg.gameObject == null)
        {
            if (callback != null)
            {
				Logger.Log ("InternalFadeBlack Callback",string.Empty,string.Empty);
                callback();
            }
            yield break;
        }

        var fader = SceneManager.Instance.ScreenFaderImg.gameObject;
        var faderCanvas = fader.GetComponent<Canvas>();
        if (!faderCanvas.enabled)
        {
            faderCanvas.enabled = true;
        }
        var canvas = GetComponent<CanvasGroup>();
        yield return null;
        if (canvas != null)
        {
            canvas.alpha = 1f;
        }
        _rectTransform.anchoredPosition = ShowAnchorPosition();
        yield return null;

        if (!fader.activeSelf)
        {
            fader.SetActive(true);
        }

        if (SceneManager.Instance.ScreenFaderImg != null)
        {
            if (transitionTime < 0f)
            {
                transitionTime = GameDefine.TRANSITION_TIME;
            }
            float timeCount = 0f;
            // Example: with transitionTime 0.5 and timeCount 0.25, a fade from 0 to 1 gives alpha
            // 0.5. The loop exits before timeCount lands exactly on the end, so alpha is set to
            // toAlpha afterwards.
            while (timeCount < transitionTime)
            {
                Color faderColor = SceneManager.Instance.ScreenFaderImg.color;
                faderColor.a = Mathf.Lerp(fromAlpha, toAlpha, timeCount / transitionTime);
                SceneManager.Instance.ScreenFaderImg.color = faderColor;
                timeCount += Time.deltaTime;
                yield return null;
            }
            Color color = SceneManager.Instance.ScreenFaderImg.color;
            color.a = toAlpha;
            SceneManager.Instance.ScreenFaderImg.color = color;
            if (toAlpha <= 0f)
            {
                faderCanvas.enabled = false;
            }
        }
        else
        {
            Debug.LogError("Missing <ScreenFader> GameObject");
        }
        if (callback != null)
        {
            callback();
        }
    }

    /// <summary>
    /// Moves the context to its show position, then lerps its CanvasGroup alpha once per frame.
    /// Without a CanvasGroup nothing moves or fades, but the callback still runs, and a
    /// transitionTime of zero skips the loop and sets toAlpha at once.
    /// </summary>
    protected IEnumerator InternalFade(float fromAlpha, float toAlpha, Callback callback, float transitionTime)
    {
        var canvas = GetComponent<CanvasGroup>();
        if (canvas != null)
        {
            if (transitionTime < 0f)
            {
                transitionTime = GameDefine.TRANSITION_TIME;
            }
            _rectTransform.anchoredPosition = ShowAnchorPosition();

            float timeCount = 0f;
            while (timeCount < transitionTime)
            {
                canvas.alpha = Mathf.Lerp(fromAlpha, toAlpha, timeCount / transitionTime);
                timeCount += Time.deltaTime;
                yield return null;
            }
            // Final snap, since the last frame's lerp stops short of toAlpha.
            canvas.alpha = toAlpha;
        }
        if (callback != null)
        {
            callback();
        }
    }

    /// <summary>
    /// Detaches listeners, stops this object's coroutines so no transition resumes on it, then
    /// calls AfterUnload.
    /// </summary>
    protected override void OnDestroy()
    {
        base.OnDestroy();

        foreach (var i in listeners)
        {
            if (i != null)
            {
                i.detach();
            }
        }

        StopAllCoroutines();

        AfterUnload();
    }

    protected IEnumerator FadeOut(Callback callback = null, float transitionTime = -1f)
    {
        yield return StartCoroutine(InternalFade(1f, 0f, callback, transitionTime));
        // A Show started during the fade keeps the context at the show position.
        if (Status == ContextStatus.HIDE_TRANSITION)
            RectTransform.anchoredPosition = HideAnchorPosition();
    }
    /// <summary>
    /// Saves the sorting order and raises it to 25, then tweens the context to local position (190,
    /// 390) at 0.4 scale, over 0.3 seconds by default. The header stays blocked until
    /// OnCompleteFadeZoomIn runs.
    /// </summary>
    protected IEnumerator FadeZoomIn(Callback callback = null, float transitionTime = 0.3f)
    {
        if (SceneManager.Instance.HeaderViewModel != null)
        {
            SceneManager.Instance.HeaderViewModel.BlockScreen = true;
        }
        Canvas canvas = GetComponent<Canvas>();
        if (canvas != null)
        {
            PreCanvasLayer = canvas.sortingOrder;
            canvas.sortingOrder = 25;
            LeanTween.moveLocalX(this.gameObject, 190, transitionTime).setOnComplete(OnCompleteFadeZoomIn);
            LeanTween.moveLocalY(this.gameObject, 390, transitionTime);
            LeanTween.scale(this.gameObject, new Vector3(.4f, .4f, .4f), transitionTime);
            yield return transitionTime;
            RectTransform.anchoredPosition = ShowAnchorPosition();
        }
    }


    /// <summary>
    /// Answers IN_BUSSINESS_LOGIC while IsInProcess is set and NORMAL otherwise, calling the
    /// callback synchronously.
    /// </summary>
    public virtual void HideContextConfirm(Action<ContextProcessType> callback)
    {
        if (IsInProcess)
        {
            callback(ContextProcessType.IN_BUSSINESS_LOGIC);
        }
        else
        {
            callback(ContextProcessType.NORMAL);
        }
    }

    private void OnCompleteFadeZoomIn()
    {
        if (SceneManager.Instance.HeaderViewModel != null)
        {
            SceneManager.Instance.HeaderViewModel.BlockScreen = false;
        }
        Status = ContextStatus.ZOOM_IN;
    }
    
    /// <summary>
    /// HIDE and SHOW are resting states, the _TRANSITION values mark a running show or hide
    /// coroutine, and ZOOM_IN marks a context shrunk by ZoomIn.
    /// </summary>
    public enum ContextStatus
    {
        HIDE,
        HIDE_TRANSITION,
        SHOW,
        SHOW_TRANSITION,
        ZOOM_IN,
    }

    /// <summary>
    /// Index of a yes/no dialog's callback passed to DialogCallBack: YES calls the first, NO the
    /// second.
    /// </summary>
    public enum ResultType
    {
        YES,
        NO,
    }
}
