using System.Collections.Generic;

/// <summary>
/// Helpers for Run handles: AddTo keeps a run in the list of live runs (so it is not lost while pending),
/// AbortSafe aborts a run or a list of runs, skipping nulls and finished ones.
/// </summary>
public static class RunUtils
{
    private static readonly List<Run> liveRuns = new List<Run>();

    public static Run AddTo(this Run run)
    {
        if (run != null)
        {
            lock (liveRuns)
            {
                liveRuns.RemoveAll(r => r.isDone || r.abort);
                liveRuns.Add(run);
            }
        }
        return run;
    }

    public static void AbortSafe(this Run run)
    {
        if (run != null && !run.isDone)
        {
            run.Abort();
        }
    }

    public static void AbortSafe(this List<Run> runs)
    {
        if (runs == null)
        {
            return;
        }
        foreach (Run run in runs)
        {
            AbortSafe(run);
        }
        runs.Clear();
    }
}
