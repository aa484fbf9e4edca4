/*
 * Shows the detail of one skill jewel. PassParams takes the jewel, an optional overwrite flag with
 * a monster and a slot, and an optional fifth flag that hides the learn button; it fills GetStars
 * with one entry per rarity level. Toggling the lock only changes the local IsFavorite, and
 * AfterHide saves it through the service if it differs from the jewel and clears the jewel's new
 * flag. The learn button either opens a monster picker or the learn-skill scene for a fixed
 * monster slot.
 */
using Foundation.Databinding.Components;
using Foundation.Databinding.Model;
using UnityEngine;
using Foundation.Databinding.View;
using Foundation.Databinding;

/// <summary>
/// SkillJewelDetailViewModel: Hiển thị Detail của một Skill Jewel.
/// </summary>
[BasicView]
public class SkillJewelDetailViewModel : SceneContext
{
    #region Variable

    private AppData.UserSkillJewel _userSkillJewel;

    /// <summary>
    /// Holds one element per star; only the count matters, since every element is 1.
    /// </summary>
    public ObservableCollection<int> GetStars = new ObservableCollection<int>();


    private AppData.UserMonster _userMonster;

    public GameObject BtnLearnSkill;

    public GameObject SkillEff;
    private UserSkillJewelService skillService = SF.Get<UserSkillJewelService>();

    /// <summary>
    /// A value of -1 means no target slot.
    /// </summary>
    private int _skillSlot = -1;

    private bool _isOverWriteSkill;
    #endregion

    #region Function

    public SkillJewelDetailViewModel()
    {
    }

    public override void PassParams(params object[] args)
    {
        base.PassParams(args);
        _skillSlot = -1;
        if (args != null && args.Length > 0)
        {
            // The setter clears GetStars before the loop below adds to it, so the stars don't pile
            // up across visits.
            UserSkillJewel = (AppData.UserSkillJewel) args[0];
            if (args.Length > 1)
            {
                // args[2] and args[3] are read only when this flag is true, as the box holder
                // passes all four arguments.
                _isOverWriteSkill = (bool) args[1];
                if (_isOverWriteSkill)
                {
                    _userMonster = (AppData.UserMonster) args[2];
                    _skillSlot = (int) args[3];
                }
            }

            //Neu skill tu monster khac sang.
            var isFromMonster = false;
            // The from-monster flag is read only when exactly five arguments are passed.
            if (args.Length == 5)
            {
                isFromMonster = (bool) args[4];
            }

            BtnLearnSkill.SetActive(!isFromMonster);
            // E.g. a RarityType whose value is 4 adds four entries.
            for (int i = 0; i < (int) UserSkillJewel.RarityType; ++i)
            {
                GetStars.Add(1);
            }

            IsFavorite = UserSkillJewel.IsFavorite;
        }
    }

    public AppData.UserSkillJewel UserSkillJewel
    {
        get
        {
            return _userSkillJewel;
        }
        set
        {
            GetStars.Clear();
            _userSkillJewel = value;
            IsFavorite = _userSkillJewel.IsFavorite;
            NotifyProperty("UserSkillJewel", value);
        }
    }

    protected override FooterButtonType ActiveFooterButton => FooterButtonType.MONSTER;

    private bool isFavorite;

    public bool IsFavorite
    {
        get
        {
            return isFavorite;
        }
        set
        {
            isFavorite = value;
            NotifyProperty("IsFavorite", isFavorite);
        }
    }

    public void OnClickLearnSkill()
    {
        // A locked jewel cannot be learned.
        if (!IsFavorite)
        {
            // Without an overwrite target a monster must be picked first; with one, the learn
            // scene gets the state, this context, the monster, the jewel and the slot.
            if (!_isOverWriteSkill)
            {
                SceneManager.Instance.SwitchStateWithRef(ContextEnum.SCENE_MONSTER_HOLDER_LEARN_SKILL,
                    new object[] {UserSkillJewel});
            }
            else
            {
                SceneManager.Instance.SwitchStateWithRef(ContextEnum.SCENE_LEARN_SKILL,
                    new object[]
                    {
                        SceneLearnSkillViewModel.LearnSkillState.SkillBox, this, _userMonster, UserSkillJewel, _skillSlot
                    });
            }
        }
        else
        {
            SceneManager.Instance.ShowMessageDialog(GameDefine.MESSAGE_SKILL_IS_LOCK, string.Empty);
        }
    }

    public override void BeforeHide()
    {
        base.BeforeHide();
        TweenMaterialManager.Instance.StopTweenByName(GameDefine.SKILL_ICON_EFFECT);
    }

    public override void BeforeShow()
    {
        base.BeforeShow();
        SkillEff.SetActive(true);
    }

    public override void AfterHide()
    {
        base.AfterHide();
        if (UserSkillJewel.IsNew)
        {
            skillService.UnlockNewSkillJewel(UserSkillJewel.Id);
        }

        // A pending lock change is saved only on hide, and only when it differs from the jewel's
        // stored value.
        if (isFavorite != UserSkillJewel.IsFavorite)
        {
            skillService.LockSKillJewel(UserSkillJewel.Id, isFavorite);
        }

        SkillEff.SetActive(false);
        // The reset keeps a later visit that passes no overwrite flag from reusing this one.
        _isOverWriteSkill = false;
    }

    public void OnClickLockSkill()
    {
        // Only the local flag changes here; AfterHide saves it.
        IsFavorite = !IsFavorite;
    }

    public void OnShowRoomClick()
    {
        // The battle scene gets the master jewel id, not the user jewel.
        SceneManager.Instance.SwitchStateWithRef(ContextEnum.SCENE_BATTLE_SIMPLE, new object[] {UserSkillJewel.MasterSkillJewel.Id});
    }

    #endregion
}
