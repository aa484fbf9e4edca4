/*
 * Shows the Monster-menu skill jewel box by driving the shared SkillBoxViewModel that sits behind
 * this scene in the stack. PassParams chooses between plain browsing and a learn-for-monster mode:
 * given a monster and a slot, only jewels returned by GetSkillJewelCanLearnByMonster stay enabled.
 * BeforeShow resets and initializes the shared box, applies that filter and subscribes to its
 * callbacks, and BeforeHide and AfterHide undo the sort subscription and the tap markers. A click
 * on a jewel passes rarity, lock and filter checks before the detail scene opens with the jewel,
 * the mode flag, the monster and the slot. ToggleLearnSkill swaps the learn buttons and recomputes
 * the tap and disabled state of every icon.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Foundation.Databinding.View;
using Foundation.Databinding;
using Foundation.Databinding.Model;

/// <summary>
/// SkillJewelBoxHolderController: Hiển thị Skill Jewel Box ở mục Monster.
/// </summary>
[BasicView]
public class SkillJewelBoxHolderController : SceneContext
{
    #region Variable

    public GameObject buttonLearnSkill;
    public GameObject buttonCancelLearnSkill;
    public GameObject coverButtonLearnSkill;

    public SkillBoxViewModel mainController;

    private AppData.UserSkillJewel _userSkillJewel;
    private AppData.UserMonster _userMonster;
    /// <summary>
    /// Holds the jewels the chosen monster may learn; it is emptied in normal browsing mode.
    /// </summary>
    public List<AppData.UserSkillJewel> listFilter = new List<AppData.UserSkillJewel>();
    
    private UserSkillJewelService skillService = SF.Get<UserSkillJewelService>();

    private bool isCustomFilter;

    #endregion

    #region Function

    public SkillJewelBoxHolderController()
    {
    }

    private int _skillSlot = 0;

    protected override void Awake()
    {
        base.Awake();
        FixSortingOrder(5);
    }

    public override void PassParams(params object[] args)
    {
        // Clears the NEW_SKILL_BOX preference once the box is opened.
        if (SF.Get<UserPreferenceService>().GetBool(GameDefine.NEW_SKILL_BOX, false))
        {
            SF.Get<UserPreferenceService>().SetBool(GameDefine.NEW_SKILL_BOX, false);
        }

        _userMonster = null;
        // Learn mode needs at least two arguments, args[0] a UserMonster and args[1] an int slot;
        // an argument of the wrong type makes the cast throw.
        if (args != null && args.Length > 1)
        {
            _userMonster = (AppData.UserMonster) args[0];
            _skillSlot = (int) args[1];
            isCustomFilter = true;
            listFilter = skillService.GetSkillJewelCanLearnByMonster(_userMonster.Id);
            // With this flag false, OnClickBack returns to the previous state instead of the
            // monster menu.
            isBackNormal = false;
        }
        else
        {
            isCustomFilter = false;
            listFilter.Clear();
            isBackNormal = true;
        }

        // The box is fetched again on every PassParams, and its scroll is reset to the top
        // (scrollbar value 1).
        mainController =
            (SkillBoxViewModel) SceneManager.Instance
                .GetRef(ContextEnum.SCENE_SKILL_JEWEL_BOX, this, RefContextPositon.BACK);
        mainController.CurPosSkillIcons = Vector2.zero;
        mainController.CurScrollBar.value = 1f;
    }

    protected override FooterButtonType ActiveFooterButton => FooterButtonType.MONSTER;

    public override void AfterHide()
    {
        base.AfterHide();
        foreach (var item in mainController.skillJewelListMain)
        {
            item.IsShowTap = false;
        }
    }

    public override void BeforeShow()
    {
        base.BeforeShow();
        // The shared box is reset to a full, non-small, unselected view before Init rebuilds it.
        mainController.isCustomFilter = false;
        mainController.Show();
        mainController.ClearSelectedSkillJewel();
        mainController.isSmallBox = false;
        mainController.Init();
        
        if (isCustomFilter)
        {
            // Registers a predicate on IsFavorite with the box's disable filter, but only in learn
            // mode.
            mainController.AddDisableFilter(
                (monsterIcon) => { return monsterIcon.UserSkillJewel.IsFavorite; });
        }

        mainController.OnClickActionFromSkillbox += OnClicSkillJewel;
        // Setting this to false runs OnSetLearnStatus, so the tap markers are cleared and, in
        // learn mode, the filter is applied again.
        ToggleLearnSkill = false;
        foreach (var item in mainController.skillJewelListMain)
        {
            // Favorite icons keep their current flags.
            if (!item.IsFavorite)
            {
                item.IsShowTap = false;
                item.IsDisable = false;
                item.IsSelected = false;
            }
        }

        try
        {
            if (isCustomFilter)
            {
                foreach (var skillListItem in mainController.skillJewelListMain)
                {
                    // In learn mode, any jewel that is not learnable or is locked is disabled.
                    // Errors in this pass are swallowed.
                    if (!listFilter.Contains(skillListItem.UserSkillJewel) || skillListItem.IsFavorite)
                    {
                        if (isCustomFilter)
                        {
                            skillListItem.IsDisable = true;
                        }
                    }
                }
            }
        }
        catch (Exception)
        {
        }

        mainController.onSortCallback += OnEmptySkill;
        // The immediate call syncs the cover over the learn button with the box's current
        // emptiness; later sorts update it through onSortCallback.
        OnEmptySkill(mainController.IsEmptySkill);
    }

    private void OnEmptySkill(bool isEmpty)
    {
        coverButtonLearnSkill.SetActive(isEmpty);
    }

    public override bool IsReadyShow => mainController != null && mainController.isInit;

    public override void BeforeHide()
    {
        base.BeforeHide();
        // Pairs with the subscription made in BeforeShow, so repeated visits don't stack handlers.
        mainController.onSortCallback -= OnEmptySkill;
        mainController.Hide();
    }

    public override List<ContextEnum> HideModules()
    {
        return base.HideModules();
    }

    public AppData.UserSkillJewel UserSkillJewel
    {
        get
        {
            return _userSkillJewel;
        }
        set
        {
            // The reference comparison skips the notification when the same instance is assigned
            // again.
            if ((object) _userSkillJewel == (object) value)
            {
                return;
            }
            _userSkillJewel = value;
            NotifyProperty("UserSkillJewel", value);
        }
    }

    public void OnClicSkillJewel(AppData.SkillJewelIconController skill)
    {
        mainController.CurPosSkillIcons = mainController.SkillIcons.transform.localPosition;

        // If the monster's skill at the slot is flagged IsMiss, only jewels of rarity 6 or higher
        // are accepted, e.g. a rarity-5 jewel gets the message.
        if (_userMonster != null && _skillSlot >= 0 && _skillSlot < _userMonster.ActiveSkillList.Count && _userMonster.MasterActiveSkills[_skillSlot].IsMiss &&
            skill.UserSkillJewel.RarityTypeInt < 6)
        {
            SceneManager.Instance.ShowMessageDialog(string.Empty, GameDefine.MESSAGE_SKILL_6_RARITY_ONLY);
        }
        else
        {
            // A locked jewel is refused only while learn mode is on.
            if (skill.IsFavorite && ToggleLearnSkill)
            {
                SceneManager.Instance.ShowMessageDialog(string.Empty, GameDefine.MESSAGE_SKILL_IS_LOCK);
            }
            else
            {
                // A jewel is refused when disabled, or when a monster is set and the jewel is not
                // in listFilter.
                if (skill.IsDisable || (!listFilter.Contains(skill.UserSkillJewel) && _userMonster != null))
                {
                    SceneManager.Instance.ShowMessageDialog(string.Empty, GameDefine.MESSAGE_SKILL_CANT_LEARN);
                }
                else
                {
                    // The argument order matches SkillJewelDetailViewModel.PassParams: jewel,
                    // overwrite flag, monster, slot.
                    SceneManager.Instance.SwitchStateWithRef(ContextEnum.SCENE_SKILL_JEWEL_DETAIL,
                        new object[] {skill.UserSkillJewel, isCustomFilter, _userMonster, _skillSlot});
                }
            }
        }
    }

    public void OnClickBack()
    {
        if (isBackNormal)
        {
            SceneManager.Instance.SwitchState(ContextEnum.SCENE_MONSTER_MENU);
        }
        else
        {
            SceneManager.Instance.SwitchBackState();
        }
    }

    private bool toggleLearnSkill = false;

    private void OnSetLearnStatus(bool isOn)
    {
        foreach (var skillListItem in mainController.skillJewelListMain)
        {
            skillListItem.IsShowTap = isOn;
            
            if (isOn)
            {
                // Outside learn-for-monster mode, learn mode disables locked jewels; in
                // learn-for-monster mode the filter below decides.
                if (skillListItem.IsFavorite && !isCustomFilter)
                {
                    skillListItem.IsDisable = true;
                }
                else
                {
                    skillListItem.IsDisable = false;
                }
            }
            else
            {
                skillListItem.IsDisable = false;
            }

            // The filter runs last, so in learn-for-monster mode it overrides the toggle, e.g. a
            // non-learnable jewel stays disabled even with learn mode off.
            if (!listFilter.Contains(skillListItem.UserSkillJewel) || skillListItem.IsFavorite)
            {
                if (isCustomFilter)
                {
                    skillListItem.IsDisable = true;
                }
            }
        }
    }

    public bool ToggleLearnSkill
    {
        get { return toggleLearnSkill; }
        set
        {
            toggleLearnSkill = value;
            buttonLearnSkill.SetActive(!value);
            buttonCancelLearnSkill.SetActive(value);
            OnSetLearnStatus(value);
        }
    }

    /// <summary>
    /// This is the UI entry point; the setter already swaps the buttons and updates the icons.
    /// </summary>
    public void OnToggleLearnSkill(bool isLearnSkill)
    {
        ToggleLearnSkill = isLearnSkill;
        buttonLearnSkill.SetActive(!isLearnSkill);
        buttonCancelLearnSkill.SetActive(isLearnSkill);
    }

    #endregion

    private bool isBackNormal = false;
}
