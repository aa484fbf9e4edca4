/*
 * Row component that shows either one simulation summary or one step line in its first TextMeshPro
 * text child.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class SimulationResultItem : MonoBehaviour
{
    public SimulationResult SimulationResult;

    TextMeshProUGUI _text;
    public TextMeshProUGUI Text
    {
        get
        {
            // Looked up once and cached; Unity's null check triggers a new lookup if the cached
            // text has been destroyed.
            if(_text == null)
            {
                _text = this.GetComponentInChildren<TextMeshProUGUI>();
            }
            return _text;
        }

        set
        {
            _text = value;
        }
    }

    public void UpdateData(SimulationResult simulationResult)
    {
        this.SimulationResult = simulationResult;
        // For example "Win: TeamA Turn: 12 Con:3", built from the stored result.
        this.Text.text = "Win: " + this.SimulationResult.TeamWin + " Turn: " + this.SimulationResult.TotalTurn + " Con:"+ this.SimulationResult.TotalContinue;
    }

    public void WriteStep(string step)
    {
        this.Text.text = step;
    }
}
