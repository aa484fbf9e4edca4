/*
 * Shows the confirmation dialog for awakening a monster with a material monster. PassParams takes
 * the material and the monster to awaken, computes the new awake level, clones the monster at that
 * level for a preview, and picks the old and new awake sprites. OK returns callback code 0 only
 * when the network check passes, and 1 otherwise, the same code Cancel sends. A badge alpha fades
 * in a loop from AfterShow until BeforeHide stops it.
 */
using System.Collections;
using AppData;
using Foundation.Databinding;
using UnityEngine;
using UnityEngine.UI;

public class DialogAwakeOtherConfirmViewModel : DialogContext {

    private UserMonster _userMonsterMaterial;
    private UserMonster _userMonsterAwakeOld;
    private UserMonster _userMonsterAwakeNew;

    public UserMonster UserMonsterMaterial
    {
        get { return _userMonsterMaterial; }
        set
        {
            _userMonsterMaterial = value;
            NotifyProperty("UserMonsterMaterial", _userMonsterMaterial);
        }
    }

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
    public GameObject MaterialIsAwakeMonster;
	public Sprite awake1;
	public Sprite awake2;
	public Sprite awake3;
	public Sprite none;
	public Image OldAwake;
	public Image NewAwake;
    public override void PassParams(params object[] args)
    {
        base.PassParams(args);
        // Expects the material at args[0] and the monster to awaken at args[1].
        if (args != null && args.Length > 0 )
        {
            UserMonsterMaterial = (UserMonster)args[0];
            UserMonsterAwakeOld = (UserMonster)args[1];

			int awakeMaterial = UserMonsterMaterial.Awake;
			int oldAwake = UserMonsterAwakeOld.Awake;

			// The material's own awake levels carry over plus one: a material at 1 on a monster at
			// 1 gives 3, and a material at 2 on a monster at 2 gives 5, capped to MaxAwake (3 when
			// the maximum is 3).
			int newAwake = awakeMaterial + oldAwake + 1;

			if (newAwake > UserMonsterAwakeOld.MaxAwake ()) {
				newAwake = UserMonsterAwakeOld.MaxAwake ();
			}

			// The clone keeps the monster id and OverLimitLevel and only changes the awake level,
			// so the preview differs from the original in its awake-driven values.
			UserMonsterAwakeNew = SF.Get<AwakeService> ().CloneNewMonster(UserMonsterAwakeOld, UserMonsterAwakeOld.MonsterId, (int)UserMonsterAwakeOld.OverLimitLevel, newAwake);

			// The indicator shows only when the material has an awake level of its own, the case
			// where the extra levels above carry over.
			MaterialIsAwakeMonster.SetActive(UserMonsterMaterial.Awake != 0);
			OldAwake.sprite = GetAwakeSprite(oldAwake);
			NewAwake.sprite = GetAwakeSprite(newAwake);
        }
    }

    public override void AfterShow()
    {
        base.AfterShow();
        StartCoroutine("AlPhaBadgeAction");
    }
    public override void BeforeHide()
    {
        base.BeforeHide();
        StopCoroutine("AlPhaBadgeAction");
    }

	/// <summary>
	/// Levels 1 to 3 map to their sprites; 0 and any other value fall back to none.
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
        // Without a network connection the dialog closes with code 1, the same as Cancel, so the
        // caller does not proceed.
        if (!SceneManager.Instance.CheckNetworkOk())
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

    float _alPhaBadge;
    public float AlPhaBadge
    {
        get
        {
            return _alPhaBadge;
        }
        set
        {
            _alPhaBadge = value;
            NotifyProperty("AlPhaBadge", value);
        }
    }
    void UpdateAlPhaBadge(float val)
    {
        AlPhaBadge = val;
    }
    /// <summary>
    /// Same 0.6 s in, 1.3 s wait, 0.6 s out, 0.5 s wait cycle, restarted by name so BeforeHide can
    /// stop it.
    /// </summary>
    IEnumerator AlPhaBadgeAction()
    {
        LeanTween.value(this.gameObject, 0f, 1f, .6f).setOnUpdate(UpdateAlPhaBadge);
        yield return new WaitForSeconds(1.3f);
        LeanTween.value(this.gameObject, 1f, 0f, .6f).setOnUpdate(UpdateAlPhaBadge);
        yield return new WaitForSeconds(.5f);
        StartCoroutine("AlPhaBadgeAction");
    }
}
