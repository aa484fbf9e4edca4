/*
 * A score-detail panel that fades in and out by tweening its CanvasGroup alpha with LeanTween,
 * ignoring time scale, so it still animates while the game is paused. ShowDetail fills the
 * wave-point view and starts the fade-in. Status moves from SHOW_TRANSITION to SHOW, and later
 * from HIDE_TRANSITION to HIDE. While shown with time scale 0, Update counts real time and hides
 * the panel after 2.5 seconds.
 */
using UnityEngine.UI;
using UnityEngine;
using System;
using System.Runtime.CompilerServices;
using Foundation.Databinding.Model;
using Foundation.Databinding;

public class DialogBattleScoreDetailViewModel : ModuleContext
{
	public Canvas canvas;
	public GraphicRaycaster raycaster;
	protected CanvasGroup canvasGroup;
	public GameObject wavePointObj;
	public WavePoint wavePoint;

	private float countTimeEnd;
	public AttachSound AttachSound;


	public DialogBattleScoreDetailViewModel()
	{
	}
		
	public override void BeforeLoad ()
	{
		base.BeforeLoad ();
		// The fades write canvasGroup.alpha, so a CanvasGroup is added if the object has none.
		canvasGroup = GetComponent<CanvasGroup>();

		if (canvasGroup == null) {
			canvasGroup = gameObject.AddComponent<CanvasGroup>();
		} 
			
	}

	private void Update(){
		if (Status == ContextStatus.SHOW) {
			// The timer only advances while time scale is 0; if the game resumes, it keeps its
			// value, and it is only reset when a fade-in completes.
			if (Time.timeScale == 0) {
				countTimeEnd += Time.unscaledDeltaTime;

				if (countTimeEnd >= 2.5f) {
					HideThisDialog ();
				}
			}
		}
	}

    public void ShowDetail(DataGSB data = null)
    {
        wavePoint.UpdateData(data);
        transform.localPosition = Vector3.zero;
        ShowStart();
    }

	public void HideThisDialog(){
		HideStart ();
	}

	//show this dialog
	private void EnableCanvas(bool enable) {
		canvas.enabled = enable;
		raycaster.enabled = enable;
	}

	protected virtual void ShowStart(){
		EnableCanvas (true);
		BeforeShow ();
		Status=ContextStatus.SHOW_TRANSITION;
		RectTransform.anchoredPosition = ShowAnchorPosition();
		InorgeTimeScalseFace (1, OnShowUpdate, OnShowComplete);
	}

	protected virtual void OnShowUpdate(float val){
		if (gameObject != null && canvasGroup != null) {
			canvasGroup.alpha = val;
		}
	}

	protected virtual void OnShowComplete(object obj){
		Status=ContextStatus.SHOW;
		AfterShow ();
		_rectTransform.anchoredPosition = ShowAnchorPosition();
		countTimeEnd = 0;
	}

	//Hide this dialog
	protected virtual void HideStart() {
		BeforeHide ();
		Status=ContextStatus.HIDE_TRANSITION;
		InorgeTimeScalseFace (0, OnHideUpdate, OnHideComplete);
	}
		
	protected virtual void OnHideUpdate(float val){
		canvasGroup.alpha = val;
	}

	protected virtual void OnHideComplete(object obj){
		Status=ContextStatus.HIDE;
		AfterHide ();
		if (this != null)
		{
			RectTransform.anchoredPosition = HideAnchorPosition();
		}
		EnableCanvas (false);
	}

	private void InorgeTimeScalseFace(float to, Action<float> OnUpdate, Action<object> OnComplete, float from = -1){
		if (gameObject != null && canvasGroup != null) {
			// A from of zero or less, including the default -1, means start from the current
			// alpha. For example, a fade-in begun at alpha 0.3 runs from 0.3 to 1.
			from = (from > 0) ? from :  canvasGroup.alpha;
			LeanTween.value (gameObject, from, to, GameDefine.TRANSITION_TIME).setOnUpdate (OnUpdate).setOnComplete (OnComplete).setIgnoreTimeScale(true);
		}
	}

	/// <summary>
	/// Skips the fade and BeforeHide and goes straight to the HIDE state, calling AfterHide and
	/// disabling the canvas.
	/// </summary>
	public void ForceHideDialog()
	{
		OnHideComplete(null);
	}

	public void PlaySoundEffect(){
		AttachSound.Play (true);
	}

	public void StopSoundEffect(){
		AttachSound.Stop ();
	}
}
