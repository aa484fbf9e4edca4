using System.Collections;
using UnityEngine;

/// <summary>
/// Terms-of-use page shown in a native web view; the user's choice is passed back to
/// TitleContentHandle.OnConfirmTnc before hiding.
/// </summary>
[BasicView]
public class TermsAndConditionsViewModel : ModuleContext
{
	public RectTransform webviewRect;

	public TitleContentHandle titleContent;

	public GameObject AgreeBtn;

	public GameObject DisagreeBtn;

	public GameObject ErrorMsg;

	public Camera camUI;

	private string webviewUrl;

	private WebViewAndroid web;

	private bool isAgree = true;

	/// <summary>
	/// Starts true, so the error message stays hidden unless something clears this flag before
	/// AfterShow runs.
	/// </summary>
	private bool isPageoaded = true;

	public override void BeforeLoad()
	{
		base.BeforeLoad();
		Logger.Log("load TnC");
		ErrorMsg.SetActive(false);
	}

	private void OnPageLoaded()
	{
		AgreeBtn.SetActive(true);
		DisagreeBtn.SetActive(true);
		isPageoaded = true;
	}

	public override void AfterShow()
	{
		base.AfterShow();
		// Same margin maths as the contact view, scaling the 1136-high design layout to screen
		// pixels.
		webviewUrl = string.Format("{0}/web/page?id={1}&ss={2}", SettingHelper.SERVER_URL, GameDefine.TERM_AND_CONDITION, string.Empty);
		float num = (float)Screen.height / 1136f;
		float num2 = 1136f / (float)Screen.height * (float)Screen.width;
		int num3 = (int)((webviewRect.anchoredPosition.x + num2 / 2f) * num);
		int num4 = (int)(webviewRect.anchoredPosition.y * num * -1f);
		int num5 = (int)(webviewRect.sizeDelta.x * num);
		int num6 = (int)(webviewRect.sizeDelta.y * num + (float)Screen.height);
		if (GameUtil.bIsIphoneX_Resolution)
		{
			Vector3[] array = new Vector3[4];
			webviewRect.GetWorldCorners(array);
			Vector3 vector = camUI.WorldToScreenPoint(array[0]);
			Vector3 vector2 = camUI.WorldToScreenPoint(array[1]);
			Vector3 vector3 = camUI.WorldToScreenPoint(array[2]);
			num3 = (int)vector.x;
			num4 = (int)((float)Screen.height - vector2.y);
			num5 = (int)(vector3.x - vector2.x);
			num6 = (int)(vector2.y - vector.y);
		}
		web = new WebViewAndroid();
		web.SetMargins(num3, num4, num5, num6);
		web.SetCallbackError(SceneManager.Instance.gameObject.name, "ShowWebViewLoadError");
		web.LoadURL(webviewUrl);
		web.SetVisibility(true);
		if (isPageoaded)
		{
			ErrorMsg.SetActive(false);
		}
		else
		{
			ErrorMsg.SetActive(true);
		}
	}

	/// <summary>
	/// Unlike the contact view there is no null check; hiding before AfterShow has created the web
	/// view throws.
	/// </summary>
	public override void BeforeHide()
	{
		base.BeforeHide();
		web.CloseWebView();
	}

	public override void AfterHide()
	{
		base.AfterHide();
		web.CloseWebView();
	}

	public override void AfterUnload()
	{
		base.AfterUnload();
	}

	public override void PassParams(params object[] args)
	{
	}

	protected override IEnumerator ShowTransition()
	{
		yield return StartCoroutine(FadeIn());
	}

	protected override IEnumerator HideTransition()
	{
		yield return StartCoroutine(FadeOut());
	}

	public void OnArgee()
	{
		isAgree = true;
		titleContent.OnConfirmTnc(isAgree);
		Hide();
	}

	public void OnDisargee()
	{
		isAgree = false;
		titleContent.OnConfirmTnc(isAgree);
		Hide();
	}

	private void OnCalculateWebview()
	{
	}
}
