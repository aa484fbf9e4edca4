/*
 * Shows a web page in a native Android web view placed over a placeholder RectTransform.
 * PassParams has to run before BeforeShow, because it supplies the URL that BeforeShow loads.
 * BeforeShow converts the placeholder's layout into pixel margins, creates the web view, loads the
 * URL and makes the view visible, and BeforeHide closes it.
 */
using UInput = UnityEngine.Input;
using UnityEngine;

[BasicView]
public class SceneMenuBackupDataNoteViewModel : SceneContext
{
    public RectTransform webviewRect;
    private string webviewUrl;
    private WebViewAndroid web;
    public SceneMenuBackupDataNoteViewModel()
    {

    }

    public override void BeforeLoad()
    {
        base.BeforeLoad();
    }

    public override void BeforeShow()
    {
        base.BeforeShow();
        //convert scale screen
        float imageRate = 1f;
        // Layout uses a reference height of 1136: imageRate turns reference units into pixels, and
        // w is the screen width in reference units. Example: on a 1080x2160 screen imageRate is
        // about 1.90 and w is 568, so xOrigin is (anchoredPosition.x + 284) * 1.90.
        imageRate = Screen.height / 1136f;
        float w = 1136f / Screen.height * Screen.width;
        int xOrigin = (int)((webviewRect.anchoredPosition.x + (w / 2)) * imageRate);
        int yOrigin = (int)(webviewRect.anchoredPosition.y * imageRate * -1);
        int heightView = (int)(webviewRect.sizeDelta.x * imageRate);
        int widthView = (int)(webviewRect.sizeDelta.y * imageRate + Screen.height);

        // On iPhone X resolutions the margins come from the placeholder's world corners projected
        // through the UI camera instead. Corner 0 is bottom-left, 1 top-left and 2 top-right, and
        // y is flipped to count from the top of the screen.
        if (GameUtil.bIsIphoneX_Resolution)
        {
            Vector3[] v = new Vector3[4];
            webviewRect.GetWorldCorners(v);
            Vector2 v1 = BaseRealScene.Instance.CameraUI.WorldToScreenPoint(v[0]);
            Vector2 v2 = BaseRealScene.Instance.CameraUI.WorldToScreenPoint(v[1]);
            Vector2 v3 = BaseRealScene.Instance.CameraUI.WorldToScreenPoint(v[2]);
            xOrigin = (int)(v1.x);
            yOrigin = (int)((Screen.height - v2.y));
            heightView = (int)(v3.x - v2.x);
            widthView = (int)(v2.y - v1.y);            
        }
        Logger.Log(string.Format("Webview Size: ({0},{1}, {2}, {3}) -> ScreenW: {4}", xOrigin, yOrigin, heightView, widthView, Screen.width));
        Logger.Log(string.Format("anchoredPosition: {0},{1} ", webviewRect.anchoredPosition.x, webviewRect.anchoredPosition.y));
        //Web view
        web = new WebViewAndroid();
        // Load errors are reported to the SceneManager's GameObject under the method name
        // ShowWebViewLoadError.
        web.SetCallbackError(SceneManager.Instance.gameObject.name, "ShowWebViewLoadError");
        web.SetMargins(xOrigin, yOrigin, heightView, widthView);
        web.LoadURL(webviewUrl);
        web.SetVisibility(true);
    }

    protected override FooterButtonType ActiveFooterButton
    {
        get
        {
            return FooterButtonType.MENU;
        }
    }

    public override void BeforeHide()
    {
        base.BeforeHide();
        // Relies on BeforeShow having created web.
        web.CloseWebView();
    }

    public override void PassParams(params object[] args)
    {
        base.PassParams(args);
        if (args != null && args.Length > 0)
        {
            // A first argument that is not a string leaves webviewUrl null.
            webviewUrl = args[0] as string;
        }
        Logger.Log("Show webview: " + webviewUrl);
    }

    public void OnClose()
    {
        SceneManager.Instance.SwitchBackState();
    }
}
