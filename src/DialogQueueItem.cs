using System.Collections.Generic;

/// <summary>
/// One dialog waiting in SceneManager's queue: which dialog to open, the callbacks its buttons
/// call back through, and the arguments handed to PassParams when it is shown. IsProcess is set
/// once ShowNextDialog has started opening it, so it is not opened twice.
/// </summary>
public class DialogQueueItem
{
    public ContextEnum ContextEnum;

    public List<BaseContext.Callback> CustomCallbacks;

    public object[] Params;

    public bool IsProcess = false;

    public DialogQueueItem(ContextEnum contextEnum, List<BaseContext.Callback> customCallbacks, params object[] args)
    {
        ContextEnum = contextEnum;
        CustomCallbacks = customCallbacks;
        Params = args;
    }
}
