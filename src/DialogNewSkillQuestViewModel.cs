/*
 * New-skill notice for a monster. PassParams takes the monster, the skill, an optional animation
 * flag and an optional awake level. It then either plays the popup animators with a sound or shows
 * a static title instead. Confirm closes with 0 and cancel with 1.
 */
using UnityEngine;
using UnityEngine.UI;

public class DialogNewSkillQuestViewModel : DialogContext 
{
    public Animator NewSkillObj;
    public Animator MainPopup;
    public AudioSource effect;
    private AppData.MasterSkill _newSkill;
    private AppData.UserMonster _newMonster;
    private bool _isActiveAnim;
    public GameObject TitleText;
    public Sprite awake1;
    public Sprite awake2;
    public Sprite awake3;
    public Image AwakeLevel;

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

    public bool IsActiveAnim
    {
        get
        {
            return _isActiveAnim;
        }

        set
        {
            _isActiveAnim = value;
            NotifyProperty("IsActiveAnim", value);
        }
    }

    public override void PassParams(params object[] args)
    {
        base.PassParams(args);
        // Animation stays on when args[2] is absent.
        IsActiveAnim = true;
        NewMonster = args[0] as AppData.UserMonster;
        NewSkill = args[1] as AppData.MasterSkill;
        if (args.Length > 2)
        {
            IsActiveAnim = bool.Parse(args[2].ToString());
        }
        if (IsActiveAnim)
        {
            TitleText.SetActive(false);
            NewSkillObj.enabled = true;
            MainPopup.enabled = true;
            effect.Play();
        }
        else
        {
            TitleText.SetActive(true);
            NewSkillObj.enabled = false;
            MainPopup.enabled = false;
        }
        // The awake level is used only with exactly four arguments. It must be a boxed int,
        // because the (int) cast unboxes and throws for other types. Levels other than 1 to 3
        // leave the previous sprite in place.
        if (args.Length == 4 && AwakeLevel != null && NewMonster != null)
        {
            int level = (int)args[3];
            switch(level)
            {
                case 1:
                    AwakeLevel.sprite = awake1;
                    break;

                case 2:
                    AwakeLevel.sprite = awake2;
                    break;

                case 3:
                    AwakeLevel.sprite = awake3;
                    break;
            }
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

    public override void BeforeHide()
    {
        base.BeforeHide();
        // The title is hidden during the hide transition; PassParams shows it again when animation
        // is off.
        TitleText.SetActive(false);
    }

    public override void AfterHide()
    {
		base.AfterHide ();
        // Animators stay off between showings; PassParams turns them back on only when animation
        // is on.
        if (NewSkillObj != null && MainPopup != null)
        {
            NewSkillObj.enabled = false;
            MainPopup.enabled = false;
        }
    }
}
