/*
 * View model for a dialog that shows a title and, optionally, a confirm button. It can also open
 * the quest condition dialog for the stage passed in.
 */
using UnityEngine;

public class DialogShowConditionViewModel : DialogContext {
    [SerializeField] private bool _isShowConfirmBtn;
    private AppData.MasterStage CurStage;
    private bool isSingle = true;
    [SerializeField] private string _title = string.Empty;
    
    public string Title {
        get { return _title; }
        set {
            _title = value;
            NotifyProperty("Title", value);
        }
    }
    
    public bool IsShowConfirmBtn {
        get { return _isShowConfirmBtn; }
        set {
            _isShowConfirmBtn = value;
            NotifyProperty("IsShowConfirmBtn", value);
        }
    }

    public override void PassParams(params object[] args) {
        base.PassParams(args);
        isSingle = true;
        CurStage = null;
        // Expects a title, a confirm-button flag parsed from its text, the stage, and an optional
        // isSingle bool. isSingle and CurStage are reset on each call so older values don't carry
        // over.
        if (args != null && args.Length > 0) {
            Title = args[0].ToString();
            IsShowConfirmBtn = bool.Parse(args[1].ToString());
            CurStage = args[2] as AppData.MasterStage;
            if (args.Length > 3) {
                isSingle = (bool) args[3];
            }
        }
    }

    public void OnOkClick() {
        DialogCallBack(1);
    }
    
    public void OnCancelClick() {
        DialogCallBack(0);
    }

    public void OnShowConditionClick() {
        // If no stage was passed, only the SHOW callback fires.
        if (CurStage != null) {
            SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_QUEST_CONDITION, null, CurStage, isSingle);
        }
        DialogCallBack((int) ButtonType.SHOW);
    }
}
