/*
 * Two-choice quest type dialog: single reports 1, multi reports 2, and close reports the cancel
 * code and hides the dialog. The close button shows by default.
 */
using Foundation.Databinding.Model;
using Foundation.Databinding.View;
using AppData;
using UnityEngine;

public class DialogSelectTypeQuestViewModel : DialogContext
{
    private bool _isShowBtnClose = true;

	public DialogSelectTypeQuestViewModel() { }

	public bool IsShowBtnClose
	{
		get
		{
			return _isShowBtnClose;
		}

		set
		{
			_isShowBtnClose = value;
            NotifyProperty("IsShowBtnClose", value);
		}
	}

	public override void PassParams(params object[] args)
	{
		base.PassParams(args);
        IsShowBtnClose = true;

        if (args != null && args.Length > 0) {
            // A direct cast, so args[0] must be a bool.
            IsShowBtnClose = (bool) args[0];
        }
    }

	public void OnSingleClick()
	{
		DialogCallBack(1);
	}

	public void OnMultiClick()
	{
		DialogCallBack(2);
	}

	public void OnCloseDialogClick()
	{
		DialogCallBack(GameDefine.DIALOG_CANCEL);
		Hide();
	}
}
