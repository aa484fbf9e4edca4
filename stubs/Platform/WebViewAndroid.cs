// Stand-in for the device's web view (the game's native WebViewAndroid plug-in): a plain stand-in that keeps what is
// set on it (the URL it was asked to open, margins, visibility, full screen, callbacks) and loads nothing. When a
// page is asked for while a callback object is set (Init), it reports the page as loaded (WebViewDidFinishLoad), as
// the device does; tests may call ReportError / ReportLinkTapped. Answers go by UnitySendMessage.
using System.Collections.Generic;

public class WebViewAndroid
{
    /// <summary>Every web view made and not closed yet (the device shows them over the game).</summary>
    public static readonly List<WebViewAndroid> Open = new List<WebViewAndroid>();

    public string CallbackObject { get; private set; }
    public string ErrorObject { get; private set; }
    public string ErrorMethod { get; private set; }
    public string Url { get; private set; }
    public readonly List<string> LoadedUrls = new List<string>();
    public bool Visible { get; private set; }
    public bool Fullscreen { get; private set; }
    public bool Closed { get; private set; }
    public int Left { get; private set; }
    public int Top { get; private set; }
    public int Right { get; private set; }
    public int Bottom { get; private set; }

    public WebViewAndroid()
    {
        lock (Open)
        {
            Open.Add(this);
        }
    }

    public void Init(string gameObjectName)
    {
        CallbackObject = gameObjectName;
    }

    public void SetCallbackError(string gameObjectName, string method)
    {
        ErrorObject = gameObjectName;
        ErrorMethod = method;
    }

    public void SetMargins(int left, int top, int right, int bottom)
    {
        Left = left;
        Top = top;
        Right = right;
        Bottom = bottom;
    }

    public void SetFullscreen(bool fullscreen)
    {
        Fullscreen = fullscreen;
    }

    public void LoadURL(string url)
    {
        if (Closed)
        {
            return;
        }
        Url = url;
        LoadedUrls.Add(url);
        if (!string.IsNullOrEmpty(CallbackObject))
        {
            NativeMessage.Send(CallbackObject, "WebViewDidFinishLoad", null);
        }
    }

    public void SetVisibility(bool visible)
    {
        if (!Closed)
        {
            Visible = visible;
        }
    }

    public void CloseWebView()
    {
        Visible = false;
        Closed = true;
        lock (Open)
        {
            Open.Remove(this);
        }
    }

    /// <summary>The page fails to load (tests): the error callback is sent.</summary>
    public void ReportError()
    {
        NativeMessage.Send(ErrorObject, ErrorMethod, null);
    }

    /// <summary>The player taps a link in the page (tests): WebviewCallback(url) goes to the Init object.</summary>
    public void ReportLinkTapped(string url)
    {
        NativeMessage.Send(CallbackObject, "WebviewCallback", url);
    }
}
