/*
 * Shows a dialog with a native web view laid over a layout rectangle, plus a title text.
 * PassParams picks the URL and the title: a short argument is a page id that is expanded into a
 * server URL, and a longer argument is used as the URL itself. AfterShow loads whatever URL
 * PassParams stored, so PassParams has to run first. AfterShow also sizes and positions the web
 * view from the rectangle, and the hide and destroy hooks close it.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

[BasicView]
public class ContactUsViewModel : DialogContext
{
	private const string CONTACT_US = "お問い合わせ";

	private const string NEWS = "お知らせ";

	public RectTransform webviewRect;

	public Text title;

	private WebViewAndroid web;

	private string webviewUrl;

	private string urlId = string.Empty;

	private PageService pageService = SF.Get<PageService>();

	public override void BeforeLoad()
	{
		base.BeforeLoad();
	}

	protected override IEnumerator ShowTransition()
	{
		yield return StartCoroutine(FadeIn());
	}

	protected override IEnumerator HideTransition()
	{
		yield return StartCoroutine(FadeOut());
	}

	public override void AfterShow()
	{
		base.AfterShow();
		// Scales the 1136-high design layout to the screen: scale converts design units to pixels,
		// designWidth is the design width at the screen's aspect. On 640x1136 both factors give scale=1,
		// designWidth=640.
		float scale = (float)Screen.height / 1136f;
		float designWidth = 1136f / (float)Screen.height * (float)Screen.width;
		// Anchored x is measured from the centre of the design width, so half the design width is
		// added before scaling. On 640x1136 with x = -300 this gives (-300 + 320) * 1 = 20 px.
		int left = (int)((webviewRect.anchoredPosition.x + designWidth / 2f) * scale);
		// Unity's y grows upward while the web view's top margin grows downward, so the scaled y
		// is negated.
		int top = (int)(webviewRect.anchoredPosition.y * scale * -1f);
		int width = (int)(webviewRect.sizeDelta.x * scale);
		// The full screen height is added to the scaled sizeDelta.y, so a value of -200 on a 1136
		// px screen gives 936 px.
		int height = (int)(webviewRect.sizeDelta.y * scale + (float)Screen.height);
		// With this resolution flag set, the rect's real screen corners from the UI camera replace
		// the design-unit math. GetWorldCorners returns bottom-left, top-left, top-right and
		// bottom-right, and top is converted from Unity's bottom-origin y.
		if (GameUtil.bIsIphoneX_Resolution)
		{
			Vector3[] corners = new Vector3[4];
			webviewRect.GetWorldCorners(corners);
			Vector3 bottomLeft = BaseRealScene.Instance.CameraUI.WorldToScreenPoint(corners[0]);
			Vector3 topLeft = BaseRealScene.Instance.CameraUI.WorldToScreenPoint(corners[1]);
			Vector3 topRight = BaseRealScene.Instance.CameraUI.WorldToScreenPoint(corners[2]);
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
	}

	public override void BeforeHide()
	{
		base.BeforeHide();
		// web is null until AfterShow has run, so every close is guarded.
		if (web != null)
		{
			web.CloseWebView();
		}
	}

	public override void AfterHide()
	{
		base.AfterHide();
		if (web != null)
		{
			web.CloseWebView();
		}
	}

	private void OnDestroy()
	{
		if (web != null)
		{
			web.CloseWebView();
		}
	}

	public override void PassParams(params object[] args)
	{
		base.PassParams(args);
		if (args != null && args.Length > 0)
		{
			urlId = args[0] as string;
			// Ids shorter than three characters are expanded by OpenUrl, and anything longer is
			// loaded as given under the fixed title.
			if (urlId.Length < 3)
			{
				OpenUrl();
			}
			else
			{
				webviewUrl = urlId;
				title.text = "お知らせ";
			}
		}
		Logger.Log("Show webview: " + webviewUrl);
	}

	private void OpenUrl()
	{
		string url = string.Format("{0}/web/page?id={1}&{2}", SettingHelper.SERVER_URL, urlId, SettingHelper.WebParam());
		UserInfoService userInfoService = SF.Get<UserInfoService>();
		AppData.UserInfo userInfo = userInfoService.FindOne();
		// customerId is appended only when a stored user with a non-empty id exists.
		if (userInfo != null && !string.IsNullOrEmpty(userInfo.CustomerId))
		{
			url = url + "&customerId=" + userInfo.CustomerId;
		}
		webviewUrl = url;
		// The title comes from the page record for this id and falls back to the fixed text when
		// no record is found.
		AppData.MasterPage masterPage = pageService.FindById(urlId);
		if (masterPage != null)
		{
			title.text = masterPage.Name;
		}
		else
		{
			title.text = "お知らせ";
		}
	}

	public void OnClose()
	{
		DialogCallBack();
	}
}
