/*
 * Singleton that holds a web view component and reports or changes its visibility. _Instance reads
 * and writes the Singleton base's mInstance, casting it to this type. Until a web view is held,
 * isWebView and getWebViewStatus return false and closeWebView does nothing.
 */
using UnityEngine;
using System;
using BriteLix;


public class WebviewManager : BriteLix.Singleton<WebviewManager>
{
    public static WebviewManager _Instance
    {
        get
        {
            return (WebviewManager)WebviewManager.mInstance;
        }
        set {
            WebviewManager.mInstance = value;
        }
    }
    public enum WebViewType
    {
        FULL = 0,
        CENTER,
    }

    public bool isWebView
    {
        get
        {
            if (webview == null)
            {
                return false;
            }
            return webview.IsVisible;
        }
    }

    private WebViewBehavior webview;
    private WebViewCallback webviewCallback;

    public void ShowWebView(String url, WebViewType webviewType, bool canClose, bool urlIsContent = false)
    {
        
    }

    public void showNativeDialog(String title, String message)
    {
    }

    public void closeWebView()
    {
        if (webview != null)
        {
            webview.SetVisibility(false);
        }
    }

    public bool getWebViewStatus()
    {
        if (webview != null)
        {
            return webview.GetVisibilityStatus();
        }

        return false;
    }
}
