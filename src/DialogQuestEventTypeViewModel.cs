/*
 * Shows a web page next to a set of battle-type buttons and turns the button the player picks into
 * a scene switch. PassParams stores the URL and battle type and sets up the buttons and the web
 * view position. AfterShow converts the rect into pixel margins and opens a native web view there,
 * which BeforeHide and OnDestroy close.
 */
using UnityEngine;
using UnityEngine.UI;

public class DialogQuestEventTypeViewModel : DialogContext {
    public RectTransform webviewRect;
    public GameObject btnSingle;
    public GameObject btnMulti;
    public GameObject btnOnlyOne;
    public GameObject btnGroup;

    private string webviewUrl;
    private BattleTypeEnum battleType;
    private WebViewAndroid web;

    public DialogQuestEventTypeViewModel(){}

    public override void PassParams(params object[] args)
    {
        base.PassParams(args);
        if (args != null && args.Length > 0)
        {
            // If the first argument is not a string, the URL is left null.
            webviewUrl = args[0] as string;
            battleType = (BattleTypeEnum)args[1];

            // The default layout shows the button group and places the web view at y -47; NONE
            // hides the group and moves the view to -95.
            Battle.Utils.ActiveObject(btnGroup, true);
            webviewRect.anchoredPosition = new Vector2(-284.5f, -47f);
            if (battleType == BattleTypeEnum.NONE)
            {
                Battle.Utils.ActiveObject(btnGroup, false);
                webviewRect.anchoredPosition = new Vector2(-284.5f, -95f);
            }
            else if (battleType == default(BattleTypeEnum))
            {
                // The enum's zero value offers both the multi and single buttons; NONE is tested
                // first, so NONE wins if it is also zero.
                Battle.Utils.ActiveObject(btnMulti, true);
                Battle.Utils.ActiveObject(btnSingle, true);
                Battle.Utils.ActiveObject(btnOnlyOne, false);
            }
            else
            {
                Battle.Utils.ActiveObject(btnMulti, false);
                Battle.Utils.ActiveObject(btnSingle, false);
                Battle.Utils.ActiveObject(btnOnlyOne, true);
            }
        }
    }

    public override void AfterShow()
    {
        base.AfterShow();
        // The layout assumes a reference height of 1136; scale turns canvas units into pixels,
        // e.g. on a 2272-pixel-high screen it is 2.
        float scale = 1f;
        scale = Screen.height / 1136.0f;
        // For example, a 640x1136 screen gives scale 1 and realWidth 640; adding half the width
        // turns an x of -284.5 into posX 35, and negating y turns -47 into a top margin of 47.
        float realWidth = 1136.0f / Screen.height * Screen.width;

        int posX = (int)((webviewRect.anchoredPosition.x + realWidth / 2) * scale);
        int posY = (int)(webviewRect.anchoredPosition.y * scale * -1);
        int width = (int)(webviewRect.sizeDelta.x * scale);
        int height = (int)(webviewRect.sizeDelta.y * scale + Screen.height);

        if (GameUtil.bIsIphoneX_Resolution)
        {
            // On this resolution the margins come from the rect's screen-space corners instead,
            // which arrive as bottom-left, top-left and top-right; y is flipped because screen y
            // grows upward.
            Vector3[] corners = new Vector3[4];
            webviewRect.GetWorldCorners(corners);

            Vector3 bottomLeft = BaseRealScene.Instance.CameraUI.WorldToScreenPoint(corners[0]);//左下
            Vector3 topLeft = BaseRealScene.Instance.CameraUI.WorldToScreenPoint(corners[1]);//左上
            Vector3 topRight = BaseRealScene.Instance.CameraUI.WorldToScreenPoint(corners[2]);//右上
            posX = (int)(bottomLeft.x);
            posY = (int)(Screen.height - topLeft.y);
            width = (int)(topRight.x - topLeft.x);
            height = (int)(topLeft.y - bottomLeft.y);
        }

        // A new native view is made on every show, and load errors are routed by naming the scene
        // manager's GameObject and a method to call on it.
        web = new WebViewAndroid();
        web.SetCallbackError(SceneManager.Instance.gameObject.name, "ShowWebViewLoadError");
        web.SetMargins(posX, posY, width, height);
        web.LoadURL(webviewUrl);
        web.SetVisibility(true);
    }

    public override void BeforeHide()
    {
        base.BeforeHide();
        // The view is closed on both hide and destroy, so it is released whichever of the two ends
        // the dialog.
        web.CloseWebView();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        web.CloseWebView();
    }

    public void OnCloseClick()
    {
        DialogCallBack(2);
    }

    public void OnMultiClick()
    {
        DialogCallBack(0);
        SceneManager.Instance.SwitchState(ContextEnum.SCENE_MULTI_EVENT, MultiType.EVERYONE);
    }
    public void OnSingleClick()
    {
        DialogCallBack(0);
        SceneManager.Instance.SwitchState(ContextEnum.SCENE_EVENT_QUEST);
    }
    public void OnOnlyClick()
    {
        DialogCallBack(0);
        // Only MULTI and SINGLE switch scene here; any other type just reports the result.
        if (battleType == BattleTypeEnum.MULTI)
        {            
            SceneManager.Instance.SwitchState(ContextEnum.SCENE_MULTI_EVENT, MultiType.EVERYONE);
        }
        else if (battleType == BattleTypeEnum.SINGLE)
        {
            SceneManager.Instance.SwitchState(ContextEnum.SCENE_EVENT_QUEST);
        }
    }
}
