/*
 * New-skill popup. PassParams turns the animators on and stores the monster and skill, AfterShow
 * enables the attached skill prefab, and confirm or cancel close with result 0 or 1.
 */
using UnityEngine;

public class DialogNewSkillViewModel : DialogContext 
{
    public Animator NewSkillObj;
    public Animator MainPopup;
    [SerializeField]
    private AppData.MasterSkill _newSkill;
    [SerializeField]
    private AppData.UserMonster _newMonster;
    public AttachPrefab SkillControl;

    public AppData.MasterSkill NewSkill
    {
        get
        {
            return _newSkill;
        }
        set
        {
            _newSkill = value;
            NotifyProperty("NewSkill", value);
        }
    }

    public AppData.UserMonster NewMonster
    {
        get
        {
            return _newMonster;
        }
        set
        {
            _newMonster = value;
            NotifyProperty("NewMonster", value);
        }
    }

    public override void PassParams(params object[] args)
    {
        base.PassParams(args);
        if (NewSkillObj != null && MainPopup != null)
        {
            NewSkillObj.enabled = true;
            MainPopup.enabled = true;
        }
        // Both are cast with as, so arguments of the wrong type yield null.
        NewMonster = args[0] as AppData.UserMonster;
        NewSkill = args[1] as AppData.MasterSkill;
        
        // Destroys any skill instance from an earlier showing before AfterShow enables index 0
        // again.
        if (SkillControl != null) 
        {
            SkillControl.DestroyIns();
        }
    }

	public override void AfterShow ()
	{
		base.AfterShow ();
        if (SkillControl != null) 
        {
            SkillControl.Enabled(0);
        }
	}

    public void OnConfirmBtnClick()
    {
		DialogCallBack (0);
    }

	public void OnCancelBtnClick()
	{
		DialogCallBack (1);
	}

    public override void AfterHide()
    {
		base.AfterHide ();
        // Animators stay off while hidden; the next PassParams turns them back on.
        if (NewSkillObj != null && MainPopup != null)
        {
            NewSkillObj.enabled = false;
            MainPopup.enabled = false;
        }
    }
}
