using System;

/// <summary>
/// Data for a ButtonViewPresenter click; the sender is the button that was clicked.
/// </summary>
public class ButtonPresenterEventArgs : EventArgs
{
}
