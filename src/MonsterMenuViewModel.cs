/*
 * Drives the monster menu scene and gates its entries behind missions. Each BeforeShow reads the
 * new-skill-box preference and enables rebirth unless the mission service is locked. It then runs
 * CheckPushMission, or CheckPushMissionNew when VersionControl.IsApplyPushMissionV2 is set, and
 * finally CheckNewAwakeMonster. These checks toggle highlight lists, blocker objects, scrolling
 * and footer buttons, may open the mission start dialog, and keep the last mission and popup
 * titles in fields. AfterShow offers the monster box mission only if no dialog was opened,
 * AfterHide hides highlights using the stored mission, and the block click handlers format the
 * stored titles into messages.
 */
using Foundation.Databinding;
using System;
using System.Collections;
using System.Collections.Generic;
using AppData;
using UnityEngine;
using UnityEngine.UI;

public class MonsterMenuViewModel : SceneContext
{
    public List<GameObject> Menus;
	public List<GameObject> MissionNo2;
    public List<GameObject> MissionNo5;
    public List<GameObject> MissionNo12;
    public ScrollRectThreshold scrollRect;
    public GameObject BlockFusion;
	public GameObject BlockEditTeam;
    /// <summary>
    /// Set by the push-mission checks when they open the start dialog and read by AfterShow, so one
    /// visit never opens two mission dialogs.
    /// </summary>
    private bool isShowPopup = false;
    private bool _isShowLockEditTeam = false;
    private bool _isShowLockEvolution = false;
    private bool _isEnableRebirth;
    /// <summary>
    /// Fetched once when the object is constructed and reused by every check.
    /// </summary>
    private MissionService missionService = SF.Get<MissionService>();

    [SerializeField]
    private bool _isShowNewSkillBox = false;

    /// <summary>
    /// Holds the mission last loaded by CheckPushMission or CheckPushMissionNew; CheckBlockFusion
    /// and AfterHide read it, so they see whichever mission was read most recently, including null.
    /// </summary>
    private AppData.UserMission mission;

    /// <summary>
    /// These popup start titles are filled by the checks and formatted into the block dialogs; each
    /// stays empty until its check fills it.
    /// </summary>
    private string Mission_5_name = string.Empty;
    private string Mission_12_name = string.Empty;
    private string Mission_13_Name = string.Empty;

    public bool IsShowLockEditTeam
    {
        get
        {
            return _isShowLockEditTeam;
        }

        set
        {
            _isShowLockEditTeam = value;
            NotifyProperty("IsShowLockEditTeam", value);
        }
    }

    public bool IsShowLockEvolution
    {
        get
        {
            return _isShowLockEvolution;
        }

        set
        {
            _isShowLockEvolution = value;
            NotifyProperty("IsShowLockEvolution", value);
        }
    }

    public bool IsEnableRebirth
    {
        get
        {
            return _isEnableRebirth;
        }

        set
        {
            _isEnableRebirth = value;
            NotifyProperty("IsEnableRebirth", value);
        }
    }

    public bool IsShowNewSkillBox
    {
        get
        {
            return _isShowNewSkillBox;
        }

        set
        {
            // The early return skips the notification when the value is unchanged; the other flag
            // setters notify on every assignment.
            if (_isShowNewSkillBox == value)
            {
                return;
            }

            _isShowNewSkillBox = value;
            NotifyProperty("IsShowNewSkillBox", value);
        }
    }

    public void OnSwitchSceneStrengthen()
    {
        SceneManager.Instance.SwitchStateWithRef(ContextEnum.SCENE_STRENGTHEN);
    }

    protected override FooterButtonType ActiveFooterButton
    {
        get
        {
            return FooterButtonType.MONSTER;
        }
    }

