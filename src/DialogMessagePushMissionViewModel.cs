/*
 * A dialog announcing a mission with a progress bar. PassParams takes a title, content and a
 * MasterMission, resets the bar and starts its flash. It then points the bar's arrow at the
 * mission when one was given. Closing returns DIALOG0 through DialogCallBack.
 */
using UnityEngine;
using AppData;

public class DialogMessagePushMissionViewModel : DialogContext
{
    /// <summary>
    /// Must be assigned before PassParams runs, which calls it unconditionally.
    /// </summary>
    public ModuleProcessPushMission ProcessBar;
    [SerializeField]
    private string _titleMsg;
    [SerializeField]
    private string _contentMsg;
    /// <summary>
    /// Starts as an empty MasterMission, but PassParams replaces it and may replace it with null.
    /// </summary>
    [SerializeField]
    private MasterMission _masterMission = new MasterMission();
    public DialogMessagePushMissionViewModel()
    {
    }

    public string TitleMsg
    {
        get { return _titleMsg; }
        set
        {
            _titleMsg = value;
            NotifyProperty("TitleMsg", value);
        }
    }

    public string ContentMsg
    {
        get { return _contentMsg; }
        set
        {
            _contentMsg = value;
            NotifyProperty("ContentMsg", value);
        }
    }

    public MasterMission MasterMission
    {
        get { return _masterMission; }
        set
        {
            _masterMission = value;
            NotifyProperty("MasterMission", value);
        }
    }

    public override void PassParams(params object[] args)
    {
        base.PassParams(args);
        // ToString throws on a null first or second argument.
        TitleMsg = args[0].ToString();
        ContentMsg = args[1].ToString();
        // The "as" cast turns a missing or wrongly typed mission into null, which only skips
        // SetArrow.
        MasterMission = args[2] as MasterMission;

        // The bar is re-initialised before the flash and before the arrow is placed, so each show
        // starts from fresh bar data.
        ProcessBar.InitData();
        ProcessBar.ShowAnimFlash();

        if (MasterMission != null)
        {
            // Thuc hien SetArrow
            ProcessBar.SetArrow(MasterMission);
        }
    }
    public void OnCloseDialog()
    {
        DialogCallBack((int)DialogMessageEnum.DIALOG0);
    }
}
