using UnityEngine;

/// <summary>
/// Receives the web view's page events and logs them; the page that last finished or failed is
/// kept.
/// </summary>
public class WebViewCallback : IWebViewCallback
{
    private string _lastUrl = string.Empty;
    private bool _lastLoadFailed;

    public void onLoadStart(string url)
    {
        Logger.Log("WebView load start " + url);
    }

    public void onLoadFinish(string url)
    {
        _lastUrl = url;
        _lastLoadFailed = false;
        Logger.Log("WebView load finish " + url);
    }

    public void onLoadFail(string url)
    {
        _lastUrl = url;
        _lastLoadFailed = true;
        Logger.Log("WebView load fail " + url);
    }
}
