/*
 * Shows a monster's active skills in a dialog and lets the player take one to the skill jewel
 * screen. PassParams fills listActiveSkill one item per frame and sets _isReadyShow, which
 * IsReadyShow reports, once the list is built. AfterShow then enables taps through IsReady after a
 * quarter second. A push mission can lock the skill button, and hiding stops the skill icon tween.
 */
using System.Collections.Generic;
using UnityEngine;
using Spine;
using Foundation.Databinding.View;
using Foundation.Databinding;
using Foundation.Databinding.Model;

using System.Collections;

public class DialogMonsterActiveSkillViewModel : DialogContext
{
    bool IsLoadAlreadyMonster = false;
    bool IsReady;

    MissionService missionService = SF.Get<MissionService>();

    public ObservableCollection<AppData.MasterSkill> listActiveSkill = new ObservableCollection<AppData.MasterSkill>();

    AppData.UserMonster _userMonster;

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

    bool isLockSkillBtn = false;
    public bool IsLockSkillBtn
    {
        get
        {
            return isLockSkillBtn;
        }
        set
        {
            isLockSkillBtn = value;
            NotifyProperty("IsLockSkillBtn", value);
        }
    }

    bool _isShowSkillBtn;
    public bool IsShowSkillBtn
    {
        get
        {
            return _isShowSkillBtn;
        }
        set
        {
            _isShowSkillBtn = value;
            NotifyProperty("IsShowSkillBtn", value);
        }
    }

    public override void PassParams(params object[] args)
    {
        // Both flags reset on every call, so a reused dialog is not ready until its new list is
        // built. Argument counts other than 2 or 3 leave IsReadyShow false.
        _isReadyShow = false;
        IsReady = false;
        // Three arguments are the monster, whether to show the skill button, and whether the list
        // is already filled. When it is already filled, the current list is kept and shown at
        // once.
        if (args != null && args.Length == 3)
        {
            UserMonster = (AppData.UserMonster)args[0];
            IsShowSkillBtn = (bool)args[1];
            IsLoadAlreadyMonster = (bool)args[2];
            if (!IsLoadAlreadyMonster)
            {
                StartCoroutine(CreateListSkill(UserMonster.MasterActiveSkills));
            }
            else
            {
                _isReadyShow = true;
            }
            CheckPushMission();
        }
        else if (args != null && args.Length == 2)
        {
            // Two arguments are the monster and a skill id, and the skills come from the awake
            // service. The skill button stays hidden and the push mission check is skipped.
            UserMonster = (AppData.UserMonster)args[0];
            int _skill_id = (int)args[1];
            IsShowSkillBtn = false;
            StartCoroutine(CreateListSkill(SF.Get<AwakeService>().ActiveSkill(UserMonster, _skill_id)));
        }
    }

    public bool _isReadyShow = false;

    public override bool IsReadyShow
    {
        get
        {
            return _isReadyShow;
        }
    }

    public override void AfterShow()
    {
        base.AfterShow();
        // Taps are ignored until GetReady runs, 0.25 seconds after the dialog is fully shown.
        Invoke("GetReady", 0.25f);
    }

    void GetReady()
    {
        IsReady = true;
    }

    void CheckPushMission()
    {
        AppData.UserMission mission1 = missionService.GetUserMission(GameDefine.MISSION_2);
        // The skill button stays locked while MISSION_2 exists and is not DONE.
        if (mission1 != null && mission1.StatusType != MissionStatusTypeEnum.DONE)
        {
            IsLockSkillBtn = true;
        }
        else
        {
            IsLockSkillBtn = false;
        }
    }

    IEnumerator CreateListSkill(List<AppData.MasterSkill> list)
    {
        if (list != null)
        {
            listActiveSkill.Clear();
            for (int i = 0; i < list.Count; i++)
            {
                listActiveSkill.Add(list[i]);
                // Yields after each item, so a long list is added across several frames instead of
                // in one.
                yield return null;
            }
        }
        // Also reached for a null list, which leaves the old items in place.
        _isReadyShow = true;
    }

    public void OnClickOK()
    {
        DialogCallBack((int)DIALOG_METHOD.BUTTON);
    }

    public void OnLearnSkill(BindingContext bindContext)
    {
        if (!IsReady)
        {
            return;
        }
        if (bindContext != null)
        {
            AppData.MasterSkill _masterSkill = (AppData.MasterSkill)bindContext.DataInstance;

            // Finds the tapped skill's index among the monster's active skills and defaults to 0
            // when it is absent. For example, with skills A, B and C, tapping C gives slot 2.
            int skillSlotLearn = 0;
            if(UserMonster != null && UserMonster.MasterActiveSkills != null)
            {
                for (int i = 0; i < UserMonster.MasterActiveSkills.Count; i++)
                {
                    if (_masterSkill != null && _masterSkill.Id == UserMonster.MasterActiveSkills[i].Id)
                    {
                        skillSlotLearn = i;
                        break;
                    }
                }
            }
            
            // Only a monster whose rental status is NONE can open the skill jewel screen.
            if (UserMonster != null && UserMonster.RentalStatusType == RentalStatusTypeEnum.NONE)
            {
                SceneManager.Instance.SwitchStateWithRef(ContextEnum.SCENE_SKILL_JEWEL_BOX_HOLDER, UserMonster, skillSlotLearn);
            }
        }
    }

    public void OnSkillHolder (GameObject dataHolder)
    {
    }

    public override void BeforeHide()
    {
        base.BeforeHide();
        TweenMaterialManager.Instance.StopTweenByName(GameDefine.SKILL_ICON_EFFECT);
    }
}
