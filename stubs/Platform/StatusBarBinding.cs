// Stand-in for the device's status bar control (the game's native StatusBarBinding): a plain stand-in that keeps
// whether the game asked the status bar to be hidden.
public static class StatusBarBinding
{
    public static bool IsHidden { get; private set; }
    public static bool Animated { get; private set; }

    public static void HideStatusBar(bool animated)
    {
        IsHidden = true;
        Animated = animated;
    }
}
