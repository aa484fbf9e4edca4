/// <summary>
/// The small busy indicator shown while a request is in flight. Show and Hide are not counted:
/// one Hide clears any number of Shows, as the callers hide it on every exit path.
/// </summary>
public static class UIIndicator
{
    public static bool IsShowing { get; private set; }

    public static void Show()
    {
        IsShowing = true;
    }

    public static void Hide()
    {
        IsShowing = false;
    }
}
