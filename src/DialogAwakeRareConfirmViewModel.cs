/*
 * Shows the confirmation dialog for a rare-gacha awakening that uses no material. PassParams takes
 * the monster, clones it one awake level higher and one OverLimitLevel lower as a preview, and
 * sets the old and new awake sprites. OK returns callback code 0 only when the network check
 * passes; otherwise, as with Cancel, code 1.
 */
using AppData;
using Foundation.Databinding;
using UnityEngine;
using UnityEngine.UI;

public class DialogAwakeRareConfirmViewModel : DialogContext {
    private UserMonster _userMonsterAwakeOld;
    private UserMonster _userMonsterAwakeNew;

    public UserMonster UserMonsterAwakeOld
    {
        get { return _userMonsterAwakeOld; }
        set
        {
            _userMonsterAwakeOld = value;
            NotifyProperty("UserMonsterAwakeOld", _userMonsterAwakeOld);
        }
    }

    public UserMonster UserMonsterAwakeNew
    {
        get { return _userMonsterAwakeNew; }
        set
        {
            _userMonsterAwakeNew = value;
            NotifyProperty("UserMonsterAwakeNew", _userMonsterAwakeNew);
        }
    }

	public Sprite awake1;
	public Sprite awake2;
	public Sprite awake3;
	public Sprite none;
	public Image OldAwake;
	public Image NewAwake;

    public override void PassParams(params object[] args)
    {
        base.PassParams(args);
        if (args != null && args.Length > 0)
        {
            UserMonsterAwakeOld = (UserMonster)args[0];
            // A monster at awake 1 and OverLimitLevel 4 previews as awake 2 with OverLimitLevel 3;
            // no cap is applied at this step.
            UserMonsterAwakeNew = SF.Get<AwakeService>().CloneNewMonster(UserMonsterAwakeOld, UserMonsterAwakeOld.MonsterId, UserMonsterAwakeOld.OverLimitLevel - 1, UserMonsterAwakeOld.Awake+1);
			OldAwake.sprite = GetAwakeSprite(UserMonsterAwakeOld.Awake);
			NewAwake.sprite = GetAwakeSprite(UserMonsterAwakeNew.Awake);
        }
    }

	/// <summary>
	/// Levels 1 to 3 map to their sprites; 0 or anything above 3 shows none.
	/// </summary>
	public Sprite GetAwakeSprite(int awake)
	{
		switch(awake)
		{
			case 1:
			return awake1;
			case 2:
			return awake2;
			case 3:
			return awake3;
		default:
			return none;
		}
	}

    public void OnClickOK()
    {
        // Without a network connection the dialog closes with code 1, the same as Cancel.
        if(!SceneManager.Instance.CheckNetworkOk())
        {
            DialogCallBack(1);
            return;
        }
        DialogCallBack(0);
    }

    public void OnClickCancel()
    {
        DialogCallBack(1);
    }
}
