using System;
using System.Threading;

/// <summary>
/// Thread helpers over Loom. Run does work off the main thread (inline when already on a worker);
/// ForceRun always hands the work to a worker thread; in both, the done action (if any) is then run on
/// the main thread. ForceRunMainThread runs an action on the main thread: at once when already there,
/// else in the next frame.
/// </summary>
public static class ThreadUtil
{
    // The thread that first used ThreadUtil (the game touches it from the main thread at start); corrected
    // to the thread that runs Loom's queue as soon as the first frame runs it.
    private static int mainThreadId = Thread.CurrentThread.ManagedThreadId;

    static ThreadUtil()
    {
        Loom.QueueOnMainThread(() => mainThreadId = Thread.CurrentThread.ManagedThreadId);
    }

    public static bool IsMainThread
    {
        get { return Thread.CurrentThread.ManagedThreadId == mainThreadId; }
    }

    public static void Run(Action work, Action done = null)
    {
        if (IsMainThread)
        {
            ForceRun(work, done);
            return;
        }
        if (work != null)
        {
            work();
        }
        if (done != null)
        {
            Loom.QueueOnMainThread(done);
        }
    }

    /// <summary>
    /// Run with the outcome split: onSuccess when the work finished, onFailed with the exception it
    /// threw; either runs on the main thread.
    /// </summary>
    public static void Run(Action work, Action onSuccess, Action<Exception> onFailed)
    {
        Exception error = null;
        Run(() =>
        {
            try
            {
                if (work != null)
                {
                    work();
                }
            }
            catch (Exception e)
            {
                error = e;
            }
        }, () =>
        {
            if (error == null)
            {
                if (onSuccess != null)
                {
                    onSuccess();
                }
            }
            else if (onFailed != null)
            {
                onFailed(error);
            }
        });
    }

    public static void ForceRun(Action work, Action done = null)
    {
        Loom.RunAsync(work ?? (() => { }), done);
    }

    public static void ForceRunMainThread(Action action)
    {
        if (action == null)
        {
            return;
        }
        if (IsMainThread)
        {
            action();
        }
        else
        {
            Loom.QueueOnMainThread(action);
        }
    }
}
