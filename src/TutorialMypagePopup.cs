/*
 * Keeps an optional callback from Init, runs it on OK and then destroys the popup.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class TutorialMypagePopup : MonoBehaviour
{
	private Action callback;

	public void Init(Action callback)
	{
		this.callback = callback;
	}

	public void OnClickOk()
	{
		if (callback != null) callback();
		Destroy(gameObject);
	}
}
