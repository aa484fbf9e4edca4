/*
 * Confirmation dialog for strengthening one monster. PassParams loads the monster into the mesh
 * controller and shows or hides the chart according to the user's options. It picks the confirm
 * text and box height by whether the monster is at max level, then fills the over-limit panel. Yes
 * and No report 0 and 1. MontserDetail opens the monster detail scene unless the dialog was opened
 * in mission 2 mode.
 */
using System.Collections;
using UnityEngine;

[BasicView]
public class DialogStrengthenViewModel : DialogContext
{
	public ImageMeshControl controller;

	public GameObject ChartInfo;

	public MonsterOverLimitController monsterLimitController;

	[SerializeField]
	private AppData.UserMonster _userMonster;

	[SerializeField]
	private bool _isMaxLevel;

	[SerializeField]
	private bool _isInMission2;

	public RectTransform MainBoxTransform;

	private const float Height = 840f;

	private const float HeightInMax = 540f;

	private float _alPhaBadge;

	private UserOptionService _userOptionService = SF.Get<UserOptionService>();

	[SerializeField]
	private string _confirmText = string.Empty;

	public AppData.UserMonster UserMonster
	{
		get
		{
			return _userMonster;
		}
		set
		{
			_userMonster = value;
			NotifyProperty("UserMonster", value);
		}
	}

	public string ConfirmText
	{
		get
		{
			return _confirmText;
		}
		set
		{
			_confirmText = value;
			NotifyProperty("ConfirmText", value);
		}
	}

	public bool IsMaxLevel
	{
		get
		{
			return _isMaxLevel;
		}
		set
		{
			_isMaxLevel = value;
			NotifyProperty("IsMaxLevel", value);
		}
	}

	public bool IsInMission2
	{
		get
		{
			return _isInMission2;
		}
		set
		{
			_isInMission2 = value;
			NotifyProperty("IsInMission2", value);
		}
	}

	public void OnClickYesBtn()
	{
		DialogCallBack(0);
	}

	public void OnClickNoBtn()
	{
		DialogCallBack(1);
	}

	public override void PassParams(params object[] args)
	{
		// A null args[0] takes the normal layout in the level check below and then reaches
		// the null branch further down.
		UserMonster = args[0] as AppData.UserMonster;
		controller.CurrentMonster = UserMonster;
		// Reset before the optional second argument is read, so a true from a previous showing
		// does not carry over.
		IsInMission2 = false;
		AppData.UserOption userOption = _userOptionService.GetUserOption();
		ChartInfo.SetActive(userOption.IsShowChart);
		controller.IsShowEffort = userOption.IsShowChart;
		// Reload comes after the monster and the chart flag are set, so it draws with them.
		controller.Reload();
		if (UserMonster == null || UserMonster.Level != UserMonster.MaxLevel)
		{
			ConfirmText = GameDefine.STRENGTHEN_CONFIRM_NORMAL;
			IsMaxLevel = false;
			MainBoxTransform.sizeDelta = new Vector2(MainBoxTransform.rect.width, 840f);
		}
		else
		{
			ConfirmText = GameDefine.STRENGTHEN_CONFIRM_MAXLEVEL;
			IsMaxLevel = true;
			MainBoxTransform.sizeDelta = new Vector2(MainBoxTransform.rect.width, 540f);
		}
		if (args.Length > 1)
		{
			// bool.Parse throws unless args[1] prints as True or False.
			IsInMission2 = bool.Parse(args[1].ToString());
		}
		if (UserMonster != null)
		{
			monsterLimitController.InitContentOverLimit(UserMonster, false, true);
		}
		else
		{
			monsterLimitController.ResetText();
		}
	}

	public void MontserDetail()
	{
		// In mission 2 mode the detail click does nothing.
		if (!IsInMission2)
		{
			SceneManager.Instance.SwitchStateWithRef(ContextEnum.SCENE_MONSTER_DETAIL, UserMonster);
		}
	}

	public override void AfterShow()
	{
		base.AfterShow();
		// The badge is made fully visible once the dialog has finished showing.
		AlPhaBadge = 1f;
	}

	public override void BeforeHide()
	{
		base.BeforeHide();
	}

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

	private void UpdateAlPhaBadge(float val)
	{
		AlPhaBadge = val;
	}

	/// <summary>
	/// Loops by restarting itself: it fades in over 0.6s, waits 1.3s, fades out over 0.6s and
	/// restarts after 0.5s. Each cycle lasts 1.8s, and the next fade-in begins 0.1s before the
	/// fade-out ends. It runs until it is stopped.
	/// </summary>
	private IEnumerator AlphaExpire()
	{
		LeanTween.value(base.gameObject, 0f, 1f, 0.6f).setOnUpdate(UpdateAlPhaBadge);
		yield return new WaitForSeconds(1.3f);
		LeanTween.value(base.gameObject, 1f, 0f, 0.6f).setOnUpdate(UpdateAlPhaBadge);
		yield return new WaitForSeconds(0.5f);
		StartCoroutine("AlphaExpire");
	}
}
