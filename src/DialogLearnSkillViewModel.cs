/*
 * Scene where a monster learns a new skill, optionally replacing one of its current active skills.
 * PassParams builds MainSkillList from the active skills that are not IsMiss and copies it into
 * the bound SkillList. Checking a CheckRemoveSkill row swaps the new skill into that slot and
 * keeps the displaced skill in preSkill for undo. OnConfirmRemoveSkill maps the chosen slot back
 * to the full active-skill list, calls the skill jewel service and returns to the previous scene.
 * OnAddSkill numbers the row controls as they are added.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Foundation.Databinding.Model;
using System;
using Foundation.Databinding.View;
using AppData;

public class DialogLearnSkillViewModel : SceneContext
{
	
    /// <summary>
    /// Fetched from SceneManager in PassParams. OnConfirmRemoveSkill clears its IsResetSceneMonster
    /// flag.
    /// </summary>
    public SceneQuestRewardViewModel mainController;

    public GameObject CurSkillHolder;
    public GameObject NewSkillHolder;

    [SerializeField] private UserMonster _userMonster;
    [SerializeField] private MasterSkill _removeSkill;
    [SerializeField] private bool _isShowSkillDetail;
	
    #region Binding Property

    public UserMonster userMonster
    {
        get { return _userMonster; }
        set
        {
            _userMonster = value;
            NotifyProperty("userMonster", value);
        }
    }
    public MasterSkill RemoveSkill
    {
        get { return _removeSkill; }
        set
        {
            _removeSkill = value;
            NotifyProperty("RemoveSkill", value);
        }
    }

    public bool IsShowSkillDetail
    {
        get { return _isShowSkillDetail; }
        set
        {
            _isShowSkillDetail = value;
            NotifyProperty("IsShowSkillDetail", value);
        }
    }

    private const int MAIN_SKILL_INDEX = 10;

    [SerializeField]
    string _newSkillName = string.Empty;

    public string NewSkillName
    {
        get { return _newSkillName; }
        set
        {
            _newSkillName = value;
            NotifyProperty("NewSkillName", value);
        }
    }

    [SerializeField]
    string _skillName = string.Empty;

    public string SkillName
    {
        get { return _skillName; }
        set
        {
            _skillName = value;
            NotifyProperty("SkillName", value);
        }
    }

    [SerializeField]
    string _skillDes = string.Empty;

    public string SkillDes
    {
        get { return _skillDes; }
        set
        {
            _skillDes = value;
            NotifyProperty("SkillDes", value);
        }
    }

    public ObservableCollection<MasterSkill> SkillList = new ObservableCollection<MasterSkill>();
    public MasterSkill MonsterNewSkill = new MasterSkill();
    public UserSkillJewel JewelSkill = new UserSkillJewel();
    public ObservableCollection<MasterSkill> MainSkillList = new ObservableCollection<MasterSkill>();
    private CheckRemoveSkill preCheckBtn;
    /// <summary>
    /// Slot in SkillList holding the new skill. It is overwritten by the first checked row and then
    /// adjusted in OnConfirmRemoveSkill.
    /// </summary>
    public int index = MAIN_SKILL_INDEX;

	#endregion

    private MasterSkill preSkill = new MasterSkill();

    public override List<ContextEnum> HideModules()
    {
        return new List<ContextEnum> { ContextEnum.MODULE_HEADER, ContextEnum.MODULE_FOOTER };
    }

    protected override FooterButtonType ActiveFooterButton
    {
        get { return FooterButtonType.MONSTER; }
    }

    public override void PassParams(params object[] args)
    {
        base.PassParams(args);

        // Resets the shared static counter so OnAddSkill numbers the rows of this showing from 0.
        totalIndex = 0;

        mainController = (SceneQuestRewardViewModel)SceneManager.Instance.GetRef(ContextEnum.SCENE_QUEST_REWARD);

        MainSkillList.Clear();

        // args[0] must be a UserMonster and args[1] a MasterSkill. A wrong type becomes null and
        // the next member access throws.
        userMonster = args[0] as UserMonster;
        userMonster.RefreshActiveSkills();
        foreach (var skillTmp in userMonster.MasterActiveSkills)
        {
            // Missing skills are dropped, so positions in MainSkillList can be smaller than
            // positions in MasterActiveSkills. OnConfirmRemoveSkill corrects for this.
            if (!skillTmp.IsMiss) MainSkillList.Add(skillTmp);
        }
        MonsterNewSkill = args[1] as MasterSkill;
        NewSkillName = MonsterNewSkill.Title;
        SkillName = MonsterNewSkill.Title;
        SkillDes = MonsterNewSkill.Description;

        SkillList.Clear();

        foreach (var skill in MainSkillList)
        {
            SkillList.Add(skill);
        }


        IsShowSkillDetail = false;
        // Clears the selection, so a confirm without any checked row takes the
        // learn-without-replacing path.
        RemoveSkill = null;
        preCheckBtn = null;
        preSkill = null;
    }

    public override void BeforeShow()
    {
        base.BeforeShow();
    }

    public void OnShowSkillDetail()
    {
        IsShowSkillDetail = !IsShowSkillDetail;
    }

    public void OnShowInfoClick(BindingContext data)
    {
        MasterSkill skill = data.DataInstance as MasterSkill;
        SkillName = skill.Title;
        SkillDes = skill.Description;
        IsShowSkillDetail = !IsShowSkillDetail;
    }

    public void OnMainSkillClick()
    {
        SkillName = MonsterNewSkill.Title;
        SkillDes = MonsterNewSkill.Description;
        IsShowSkillDetail = !IsShowSkillDetail;
    }

    public void CheckSkillToRemove(CheckRemoveSkill control)
    {
        StartCoroutine(DelayCheckSkillToRemove(control));
    }

    /// <summary>
    /// Keeps three cases: no selection yet (select this row), the same row again (undo), or a
    /// different row (restore the old slot, then select the new one). Each change raises SkillList
    /// and then waits one frame before setting IsChecked on the child at index under
    /// CurSkillHolder, so the refreshed list can rebuild its rows first.
    /// </summary>
    IEnumerator DelayCheckSkillToRemove(CheckRemoveSkill control)
    {
        if (preCheckBtn == null)
        {
            preCheckBtn = control;
            preCheckBtn.IsChecked = true;
            RemoveSkill = control.data.DataInstance as MasterSkill;
            index = control.index;
            // Saves the displaced skill so a later uncheck or a different selection can put it
            // back.
            preSkill = SkillList[index];
            SkillList[index] = MonsterNewSkill;
            NotifyProperty("SkillList", SkillList);
            yield return null;
            CurSkillHolder.transform.GetChild(index).GetComponentInChildren<CheckRemoveSkill>().IsChecked = true;
        }
        else if (preCheckBtn == control)
        {
            preCheckBtn.IsChecked = false;
            preCheckBtn = null;
            RemoveSkill = null;
            // Undo puts the saved skill back into the same slot that was replaced.
            SkillList[index] = preSkill;
            NotifyProperty("SkillList", SkillList);
            yield return null;
            preSkill = null;
            CurSkillHolder.transform.GetChild(index).GetComponentInChildren<CheckRemoveSkill>().IsChecked = false;
        }
        else if (preCheckBtn != control)
        {
            RemoveSkill = control.data.DataInstance as MasterSkill;
            preCheckBtn.IsChecked = false;
            preCheckBtn = control;
            preCheckBtn.IsChecked = true;
            for (int i = 0; i < SkillList.Count; i++)
            {
                // Puts the old slot back before index moves to the newly chosen row.
                SkillList[index] = preSkill;
                CurSkillHolder.transform.GetChild(index).GetComponentInChildren<CheckRemoveSkill>().IsChecked = false;
                index = control.index;
                preSkill = SkillList[index];
                SkillList[index] = MonsterNewSkill;
                NotifyProperty("SkillList", SkillList);
                yield return null;
                CurSkillHolder.transform.GetChild(index).GetComponentInChildren<CheckRemoveSkill>().IsChecked = true;
            }
        }
    }

    public void OnConfirmRemoveSkill()
    {
        // Cleared before either service path runs.
        mainController.IsResetSceneMonster = false;
        var SkillJewelSrv = SF.Get<UserSkillJewelService>();
        if (RemoveSkill == null)
        {
            // Slot -1 means the new skill is learned without replacing one. An
            // ERROR_CODE_DATA_INVALID failure is still processed as a level-up, with the current
            // monster set as the result's monster.
            UserSkillJewelService.SkillJewelResult result = SkillJewelSrv.LearnSkill(userMonster.Id, MonsterNewSkill.Id, -1);
            if (result.result == BusinessResult.FAIL && result.errorCode == BusinessResult.ERROR_CODE_DATA_INVALID)
            {
                result.NewMonster = userMonster;
                SkillJewelSrv.ProcessLearnSkill(result, LearnSkillAction.LearnSkillEnum.LEVEL_UP);
            }
        }
        else
        {
            preCheckBtn.IsChecked = false;
            // Converts index from MainSkillList, which excludes missing skills, to a position in
            // MasterActiveSkills. Example: with active skills [A, missing, B] and B chosen at
            // index 1, the walk passes A, then counts the missing one to make index 2, then stops
            // at B. The service then receives the 1-based slot 3.
            int MainSkillIndex = index;
            foreach (MasterSkill masterSkillTmp in userMonster.MasterActiveSkills)
            {
                if (masterSkillTmp.Id == MainSkillList[MainSkillIndex].Id)
                {
                    break;
                }
                else
                {
                    if (masterSkillTmp.IsMiss) index++;
                }
            }
            UserSkillJewelService.SkillJewelResult SkillResult = SkillJewelSrv.LearnSkillAfterBattle(userMonster, MonsterNewSkill.Id, (index + 1));
            if (SkillResult.result == BusinessResult.FAIL)
            {
                Debug.LogError(SkillResult.errorMessage);
            }
            else
            {
                SkillJewelSrv.ProcessLearnSkill(SkillResult, LearnSkillAction.LearnSkillEnum.LEVEL_UP);
            }
        }
        // Returns to the previous scene whatever the outcome, including after a logged failure.
        SceneManager.Instance.SwitchBackState();
    }// Chắc chắn xóa skill

    /// <summary>
    /// Static, so it is shared by all instances. Each row control added increments it by one.
    /// </summary>
    public static int totalIndex = 0;
    public void OnAddSkill()
    {
        // Assigns the current counter to the CheckRemoveSkill of a NewSkillHolder child. Once the
        // holder has at least SkillList.Count children, it picks the child offset by
        // SkillList.Count: with 4 skills and a counter of 0, that is child 4.
        if (NewSkillHolder.transform.childCount < SkillList.Count)
        {
            NewSkillHolder.transform.GetChild(totalIndex).GetComponentInChildren<CheckRemoveSkill>().index = totalIndex;
        }
        else
        {
            NewSkillHolder.transform.GetChild(totalIndex + SkillList.Count).GetComponentInChildren<CheckRemoveSkill>().index = totalIndex;
        }
        totalIndex++;
    }
}
