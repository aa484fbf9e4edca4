using System.Collections.Generic;

/// <summary>
/// One battle played out by the simulator: the winning side, the turns and continues it took,
/// and a line for every turn.
/// </summary>
public class SimulationResult
{
    public Battle.TeamEnum TeamWin { get; set; }
    public int TotalTurn { get; set; }
    public int TotalContinue { get; set; }
    public List<string> Steps { get; set; }

    public SimulationResult()
    {
        Steps = new List<string>();
    }
}
