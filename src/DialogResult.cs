/// <summary>
/// Callback indexes for dialogs whose result is Close or OK. They are int constants, not an
/// enum, because dialogs pass them to DialogCallBack both as they are and cast to int. Close is
/// the first callback (the one a single-callback caller gives, and which carries a dialog's
/// result back, e.g. the pass code or the kick notice); OK is the second, as in
/// CreateCallBacks(null, onSelected) for the season picker.
/// </summary>
public static class DialogResult
{
    public const int Close = 0;
    public const int OK = 1;
}
