/*
 * Drives the monster-box screen used to pick which monster learns a given skill jewel. PassParams
 * takes the jewel, loads the ids of monsters that cannot learn it and fetches the shared monster
 * box view model. BeforeShow initialises that box, installs a disable filter and hooks click
 * handlers, and BeforeHide clears part of that setup. Choosing an enabled monster saves the list
 * position and switches to the learn-skill scene with this controller as the reference. Choosing a
 * disabled monster shows an explanatory dialog instead.
 */
using System.Collections.Generic;
using AppData;
using UnityEngine;

[BasicView]
public class MonsterBoxLearnSkillController : SceneContext {
    public MonsterBoxViewModel mainController;
    private UserSkillJewel _userSkillJewel;
    [SerializeField] private UserMonster _userMonster;
    private UserSkillJewelService skillService = SF.Get<UserSkillJewelService>();
    private List<string> listDisable = new List<string>();
    
    public MonsterBoxLearnSkillController() {

    }

    public UserSkillJewel UserSkillJewel {
        get { return _userSkillJewel; }
        set {
            // Assigning the same instance again returns early, so no notification fires.
            if (_userSkillJewel == value)
                return;
            _userSkillJewel = value;
            NotifyProperty("UserSkillJewel", value);
        }
    }

    public UserMonster userMonster {
        get { return _userMonster; }
        set {
            _userMonster = value;
            NotifyProperty("userMonster", value);
        }
    }
    
    public override void PassParams(params object[] args)
    {
        base.PassParams(args);

        // Without arguments, the jewel and the disable list keep their earlier values.
        if (args != null && args.Length > 0)
        {
            UserSkillJewel = (UserSkillJewel)args[0];
            listDisable = skillService.GetListDisableMonster(UserSkillJewel.Id);
        }
        
        mainController = (MonsterBoxViewModel)SceneManager.Instance.GetRef(ContextEnum.SCENE_MONSTER_BOX, null, RefContextPositon.FORWARD);
        // Clears the saved list position and sets the scroll bar value to 1 on every entry into
        // this screen.
        mainController.CurPosListMonster = Vector2.zero;
        mainController.scrollBar.value = 1f;
    }

    public void OnBackToSkillJewelDetail() {
        SceneManager.Instance.SwitchState(ContextEnum.SCENE_SKILL_JEWEL_DETAIL,UserSkillJewel);
    }
    
    protected override FooterButtonType ActiveFooterButton {
        get { return FooterButtonType.MONSTER; }
    }
    
    public override void BeforeShow() {
        base.BeforeShow();
        mainController.Show();
        mainController.isSmallBox = false;
        mainController.Init(true);
        // A monster is disabled when its MonsterId is in the list from the skill service or when
        // it is a fusion material. OnClickDisableMonster tells these two cases apart when choosing
        // its dialog.
        mainController.AddDisableFilter(monsterIcon => listDisable.Contains(monsterIcon.UserMonster.MonsterId) || monsterIcon.UserMonster.MasterMonster.MonsterType == MonsterType.MATERIAL_FUSION);
        mainController.OnClickAction += OnClicMonster;
        mainController.OnClickDisableMonster += OnClickDisableMonster;
    }
    
    public override void BeforeHide()
    {
        base.BeforeHide();
        mainController.Hide();
        mainController.isCustomFilter = false;
        mainController.OnClickDisableMonster = null;
    }
    
    public override List<ContextEnum> HideModules() {
        return base.HideModules();
    }

    public void OnClicMonster(MonsterIconController monster) {
        userMonster = monster.UserMonster;
        // Stores the current list position in the shared box view model; PassParams resets it to
        // zero on the next entry.
        mainController.CurPosListMonster = mainController.ListPool.transform.localPosition;
        SceneManager.Instance.SwitchStateWithRef(ContextEnum.SCENE_LEARN_SKILL, SceneLearnSkillViewModel.LearnSkillState.SkillBox, this, monster.UserMonster, UserSkillJewel);
    }

    public void OnClickDisableMonster(MonsterIconController monster) {
        if (monster.UserMonster.MasterMonster.MonsterType == MonsterType.MATERIAL_FUSION)
        {
            SceneManager.Instance.ShowMessageDialog(GameDefine.BLOCK_MONSTER_MATERIAL, string.Empty, null);
        }
        else
        {
            SceneManager.Instance.ShowMessageDialog(GameDefine.MONSTER_CANT_LEARN_SKILL_TITLE, GameDefine.MONSTER_CANT_LEARN_SKILL_MES, null);
        }
    }
}
