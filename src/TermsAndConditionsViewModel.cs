/*
 * Shows the terms page in a native web view and reports the player's answer back to the title
 * screen. AfterShow builds the terms URL, places the web view over webviewRect by scaling a
 * 1136-high layout to the screen, and loads the page. The agree and disagree handlers pass true or
 * false to titleContent.OnConfirmTnc and then hide the view, and the hide hooks close the web
 * view.
 */
using System.Collections;
using UnityEngine;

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

	private bool isPageLoaded = true;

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
		isPageLoaded = true;
	}

	public override void AfterShow()
	{
		base.AfterShow();
		// The page id is a game constant, and the ss parameter is always sent empty.
		webviewUrl = string.Format("{0}/web/page?id={1}&ss={2}", SettingHelper.SERVER_URL, GameDefine.TERM_AND_CONDITION, string.Empty);
		float factor = (float)Screen.height / 1136f;
		float screenWidth = 1136f / (float)Screen.height * (float)Screen.width;
		// Half the design width is added because anchored x is measured from the centre; on
		// 640x1136 an x of -300 becomes 20 px.
		int left = (int)((webviewRect.anchoredPosition.x + screenWidth / 2f) * factor);
		int top = (int)(webviewRect.anchoredPosition.y * factor * -1f);
		int width = (int)(webviewRect.sizeDelta.x * factor);
		int height = (int)(webviewRect.sizeDelta.y * factor + (float)Screen.height);
		// With this resolution flag set, the rect's screen corners from camUI replace the scaled
		// values; top is flipped from Unity's bottom-origin y.
		if (GameUtil.bIsIphoneX_Resolution)
		{
			Vector3[] corners = new Vector3[4];
			webviewRect.GetWorldCorners(corners);
			Vector3 bottomLeft = camUI.WorldToScreenPoint(corners[0]);
			Vector3 topLeft = camUI.WorldToScreenPoint(corners[1]);
			Vector3 topRight = camUI.WorldToScreenPoint(corners[2]);
			left = (int)bottomLeft.x;
			top = (int)((float)Screen.height - topLeft.y);
			width = (int)(topRight.x - topLeft.x);
			height = (int)(topLeft.y - bottomLeft.y);
		}
		web = new WebViewAndroid();
		web.SetMargins(left, top, width, height);
		web.SetCallbackError(SceneManager.Instance.gameObject.name, "ShowWebViewLoadError");
		web.LoadURL(webviewUrl);
		web.SetVisibility(true);
		if (isPageLoaded)
		{
			ErrorMsg.SetActive(false);
		}
		else
		{
			ErrorMsg.SetActive(true);
		}
	}

	public override void BeforeHide()
	{
		base.BeforeHide();
		// Both hide hooks dereference web, which is created only in AfterShow.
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
		// OnConfirmTnc reads args[0] as a bool, so the flag is passed as the single argument.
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
