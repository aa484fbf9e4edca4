/*
 * Fills an observable list of over-limit assist monsters from the caller's list so the bound view
 * can show it, and closes with callback 0 when dismissed.
 */
using System.Collections.Generic;
using AppData;
using Foundation.Databinding.Model;

public class DialogAssistOverLimitViewModel : DialogContext
{
    public ObservableCollection<AssistOverLimitMonster> listAssistOverLimitMonster = new ObservableCollection<AssistOverLimitMonster>();

    public DialogAssistOverLimitViewModel()
    {
    }

    public override void PassParams(params object[] args)
    {
        base.PassParams(args);
        // Only a call with exactly one argument changes the list; it is cleared first, and a null
        // or empty list leaves it empty.
        if (args != null && args.Length == 1)
        {
            this.listAssistOverLimitMonster.Clear();
            List<AssistOverLimitMonster> assistOverLimitMonsters = new List<AssistOverLimitMonster>();
            assistOverLimitMonsters = (List<AssistOverLimitMonster>)args[0];
            if (assistOverLimitMonsters != null && assistOverLimitMonsters.Count > 0)
            {
                for (int i = 0; i < assistOverLimitMonsters.Count; i++)
                {
                    this.listAssistOverLimitMonster.Add(assistOverLimitMonsters[i]);
                }
            }
        }
    }

    /// <summary>
    /// Always returns 0, so the caller cannot tell how the dialog was closed.
    /// </summary>
    public void OnCloseDialog()
    {
        this.DialogCallBack(0);
    }
}
