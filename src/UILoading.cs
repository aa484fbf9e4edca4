/// <summary>
/// The full-screen loading overlay shown while a real scene loads or a long request runs.
/// Show(true) covers the screen (scene switches); Show(false) is the light variant used under the
/// in-game loading module. Hide clears it whichever way it was shown.
/// </summary>
public static class UILoading
{
    public static bool IsShowing { get; private set; }

    public static bool IsFullScreen { get; private set; }

    public static void Show(bool isFullScreen)
    {
        IsShowing = true;
        IsFullScreen = isFullScreen;
    }

    public static void Hide()
    {
        IsShowing = false;
        IsFullScreen = false;
    }
}
