/*
 * Drives the shared top header. process fills it in for a scene, BackClick handles the back button
 * and the escape key, and ShowTransition and HideTransition slide and fade it with LeanTween.
 * Awake registers the instance with SceneManager and hooks escape to BackClick. Title text is
 * written to uiTitle and copied to the TextMeshPro Title, which stays visible. Four tween ids let
 * each transition cancel the other's tweens before it starts its own.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

[BasicView()]
public class TopHeaderController : CommonModuleContext
{
	public TextMeshProUGUI Title;

	public UnityEngine.UI.Text uiTitle;

	public UnityEngine.UI.Button btnBack;

	public UnityEngine.UI.Image HeaderImg;

	private ContextEnum _backTo;
	public Action OnHelpBtnClickAction;
	public Action OnBackBtnClickAction;

	private SceneContext _currentScene;
    public CanvasGroup HeaderCanvasGroup
    {
        // Fetched from this object on first use and then cached.
        get
        {
            if (_headerCanvasGroup == null){
				_headerCanvasGroup = GetComponent<CanvasGroup> ();
			}
            return _headerCanvasGroup;
        }
        set
        {
            _headerCanvasGroup = value;
        }
    }

	private CanvasGroup _headerCanvasGroup;

    private LTDescr tweenMove;
	private LTDescr tweenValue;
	private bool _lockBack = false;

	private bool _isShowHelpBtn = false;

	public bool LockBack {
		get {
			return _lockBack;
		}
		set {
			_lockBack = value;
			// Notifies bound views of the change; BackClick does nothing while this is true.
			NotifyProperty ("LockBack", value);
		}
	}

	public bool IsShowHelpBtn {
		get {
			return this._isShowHelpBtn;
		}
		set {
			_isShowHelpBtn = value;
			NotifyProperty ("IsShowHelpBtn", value);
		}
	}

	public void process( string titleText, bool isShowbtnBack,  ContextEnum backTo, SceneContext currentScene, bool isTitleTMPro, bool isShowHelp = false) {
		// Handlers from the previous scene are cleared here, so any handler set before process is
		// lost.
		this.OnHelpBtnClickAction = null;
		this.OnBackBtnClickAction = null;
		this.Title.gameObject.SetActive(true);
		this.uiTitle.gameObject.SetActive(false);
		this.btnBack.gameObject.SetActive (isShowbtnBack);
		this._backTo = backTo;
		this._currentScene = currentScene;
		this.IsShowHelpBtn = isShowHelp;
		// With the back button the title box is 416 wide. Without it the box is 450 wide and the
		// text gets a leading space.
		if (isShowbtnBack) {
			this.uiTitle.text = titleText;
			this.uiTitle.gameObject.GetComponent<RectTransform> ().sizeDelta = new Vector2 (416, 45f);
		} else {
			this.uiTitle.text = " " + titleText;
			this.uiTitle.gameObject.GetComponent<RectTransform> ().sizeDelta = new Vector2 (450, 45f);
		}
		this.uiTitle.fontSize = currentScene.SizeHeader;
		if (currentScene.headerImage != null) {
			this.HeaderImg.gameObject.SetActive (true);
			this.HeaderImg.sprite = currentScene.headerImage;
		} else {
			this.HeaderImg.gameObject.SetActive (false);
		}
		this.Title.text = this.uiTitle.text;
	}


	public void ChangeTitle(string Title, int sizeText = 28) {
		this.uiTitle.text = Title;
		this.uiTitle.fontSize = this.SizeHeader;
		this.Title.text = this.uiTitle.text;
	}

	public void OnHelpBtnClick() {
		if (OnHelpBtnClickAction != null)
			OnHelpBtnClickAction();
	}

	public void LockBtnBack(bool isLock) {
		LockBack = isLock;
	}

	public void BackClick()
	{

        // Skips the click when the header is not shown, the back button is missing or hidden, a
        // purchase or selection flag is set, or LockBack is on.
        if (Status != ContextStatus.SHOW || btnBack == null || !btnBack.gameObject.activeSelf || SceneBuyDiamond.isBuycoinInprogress || SceneSpecialShopViewModel.isBuycoinInprogress || SceneSelectMonsterMonPassViewModel.isInProgress || LockBack)
			return;
		if (SceneManager.Instance.HasDialog) {
			SceneManager.Instance.HideDialog();
		}

		// A custom back action replaces the scene switch, and the cancel sound plays before the
		// action runs.
		if (OnBackBtnClickAction != null) {
			if (SoundManager._Instance != null)
				SoundManager._Instance.PlayCancel ();
			OnBackBtnClickAction ();
			return;
		}
		// Back parameters come from the current scene when one is set; a null result is replaced
		// by an empty array below.
		object[] backParams = _currentScene != null ? _currentScene.GetBackParams () : null;

		// NONE goes back to the previous state; any other value switches to that context.
		if (this._backTo == ContextEnum.NONE) {
			if (backParams != null) {
				SceneManager.Instance.SwitchBackState (backParams);
			} else {
				SceneManager.Instance.SwitchBackState (new object []{});
			}
		} else {
			if (backParams != null) {
				SceneManager.Instance.SwitchState (this._backTo, backParams);
			} else {
				SceneManager.Instance.SwitchState (this._backTo, new object []{});
			}			
		}
		if (SoundManager._Instance != null)
			SoundManager._Instance.PlayCancel ();
	}

	public void BackClickNoCheck()
	{
		// Does the same navigation as BackClick, but without its guards, dialog closing, custom
		// action or sound.
		object[] backParams = _currentScene != null ? _currentScene.GetBackParams () : null;

		if (this._backTo == ContextEnum.NONE) {
			if (backParams != null) {
				SceneManager.Instance.SwitchBackState (backParams);
			} else {
				SceneManager.Instance.SwitchBackState (new object[] {});
			}
		} else {
			if (backParams != null) {
				SceneManager.Instance.SwitchState (this._backTo, backParams);
			} else {
				SceneManager.Instance.SwitchState (this._backTo, new object[] {});
			}			
		}
	}

	public override void Hide()
	{
		this.LockBack = false;
		// With the scene cleared, a later back press passes empty parameters until process runs
		// again.
		this._currentScene = null;
		ForceHide();
	}

	protected override IEnumerator HideTransition()
	{
		isTransitionCompleted = false;
        if (LeanTween.isTweening(this.tweenMoveShow))
        {
			LeanTween.cancel(gameObject, this.tweenMoveShow);
		}

		if (LeanTween.isTweening(this.tweenValueShow))
		{
			LeanTween.cancel(gameObject, this.tweenValueShow);
		}

		if (RectTransform != null && gameObject != null) {
			// Slides to the negated hide anchor in 70% of TRANSITION_TIME while the alpha fades
			// over the full time. The move's completion sets isTransitionCompleted. This coroutine
			// returns after one frame without waiting for the slide to finish.
			tweenMoveHide = LeanTween.move(RectTransform, HideAnchorPosition() * -1f, GameDefine.TRANSITION_TIME * 0.7f).setOnComplete(ShowTransitionCallBack).setEase(LeanTweenType.easeOutQuad).id;
			tweenValueHide = LeanTween.value(gameObject, 1f, 0f, GameDefine.TRANSITION_TIME).setOnUpdate(UpdateAlpha).id;
		}
		yield return null;
	}

	public void ShowTransitionCallBack()
	{
		isTransitionCompleted = true;
	}

	public void UpdateAlpha(float val)
	{
		if (HeaderCanvasGroup != null) {
			HeaderCanvasGroup.alpha = val;
		}
	}
	protected override IEnumerator ShowTransition() {
		isTransitionCompleted = false;

        UpdateAlpha (0f);
		// Snaps to the start point first, so the slide-in always begins from the same place
		// whatever tween was running.
		RectTransform.anchoredPosition = HideAnchorPosition() * -1f;
		if (LeanTween.isTweening(tweenMoveHide))
		{
			LeanTween.cancel(gameObject, tweenMoveHide);
		}
		if (LeanTween.isTweening(tweenValueHide))
		{
			LeanTween.cancel(gameObject, tweenValueHide);
		}
        if (RectTransform != null) {
			tweenMoveShow = LeanTween.move(RectTransform, ShowAnchorPosition(), GameDefine.TRANSITION_TIME * 0.7f).setOnComplete(ShowTransitionCallBack).setEase(LeanTweenType.easeOutQuad).id;
		}
        if (gameObject != null) {
			tweenValueShow = LeanTween.value(gameObject, 0f, 1f, GameDefine.TRANSITION_TIME * 0.9f).setOnUpdate(UpdateAlpha).id;
		}
        // Waits only for the move's completion callback. The fade, at 90% of TRANSITION_TIME, is
        // still running when this returns.
        while (isTransitionCompleted == false)
        {
			yield return null;
		}
	}
		

	protected override void Awake ()
	{
		base.Awake ();

		SceneManager.Instance.TopHeaderController = this;
		Status = ContextStatus.HIDE;
		UpdateAlpha (0f);

		BaseRealScene.Instance.OnEscape += BackClick; 
	}

	public void HideHeader()
	{
		// Uses the hide anchor as it is, while both transitions use its negation.
		_rectTransform.anchoredPosition = HideAnchorPosition();
	}

	public void CancelAllTween() {
		if (LeanTween.isTweening(this.tweenMoveHide))
		{
			LeanTween.cancel(base.gameObject, this.tweenMoveHide);
		}

		if (LeanTween.isTweening(this.tweenValueHide))
		{
			LeanTween.cancel(base.gameObject, this.tweenValueHide);
		}

		if (LeanTween.isTweening(this.tweenMoveShow))
		{
			LeanTween.cancel(base.gameObject, this.tweenMoveShow);
		}

		if (LeanTween.isTweening(this.tweenValueShow))
		{
			LeanTween.cancel(base.gameObject, this.tweenValueShow);
		}
	}

	protected override void OnDestroy ()
	{
		this.StopAllCoroutines ();
		CancelAllTween ();
		this.HeaderImg = null;
		this.btnBack = null;
		base.OnDestroy ();
	}

	/// <summary>
	/// LeanTween ids of the transition tweens; CancelAllTween cancels any that are still tweening.
	/// </summary>
	int tweenMoveHide;
	int tweenValueHide;

	int tweenMoveShow;
	int tweenValueShow;
}
