/*
 * Asks whether a new skill should replace an existing one. PassParams takes the skill to remove
 * and the new skill, followed by optional flags for an arrow and a locked cancel, and the buttons
 * report Ok or Cancel.
 */
using UnityEngine;

public class DialogConfirmNewSkillViewModel : DialogContext
{
    [SerializeField]
    private AppData.MasterSkill _mainSkill;
    [SerializeField]
    private AppData.MasterSkill _removeSkill;

	[SerializeField]
	private bool _isLockCancel;
	[SerializeField]
	private bool _isShowArrow;

    public AppData.MasterSkill MainSkill
    {
        get { return _mainSkill; }
        set { _mainSkill = value; NotifyProperty("MainSkill",value); }
    }

    public AppData.MasterSkill RemoveSkill
    {
        get { return _removeSkill; }
        set { _removeSkill = value; NotifyProperty("RemoveSkill",value); }
    }

	public bool IsLockCancel
	{
		get { return this._isLockCancel; }
		set
		{
			this._isLockCancel = value;
			this.NotifyProperty("IsLockCancel", value);
		}
	}

	public bool IsShowArrow
	{
		get { return this._isShowArrow; }
		set
		{
			this._isShowArrow = value;
			this.NotifyProperty("IsShowArrow",value);
		}
	}

    public override void PassParams(params  object[] args)
    {
        base.PassParams(args);
		// Both flags start off on every call, so values from an earlier use never carry over.
		this.IsLockCancel = false;
		this.IsShowArrow = false;
        this.RemoveSkill = args[0] as AppData.MasterSkill;
        this.MainSkill = args[1] as AppData.MasterSkill;

		// IsLockCancel can only turn on after IsShowArrow is on. For example, (old, new, "True",
		// "True") sets both flags, while (old, new, "False", "True") leaves both off.
		if (args.Length > 2 && bool.Parse(args[2].ToString()))
		{
			this.IsShowArrow = bool.Parse(args[2].ToString());
			if (args.Length > 3 && this.IsShowArrow)
			{
				this.IsLockCancel = bool.Parse(args[3].ToString());
			}
		}
    }

    public void OnClickYesBtn()
    {
        DialogCallBack((int)GameDefine.ButtonCallback.Ok);
    }

    public void OnClickNoBtn()
    {
        DialogCallBack((int) GameDefine.ButtonCallback.Cancel);
    }
}
