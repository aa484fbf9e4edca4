using UnityEngine;

/// <summary>
/// The in-game web view component. No native view exists here, so it keeps the visibility it
/// was given; IsVisible and GetVisibilityStatus report it.
/// </summary>
public class WebViewBehavior : MonoBehaviour
{
    private bool _isVisible;

    public bool IsVisible
    {
        get { return _isVisible; }
    }

    public void SetVisibility(bool visibility)
    {
        _isVisible = visibility;
    }

    public bool GetVisibilityStatus()
    {
        return _isVisible;
    }
}
