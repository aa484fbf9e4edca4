/*
 * Drives the team edit scene around the team carousel in EditTeamViewModel. On show, it checks a
 * push mission; while that mission is NEW or VIEWED, paging, reset and the footer are locked and
 * the flag goes to LockBtnBack. If user info changed while the scene was hidden, it also jumps to
 * the current team. On hide, it commits the carousel's team as current unless an edit or reset is
 * under way. A looping tween feeds LocalXValue between AfterShow and BeforeHide.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using Foundation.Databinding.View;
using Foundation.Databinding;
using AppData;
using UnityEngine.UI;


public class EditTeamMonster : SceneContext
{
	public EditTeamViewModel editTeamViewModel;


	/// <summary>
	/// Set by the user info listener and consumed on the next BeforeShow.
	/// </summary>
	bool isChangeCurrentTeam = false;
	/// <summary>
	/// True from the edit tap or the start of a reset until the next show or the end of that reset.
	/// While true, BeforeHide does not commit the team and a second reset is refused.
	/// </summary>
	bool isReSet = false;
	AppData.UserInfo userInrfo;

    bool _isPushMission = false;

    public bool IsPushMission
    {
        get
        {
            return _isPushMission;
        }
        set
        {
            _isPushMission = value;
            NotifyProperty("IsPushMission", value);
        }
    }

    public ScrollRectThreshold ScrollRectThreshold;


    public void OnClickEdit()
	{
		isReSet = true;
		// isReSet is raised so that a BeforeHide during this switch does not commit the team.
		SceneManager.Instance.SwitchStateWithRef(ContextEnum.SCENE_EDIT_TEAM_SELECT_MONSTER, editTeamViewModel.loopScrollView.CurrentTeam);

	}

	protected override FooterButtonType ActiveFooterButton
	{
		get
		{
			return FooterButtonType.MONSTER;
		}
	}
	protected override void Awake()
	{
		base.Awake();
		isChangeCurrentTeam = false;
		isReSet = false;
		RegisterListener<AppData.UserInfo>(OnChangeUserInfo);
	}

	public void OnChangeUserInfo(AppData.UserInfo change)
	{
		isChangeCurrentTeam = true;
		userInrfo = change;
	}

    public override void BeforeShow()
	{
        // Scrolling starts disabled and is turned back on only when no push mission is pending.
        ScrollRectThreshold.enabled = false;
        base.BeforeShow();
		isReSet = false;
        IsPushMission = false;
        if (VersionControl.IsApplyPushMissionV2)
        {
            AppData.UserMission mission1 = SF.Get<MissionService>().GetUserMissionActive(GameDefine.MISSION_VER2_5);

            if (mission1 != null && (mission1.StatusType == MissionStatusTypeEnum.NEW || mission1.StatusType == MissionStatusTypeEnum.VIEWED))
            {
                IsPushMission = true;
                ScrollRectThreshold.enabled = false;
            }
            else
                ScrollRectThreshold.enabled = true;
        }
        else
            ScrollRectThreshold.enabled = true;

        LockBtnBack(IsPushMission);
		LockFooter(IsPushMission);

		if (isChangeCurrentTeam)
		{
			// CurrentTeamId is a numeric string, and the carousel moves only when it names a
			// different team.
			int teamIdChange = int.Parse(userInrfo.CurrentTeamId);
			if (teamIdChange != editTeamViewModel.loopScrollView.CurrentTeam)
			{
				editTeamViewModel.loopScrollView.MoveTo(teamIdChange);
			}
			isChangeCurrentTeam = false;
		}
	}

	public override void BeforeHide()
	{
		base.BeforeHide();
        ScrollRectThreshold.enabled = false;
        if (!isReSet)
		{
			editTeamViewModel.SetCurrentTeam();
		}
		// Stops the pulse started in AfterShow; starting it by name is what lets this call stop
		// it.
		StopCoroutine("LocalXExpire");
	}


	public void ResetTeam()
	{
        if (IsPushMission || isReSet)
        {
            return;
        }
        StartCoroutine("ResetTeamAction");
	}


	/// <summary>
	/// Hides with a transition, resets the team, then shows again, with a frame between steps. Each
	/// transition runs only if the scene is showing when checked.
	/// </summary>
	IEnumerator ResetTeamAction()
	{
		isReSet = true;
		if (Status == ContextStatus.SHOW)
		{
			yield return StartCoroutine(HideTransition());
		}
		yield return null;
		editTeamViewModel.ResetUserTeamMonster();
		yield return null;
		if (Status == ContextStatus.SHOW)
		{
			yield return StartCoroutine(ShowTransition());
		}
		isReSet = false;
	}

	void LockFooter(bool _isLock)
	{
		// Footer buttons 0 to 5 are locked or unlocked together.
		SceneManager.Instance.MainMenuViewModel.FooterButtons[0].LockButton(_isLock, false, false);
		SceneManager.Instance.MainMenuViewModel.FooterButtons[1].LockButton(_isLock, false, false);
		SceneManager.Instance.MainMenuViewModel.FooterButtons[2].LockButton(_isLock, false, false);
		SceneManager.Instance.MainMenuViewModel.FooterButtons[3].LockButton(_isLock, false, false);
		SceneManager.Instance.MainMenuViewModel.FooterButtons[4].LockButton(_isLock, false, false);
		SceneManager.Instance.MainMenuViewModel.FooterButtons[5].LockButton(_isLock, false, false);
	}

	public void MoveRight()
	{
        if (IsPushMission)
        {
            return;
        }
        editTeamViewModel.loopScrollView.MoveRight();
	}

	public void MoveLeft()
	{
        if (IsPushMission)
        {
            return;
        }
        editTeamViewModel.loopScrollView.MoveLeft();
	}

    float _localXValue = 0;
    public float LocalXValue
    {
        get
        {
            return _localXValue;
        }
        set
        {
            _localXValue = value;
            NotifyProperty("LocalXValue", value);
        }
    }

    IEnumerator LocalXExpire()
    {
        // Tweens from 0 to 20 and back over one second, then restarts itself by name, so it runs
        // until it is stopped.
        LeanTween.value(gameObject, 0, 20, 0.5f).setOnUpdate(UpdateValue);
        yield return new WaitForSeconds(0.5f);
        LeanTween.value(gameObject, 20, 0, 0.5f).setOnUpdate(UpdateValue);
        yield return new WaitForSeconds(0.5f);
        StartCoroutine("LocalXExpire");
    }

    void UpdateValue(float val)
    {
        LocalXValue = val;
    }

    public override void AfterShow()
    {
        base.AfterShow();
        StartCoroutine("LocalXExpire");
    }
}
