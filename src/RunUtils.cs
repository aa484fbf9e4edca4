using System.Collections.Generic;

/// <summary>
/// Helpers for Run handles: AddTo puts a run in the live battle's runs (BattleControl.runs), which the battle aborts
/// when it ends or is destroyed (StopAllRoulette), so a battle's timers stop with it; AbortSafe aborts a run or a list
/// of runs, skipping nulls and finished ones.
/// </summary>
public static class RunUtils
{
    public static Run AddTo(this Run run)
    {
        Battle.BattleControl battle = Ref.Battle();
        if (run != null && battle != null)
        {
            lock (battle.runs)
            {
                battle.runs.RemoveAll(r => r.isDone || r.abort);
                battle.runs.Add(run);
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
