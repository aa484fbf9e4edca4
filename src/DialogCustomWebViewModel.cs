/*
 * Hosts a native Android web view over the screen area of webviewRect. PassParams stores the URL
 * and optional title. AfterShow converts the rect to pixel margins, creates the view, hooks load
 * errors to SceneManager and loads the URL. BeforeHide, AfterHide and OnDestroy each close the
 * view, and BeforeHide restores canvas-group interaction. Sorting is fixed at 200 whatever order
 * is passed in.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Diablog sử dụng webview để hiển thi link html page
/// </summary>
[BasicView]
public class DialogCustomWebViewModel : DialogContext
{
    public RectTransform webviewRect;
    public Text title;

    #region Native Plugin

    private string webviewUrl;
    private WebViewAndroid web;

    #endregion Native Plugin

    #region Override

    public override void AfterShow()
    {
        base.AfterShow();

        var factor = 1f;

        // The layout uses a reference height of 1136. Example: on a 1080x2272 screen, factor is 2
        // and screenWidth is 540 units, so an anchored x of -200 gives left = (-200 + 270) * 2 =
        // 140 px.
        factor = (Screen.height) / 1136.0f;
        float screenWidth = 1136.0f / Screen.height * Screen.width;

        var left = (int)((webviewRect.anchoredPosition.x + screenWidth / 2) * factor);
        // anchoredPosition.y is negated to turn it into a downward pixel offset from the top.
        var top = (int)(webviewRect.anchoredPosition.y * factor * -1);
        var width = (int)(webviewRect.sizeDelta.x * factor);
        var height = (int)(webviewRect.sizeDelta.y * factor + Screen.height);

        // On iPhone X resolutions the margins come from the rect's projected corners instead;
        // GetWorldCorners orders them bottom-left, top-left, top-right, and top is measured down
        // from the top of the screen.
        if (GameUtil.bIsIphoneX_Resolution)
        {
            Vector3[] corners = new Vector3[4];
            webviewRect.GetWorldCorners(corners);
            var screenCorners = new Vector3[] { BaseRealScene.Instance.CameraUI.WorldToScreenPoint(corners[0]),
                BaseRealScene.Instance.CameraUI.WorldToScreenPoint(corners[1]), BaseRealScene.Instance.CameraUI.WorldToScreenPoint(corners[2]) };
            left = (int)screenCorners[0].x;
            top = (int)(Screen.height - screenCorners[1].y);
            width = (int)(screenCorners[2].x - screenCorners[1].x);
            height = (int)(screenCorners[1].y - screenCorners[0].y);
        }

        web = new WebViewAndroid();
        // Load errors are sent to a method named ShowWebViewLoadError on the SceneManager
        // GameObject, looked up by name.
        web.SetCallbackError(SceneManager.Instance.gameObject.name, "ShowWebViewLoadError");

        web.SetMargins(left, top, width, height);

        web.LoadURL(webviewUrl);
        web.SetVisibility(true);
    }

    protected override IEnumerator ShowTransition()
    {
        yield return StartCoroutine(FadeIn());
    }

    protected override IEnumerator HideTransition()
    {
        yield return StartCoroutine(FadeOut());
    }
    public override void BeforeHide()
    {
        base.BeforeHide();

        web.CloseWebView();
        canvasGroup.interactable = true;
        canvasGroup.blocksRaycasts = true;
    }

    #region Fix Sorting
    protected override IEnumerator FixContext(int sortingOrder)
    {
        // The passed sortingOrder is ignored, so the web view dialog always asks the base method
        // for 200.
        return base.FixContext(200);
    }
    #endregion Fix Sorting

    public override void AfterHide()
    {
        base.AfterHide();

        web.CloseWebView();
    }

    private void OnDestroy()
    {
        // The null check covers destruction before AfterShow has created the view.
        if (web != null)
            web.CloseWebView();
    }
    #endregion Override

    public override void PassParams(params object[] args)
    {
        base.PassParams(args);

        // args[0] is the URL; args[1], when given, is the title.
        if (args != null && args.Length > 0)
        {
            webviewUrl = args[0] as string;
            if (args.Length > 1)
                title.text = args[1] as string;
        }
    }

    public void OnClose()
    {
        CustomCallbacks[0].Invoke(this);
    }

    private void OnHideDialog()
    {
        DialogCallBack(0, null);
    }
}
