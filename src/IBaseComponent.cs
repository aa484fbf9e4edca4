/*
 * Lifecycle contract that pairs before and after hooks around load, show, hide and unload, with
 * coroutine steps that report completion through an Action callback.
 */
using System;
using System.Collections;

public interface IBaseComponent {

	void Init();
	void BeforeLoad();
	void AfterLoad();
	void BeforeShow();
	void AfterShow();
	void BeforeHide();
	void AfterHide();
	void BeforeUnload();
	void AfterUnload();
	void Destroy();

	IEnumerator OnLoad(Action onComplete);
	IEnumerator OnShow(Action onComplete);
	IEnumerator OnHide(Action onComplete);
	IEnumerator OnUnload(Action onComplete);
}
