/*
 * Displays battle simulation results. PassParams takes a List<SimulationResult>, destroys the old
 * result and step rows, then clones one row per result and writes a Team A versus Team B tally.
 * CreateStepsBox replaces the step panel with one row per step string of a clicked item. Every
 * created row is kept in a list so it can be destroyed later.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class DialogSimulationResultViewModel : DialogContext
{
    /// <summary>
    /// Cloned once for each result; the clone must carry a SimulationResultItem, which UpdateData
    /// fills.
    /// </summary>
    public GameObject SimulationResult_Item;
    public GameObject SimulationResult_Box;
    public GameObject Step;
    public GameObject StpBox;
    public List<SimulationResult> list = new List<SimulationResult>();
    public TextMeshProUGUI result;
    public List<GameObject> listSimulationResult = new List<GameObject>();
    public List<GameObject> listSteps = new List<GameObject>();

    #region abstract mothods

    public override void PassParams(params object[] args)
    {
        base.PassParams(args);
        
        // Null or empty args leave the previous rows and tally on screen.
        if(args != null && args.Length > 0)
        {
            this.ClearAllSimulationResult();
            this.ClearAllSteps();
            // The cast throws if args[0] is not a List<SimulationResult>.
            this.list = (List<SimulationResult>)args[0];
            CreateSimulationResultBox(this.list);
        }
    }

    public void CreateSimulationResultBox(List<SimulationResult> lst)
    {
        // A null or empty list creates nothing and leaves the old tally text in place.
        if(lst != null && lst.Count > 0)
        {
            int win = 0;
            int lose = 0;
            for (int i = 0; i < lst.Count; i++)
            {
                CreateSimulationResult(lst[i]);
                // Every result whose TeamWin is not TeamA counts for Team B; for results A, B, A
                // the text reads "Team A win: 2 - Team B win: 1".
                if(lst[i].TeamWin == Battle.TeamEnum.TeamA)
                {
                    win++;
                }
                else
                {
                    lose++;
                }
            }
            result.text = "Team A win: " + win.ToString() + " - Team B win: " + lose.ToString();
        }
    }

    public void CreateSimulationResult(SimulationResult rs)
    {
        GameObject go = GameObject.Instantiate(SimulationResult_Item);
        go.transform.SetParent(SimulationResult_Box.transform, false);
        go.SetActive(true);
        go.GetComponent<SimulationResultItem>().UpdateData(rs);
        this.listSimulationResult.Add(go);
    }

    public void ClearAllSimulationResult()
    {
        if(this.listSimulationResult != null && this.listSimulationResult.Count > 0)
        {
            // Walking backwards keeps RemoveAt from shifting the entries that are still to be
            // visited.
            for (int i = this.listSimulationResult.Count - 1; i > -1; i--)
            {
                var go = this.listSimulationResult[i].gameObject;
                this.listSimulationResult.RemoveAt(i);
                Object.Destroy(go);
            }
        }
    }

    public void CreateStepsBox(SimulationResultItem Item)
    {
        List<string> steps = Item.SimulationResult.Steps;
        // An item with no steps leaves the previously shown steps in place.
        if(steps != null && steps.Count > 0)
        {
            this.ClearAllSteps();
            for (int i = 0; i < steps.Count; i++)
            {
                this.CreateStep(steps[i]);
            }
        }
    }

    public void CreateStep(string step)
    {
        var go = GameObject.Instantiate(this.Step);
        go.transform.SetParent(this.StpBox.transform, false);
        go.SetActive(true);
        // The step template also needs a SimulationResultItem; WriteStep puts the raw step text
        // into it.
        go.GetComponent<SimulationResultItem>().WriteStep(step);
        this.listSteps.Add(go);
    }

    public void ClearAllSteps()
    {
        if (this.listSteps != null && this.listSteps.Count > 0)
        {
            for (int i = this.listSteps.Count - 1; i > -1; i--)
            {
                var go = this.listSteps[i].gameObject;
                this.listSteps.RemoveAt(i);
                Object.Destroy(go);
            }
        }
    }
    #endregion
    #region custom mothods
    public void OnClickOK()
    {
        base.Hide();
    }
    #endregion
}