    /// <summary>
    /// Used when IsApplyPushMissionV2 is off. Both lock flags and isShowPopup are reset first, then
    /// the state of MISSION_2 decides between showing its highlights and hiding the fusion blocker.
    /// </summary>
    public void CheckPushMission()
    {
        IsShowLockEvolution = false;
        IsShowLockEditTeam = false;
        isShowPopup = false;
        mission = missionService.GetUserMission(GameDefine.MISSION_2);
        if (mission != null)
        {
            // A NEW or VIEWED mission locks every footer button, disables scrolling and opens the
            // start dialog. Any other status, or no mission at all, re-enables scrolling and hides
            // the highlights and the fusion blocker.
            if (mission.StatusType == MissionStatusTypeEnum.NEW || mission.StatusType == MissionStatusTypeEnum.VIEWED)
            {
                SetActiveListObject(MissionNo2, true);
                scrollRect.enabled = false;
                foreach (FooterButton footerButton in SceneManager.Instance.MainMenuViewModel.FooterButtons)
                {
                    footerButton.LockButton(true);
                }
                SceneManager.Instance.MainMenuViewModel.FooterButtons[1].ShowArrow(false);
                CommonLogicManager.Instance.ShowNextMission = true;
                isShowPopup = true;
                SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_START_MISSION, null, mission.MasterMission);
            }
            else
            {
                SetActiveListObject(MissionNo2, false);
                BlockFusion.SetActive(false);
                scrollRect.enabled = true;
            }
        }
        else
        {
            SetActiveListObject(MissionNo2, false);
            BlockFusion.SetActive(false);
            scrollRect.enabled = true;
        }
    }

    public void CheckPushMissionNew()
    {
        isShowPopup = false;

        // MISSION_VER2_13 is read here only to keep its start title for the rebirth blocker;
        // mission is overwritten right after with the mission id held by the MyPage scene.
        mission = missionService.GetUserMission(GameDefine.MISSION_VER2_13);
        if (mission != null && mission.StatusType != MissionStatusTypeEnum.DONE)
        {
            Mission_13_Name = mission.MasterMission.PopupStartTitle;
        }

        // The cast needs the reference stored for SCENE_MYPAGE to be a MypageViewModel.
        MypageViewModel mypageViewModel = (MypageViewModel)SceneManager.Instance.GetRef(ContextEnum.SCENE_MYPAGE);
        mission = missionService.GetUserMission(mypageViewModel.MissionId);
        if (mission != null && mission.StatusType != MissionStatusTypeEnum.DONE)
        {
            // Missions 2, 10 and 13 share the MissionNo2 highlights, while 5 and 12 have their
            // own. These five also lock the footer and open the start dialog below; any other
            // unfinished mission shows neither a highlight nor a dialog.
            if (mission.Id == GameDefine.MISSION_VER2_2 || mission.Id == GameDefine.MISSION_VER2_10 || mission.Id == GameDefine.MISSION_VER2_13)
            {
                SetActiveListObject(MissionNo2, true);
                scrollRect.enabled = false;
            }
            else if (mission.Id == GameDefine.MISSION_VER2_5)
            {
                SetActiveListObject(MissionNo5, true);
                scrollRect.enabled = false;
            }
            else if (mission.Id == GameDefine.MISSION_VER2_12)
            {
                SetActiveListObject(MissionNo12, true);
                scrollRect.enabled = false;
            }
            if (mission.Id == GameDefine.MISSION_VER2_2 || mission.Id == GameDefine.MISSION_VER2_5 || mission.Id == GameDefine.MISSION_VER2_10 || mission.Id == GameDefine.MISSION_VER2_12 || mission.Id == GameDefine.MISSION_VER2_13)
            {
                foreach (FooterButton footerButton in SceneManager.Instance.MainMenuViewModel.FooterButtons)
                {
                    footerButton.LockButton(true);
                }
                SceneManager.Instance.MainMenuViewModel.FooterButtons[1].ShowArrow(false);
                CommonLogicManager.Instance.ShowNextMission = true;
                isShowPopup = true;
                SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_START_MISSION, null, mission.MasterMission);
            }
        }
        // Runs on every visit, so the blockers follow the current mission state.
        CheckBlockEditTeam();
        CheckBlockFusion();
    }

    /// <summary>
    /// The fusion blocker is on while MISSION_VER2_11 is unfinished, and then the lock flag is also
    /// set with MISSION_VER2_12's title. If 11 is done but the stored mission is 13, the blocker is
    /// on without the flag, so OnBlockEvolutionBoxClick shows nothing.
    /// </summary>
    public void CheckBlockFusion()
    {
        IsShowLockEvolution = false;
        AppData.UserMission missionTemp = missionService.GetUserMission(GameDefine.MISSION_VER2_11);
        if (missionTemp != null && missionTemp.StatusType != MissionStatusTypeEnum.DONE)
        {
            // The master mission is used only for its popup title; a null result leaves the
            // earlier title in place.
            AppData.MasterMission masterMissionTemp = missionService.FindById(GameDefine.MISSION_VER2_12);
            if (masterMissionTemp != null) {
                Mission_12_name = masterMissionTemp.PopupStartTitle;
            }
            BlockFusion.SetActive(true);
            IsShowLockEvolution = true;
        } 
        else if (mission != null && mission.Id == GameDefine.MISSION_VER2_13)
        {
            BlockFusion.SetActive(true);
        }
        else
        {
            BlockFusion.SetActive(false);
        }
    }

    /// <summary>
    /// The title of MISSION_VER2_5 is kept for OnBlockEditTeamClick.
    /// </summary>
    public void CheckBlockEditTeam()
    {
        // BlockEditTeam is switched on while MISSION_VER2_4 is incomplete and off otherwise.
        IsShowLockEditTeam = false;
        AppData.UserMission missionTemp = missionService.GetUserMission(GameDefine.MISSION_VER2_4);
        if (missionTemp != null && missionTemp.StatusType != MissionStatusTypeEnum.DONE)
        {
            AppData.MasterMission masterMissionTemp = missionService.FindById(GameDefine.MISSION_VER2_5);
            if (masterMissionTemp != null)
            {
                Mission_5_name = masterMissionTemp.PopupStartTitle;
            }
            BlockEditTeam.SetActive(true);
            IsShowLockEditTeam = true;
        }
        else
        {
            BlockEditTeam.SetActive(false);
        }
    }

    public override void BeforeShow()
    {
        base.BeforeShow();
        IsShowNewSkillBox = SF.Get<UserPreferenceService>().GetBool(GameDefine.NEW_SKILL_BOX);
        // Scrolling is turned back on at every show before the mission checks, which may turn it
        // off again.
        scrollRect.enabled = true;
        IsEnableRebirth = !missionService.IsLock;
        if (!VersionControl.IsApplyPushMissionV2)
        {
            CheckPushMission();
        } else
        {
            CheckPushMissionNew();
        }
        CheckNewAwakeMonster();
    }

    public override void AfterShow()
    {
        base.AfterShow();

        if (!isShowPopup)
        {
            // The flag is cleared before the dialog opens, so later visits skip this dialog until
            // the flag is set to true again.
            AppData.MasterMission missionMasterForMonsterBox = missionService.CheckPushMission(SceneTypeEnum.MENU_MONSTER);
            if (missionMasterForMonsterBox != null && CommonLogicManager.Instance.ShowNextMissionMonsterBox)
            {
                CommonLogicManager.Instance.ShowNextMissionMonsterBox = false;
                SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_START_MISSION, null, missionMasterForMonsterBox);
            }
        }
    }
    
	public void OnRentalClick()
	{
		SceneManager.Instance.SwitchStateWithRef(ContextEnum.SCENE_MONSTER_RENTAL, true);
	}

    protected override void Awake()
    {
        base.Awake();
        StartCoroutine(DelayShowMenuItem());
    }

    /// <summary>
    /// Menu entries are switched on one per frame. The first is activated as soon as the coroutine
    /// starts, and each yield holds the next one back until the following frame.
    /// </summary>
    IEnumerator DelayShowMenuItem()
    {
        foreach (var item in this.Menus)
        {
            item.SetActive(true);
            yield return null;
        }
    }

    /// <summary>
    /// Uses the mission from the last check to hide the highlight list that was shown. With no
    /// stored mission, only the fusion blocker is hidden.
    /// </summary>
    public override void AfterHide()
    {
        base.AfterHide();
        if (mission != null)
        {
            IsShowLockEditTeam = false;
            IsShowLockEvolution = false;
            if (mission.Id == GameDefine.MISSION_VER2_2 || mission.Id == GameDefine.MISSION_VER2_10 || mission.Id == GameDefine.MISSION_VER2_13)
            {
                SetActiveListObject(MissionNo2, false);
            }
            else if (mission.Id == GameDefine.MISSION_VER2_5)
            {
                SetActiveListObject(MissionNo5, false);
            }
            else if (mission.Id == GameDefine.MISSION_VER2_12)
            {
                SetActiveListObject(MissionNo12, false);
            }
        }
        else
        {
            BlockFusion.SetActive(false);
        }
    }

    /// <summary>
    /// Null entries are skipped, so unassigned or destroyed objects do not stop the loop.
    /// </summary>
    public void SetActiveListObject(List<GameObject> listObject, bool isActive)
    {
        foreach(var item in listObject)
        {
            if (item != null)
            {
                item.SetActive(isActive);
            }
        }
    }

    /// <summary>
    /// The dialog opens only while the lock flag is set, and its message uses Mission_5_name, which
    /// CheckBlockEditTeam filled.
    /// </summary>
    public void OnBlockEditTeamClick()
    {
        if (IsShowLockEditTeam)
        {
            SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_MESSAGE_PUSH_MISSION, null, GameDefine.BLOCK_EDIT_TEAM_TITLE, String.Format(GameDefine.BLOCK_EDIT_TEAM_MSG, Mission_5_name), SF.Get<MissionService>().FindById(GameDefine.MISSION_VER2_5));
        }
    }

    public void OnBlockEvolutionBoxClick()
    {
        if (IsShowLockEvolution)
        {
            // This message reuses BLOCK_EDIT_TEAM_MSG, filled with the MISSION_VER2_12 title kept
            // by CheckBlockFusion.
            SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_MESSAGE_PUSH_MISSION, null, GameDefine.BLOCK_EVOLUTION_BOX_TITLE, String.Format(GameDefine.BLOCK_EDIT_TEAM_MSG, Mission_12_name), SF.Get<MissionService>().FindById(GameDefine.MISSION_VER2_12));
        }
    }

    /// <summary>
    /// Unlike the other block handlers, this one checks no flag and always opens the dialog;
    /// Mission_13_Name is filled only by CheckPushMissionNew.
    /// </summary>
    public void OnBlockRebirthClick()
    {
        SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_MESSAGE_PUSH_MISSION, null, GameDefine.BLOCK_REBIRTH_TITLE, String.Format(GameDefine.BLOCK_EDIT_TEAM_MSG, Mission_13_Name), SF.Get<MissionService>().FindById(GameDefine.MISSION_VER2_13));
    }


    #region awake monster
    public GameObject BlockAwake;
    public GameObject NewMonsterAwake;

    public string Mission13TitleAwake;

    public void OnClickAwakeMonster()
    {
        SceneManager.Instance.SwitchState(ContextEnum.SCENE_AWAKE, AwakeType.RARE_GACHA);
    }

    public void OnClickBlockAwakeMonster() {
        SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_MESSAGE_PUSH_MISSION, null, GameDefine.BLOCK_AWAKE_TITLE, String.Format(GameDefine.BLOCK_EDIT_TEAM_MSG, Mission13TitleAwake), SF.Get<MissionService>().FindById(GameDefine.MISSION_VER2_13));
    }

    /// <summary>
    /// The new-awake marker follows AwakeService, while the awake blocker and its title follow
    /// whether MISSION_VER2_13 is unfinished.
    /// </summary>
    public void CheckNewAwakeMonster() {
        NewMonsterAwake.SetActive(SF.Get<AwakeService>().CheckNewAwakeMonsterAll());
        // This local mission shadows the field, so the stored mission used by AfterHide and
        // CheckBlockFusion stays unchanged.
        var mission = missionService.GetUserMission (GameDefine.MISSION_VER2_13);
        if (mission != null && mission.StatusType != MissionStatusTypeEnum.DONE) {
            Mission13TitleAwake = mission.MasterMission.PopupStartTitle;
            BlockAwake.SetActive (true);
        } else {
            BlockAwake.SetActive (false);
        }
    }
    #endregion
}
