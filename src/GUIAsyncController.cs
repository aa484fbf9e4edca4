using System;
using System.Collections;

/// <summary>
/// Asks the player to retry a resource download that failed in the background, and keeps the
/// flags that say when that prompt may appear.
/// </summary>
public static class GUIAsyncController
{
    /// <summary>
    /// Set while a failed download waits for, or runs, its retry; cleared by the download code as
    /// soon as an item arrives again. While set, the header stays blocked after a screen shows.
    /// </summary>
    public static bool IsRetry = false;

    /// <summary>
    /// Set while a screen blocks on the download behind the loading overlay (the tutorial battle
    /// waiting for its resources); the overlay is lifted for the prompt and put back after it.
    /// </summary>
    public static bool IsShowDialogTime = false;

    /// <summary>
    /// Set when the sync scene goes on while downloads continue (intro shown, download running in
    /// the background); a retry prompt then waits until the sync scene has been left.
    /// </summary>
    public static bool IsPendingRetryInSync = false;

    /// <summary>
    /// Shows the error for the failed download and calls resume once the player closes it.
    /// </summary>
    public static IEnumerator WaitForRetry(Action resume, Error error, string errorStr)
    {
        IsRetry = true;
        Logger.Log("WaitForRetry " + error + " " + errorStr);

        while (IsPendingRetryInSync && RealSceneDefine.SYNC.Equals(SceneManager.Instance.LoadedLevelName()))
        {
            yield return null;
        }

        bool isBlocking = IsShowDialogTime;
        if (isBlocking)
        {
            SceneManager.Instance.HideLoading();
        }

        bool closed = false;
        SceneManager.Instance.ShowApiError((int)error, args =>
        {
            closed = true;
        });
        while (!closed)
        {
            yield return null;
        }

        if (isBlocking && IsShowDialogTime)
        {
            SceneManager.Instance.ShowLoading(true, true);
        }

        if (resume != null)
        {
            resume();
        }
    }
}
