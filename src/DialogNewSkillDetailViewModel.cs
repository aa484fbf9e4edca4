/*
 * Skill detail dialog with yes/no buttons. PassParams takes a title message, the skill and
 * optional arrow and lock flags, and picks special or normal button labels from the title. The
 * buttons close it with result 0 (yes) or 1 (no). When the arrow shows over the strengthen result
 * scene, that scene's own arrow is turned off.
 */
using UnityEngine;

public class DialogNewSkillDetailViewModel : DialogContext 
{
    [SerializeField]
    private AppData.MasterSkill _mainSkill;
    [SerializeField]
    private bool _lockBtnCancel;
    [SerializeField]
    private bool _isShowArrow;
    [SerializeField]
    private string _titleMess = string.Empty;
    [SerializeField]
    private string _btnOk = string.Empty;
    [SerializeField]
    private string _btnCancel = string.Empty;

    public AppData.MasterSkill MainSkill
    {
        get
        {
            return _mainSkill;
        }
        set
        {
            _mainSkill = value;
            NotifyProperty("MainSkill", value);
        }
    }

    public string TitleMess
    {
        get
        {
            return _titleMess;
        }

        set
        {
            _titleMess = value;
            NotifyProperty("TitleMess", value);
        }
    }

    public bool LockBtnCancel
    {
        get
        {
            return _lockBtnCancel;
        }
        set
        {
            _lockBtnCancel = value;
            NotifyProperty("LockBtnCancel", value);
        }
    }

    public string BtnOk
    {
        get
        {
            return _btnOk;
        }

        set
        {
            _btnOk = value;
            NotifyProperty("BtnOk", value);
        }
    }

    public string BtnCancel
    {
        get
        {
            return _btnCancel;
        }

        set
        {
            _btnCancel = value;
            NotifyProperty("BtnCancel", value);
        }
    }

    public bool IsShowArrow
    {
        get
        {
            return _isShowArrow;
        }

        set
        {
            _isShowArrow = value;
            NotifyProperty("IsShowArrow", value);
        }
    }

    public override void PassParams(params object[] args)
	{
		base.PassParams(args);
        // Both flags reset on each call so values from an earlier showing don't carry over.
        LockBtnCancel = false;
        IsShowArrow = false;
        TitleMess = args[0].ToString();
        // A non-skill args[1] yields null rather than an exception.
        MainSkill = args[1] as AppData.MasterSkill;
        // Special labels are used only when the title equals NEW_SKILL_MESS exactly; any other
        // text gets the normal labels.
        if(TitleMess == GameDefine.NEW_SKILL_MESS)
        {
            BtnOk = GameDefine.SPECIAL_OK;
            BtnCancel = GameDefine.SPECIAL_CANCEL;
        }
        else
        {
            BtnOk = GameDefine.NORMAL_OK;
            BtnCancel = GameDefine.NORMAL_CANCEL; 
        }
        // args[3] is read only when args[2] is present. Both must be bool text such as "true", or
        // bool.Parse throws.
        if (args.Length > 2)
        {
            IsShowArrow = bool.Parse(args[2].ToString());
            if(args.Length > 3)
            {
                LockBtnCancel = bool.Parse(args[3].ToString());
            }
        }
    }

    public override void AfterShow()
    {
        base.AfterShow();
        // Applies only when the current scene is the strengthen result scene and a reference to it
        // exists.
        if(IsShowArrow && SceneManager.Instance.CurrentState.ContextEnum == ContextEnum.SCENE_STRENGTHEN_RESULT)
        {
            StrengthenResultViewModel Ref = (StrengthenResultViewModel)SceneManager.Instance.GetRef(ContextEnum.SCENE_STRENGTHEN_RESULT);
            if(Ref != null)
            {
                Ref.ShowArrow = false;
            }
        }
    }

	public void OnClickYesBtn()
    {
		DialogCallBack (0);
    }

	public void OnClickNoBtn()
	{
		DialogCallBack (1);
	}
}
