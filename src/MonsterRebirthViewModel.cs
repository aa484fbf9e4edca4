/*
 * Lets the player pick a monster to rebirth, reusing the monster box scene found behind this one
 * as its list. ResetInfo fills that box's custom filter with monsters that can be reborn and are
 * not rented. It greys out rented-out and fusion-material monsters and hooks selection to move to
 * the rebirth info scene. PassParams must run before BeforeShow, because it fetches the box that
 * ResetInfo and BeforeHide use. It also opens help, tutorial and mission dialogs as needed.
 */
using System.Collections.Generic;
using UnityEngine;
using Foundation.Databinding.Model;
using AppData;

using BriteLix;

public class MonsterRebirthViewModel : SceneContext
{
    #region Viewmodel
    MonsterService monsterService = SF.Get<MonsterService>();
    UserPreferenceService preferenceService = SF.Get<UserPreferenceService>();
    CustomTutorialService cutomTutorialService = SF.Get<CustomTutorialService>();
    MissionService missionService = SF.Get<MissionService>();

    [SerializeField] AppData.UserMonster _userMonster;

    public AppData.UserMonster userMonster
    {
        get { return _userMonster; }
        set
        {
            _userMonster = value;
            NotifyProperty("userMonster", value);
        }
    }
    #endregion Viewmodel

    public ObservableCollection<MonsterIconController> RebirthMonster = new ObservableCollection<MonsterIconController>();

    public MonsterBoxViewModel mainController = null;

    /// <summary>
    /// Showing waits until the shared monster box exists and has finished initialising.
    /// </summary>
    public override bool IsReadyShow
    {
        get
        {
            return mainController != null && mainController.isInit;
        }
    }

    protected override FooterButtonType ActiveFooterButton
    {
        get
        {
            return FooterButtonType.MONSTER;
        }
    }

    public override void BeforeLoad()
    {
        base.BeforeLoad();
    }

    public override void BeforeShow()
    {
        base.BeforeShow();
        ResetInfo();
    }

    public void OnClickBack()
    {
        // When the previous scene is the rebirth info scene, or there is none, back goes to the
        // monster menu instead, so the player does not bounce into info again.
        BriteLix.SceneState state = SceneManager.Instance.GetLastState();
        if(state != null && state.ContextEnum != ContextEnum.SCENE_REBIRTH_INFO)
        {
            SceneManager.Instance.SwitchBackState();
        }
        else
        {
            SceneManager.Instance.SwitchState(ContextEnum.SCENE_MONSTER_MENU);
        }
    }

    public override void PassParams(params object[] args)
    {
        base.PassParams(args);
        // The help handler is removed before being added; the back handler is added with += on
        // every PassParams and never removed in this class.
        this.OnBtnHelpClick -= OnClickHelpButton;
        this.OnBtnHelpClick += OnClickHelpButton;
        this.OnBtnBackClick += OnClickBack;
        // Takes the monster box scene positioned behind this context. The list scroll position is
        // reset to the top each time parameters are passed.
        mainController = (MonsterBoxViewModel)SceneManager.Instance.GetRef(ContextEnum.SCENE_MONSTER_BOX, this, RefContextPositon.BACK);
        mainController.CurPosListMonster = Vector2.zero;
        mainController.scrollBar.value = 1;
        // The help page opens automatically while the HELP_BOX_REBIRTH preference is unset; it
        // defaults to false.
        if (!preferenceService.GetBool(GameDefine.HELP_BOX_REBIRTH, false))
        {
            OnClickHelpButton();
        }
        MasterCustomTutorial tutorial = cutomTutorialService.GetCustomTutorial(CustomTutorialType.MONSTER_REBIRTH);
        if (tutorial != null)
        {
            bool isAlreadyLoad = false;
            SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_CUSTOM_TUTORIAL, null, tutorial, isAlreadyLoad);
        }
        // The mission dialog appears only when the shared flag is set and a mission exists for the
        // rebirth scene. The flag is cleared once shown.
        if (CommonLogicManager.Instance.ShowNextMissionRebirth)
        {
            MasterMission mission = missionService.CheckPushMission(SceneTypeEnum.MONSTER_REBIRTH);
            if (mission != null)
            {
                CommonLogicManager.Instance.ShowNextMissionRebirth = false;
                SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_START_MISSION, null, mission);
            }
        }
    }

    public void OnClickHelpButton()
    {
        // The help page address is built from the server base URL, the rebirth help id and the
        // shared web query parameters.
        string url = string.Format("{0}/web/page?id={1}&{2}", SettingHelper.SERVER_URL, GameDefine.HELP_REBIRTH, SettingHelper.WebParam());

        SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_WEB_VIEW, null, HelpViewModel.WebStaticType.HelpRebirth, url);
    }

    public override void BeforeHide()
    {
        base.BeforeHide();
        // Hides the borrowed box and switches off its custom filter, so its own scene shows the
        // normal list again.
        mainController.Hide();
        mainController.isCustomFilter = false;
    }
    
    public void ResetInfo()
    {
        // Rebuilds the filter list on every show from the service list in the box's current sort
        // order.
        mainController.isCustomFilter = true;
        mainController.CustomFilterList.Clear();
        List<AppData.UserMonster> list = monsterService.GetList(mainController.preSortType, null);
        foreach (AppData.UserMonster monster in list)
        {
            if (monster.CanRebirth && monster.RentalStatusType != RentalStatusTypeEnum.RENTAL)
            {
                mainController.CustomFilterList.Add(monster);
            }
        }
        mainController.Show();
        mainController.isSmallBox = false;
        mainController.Init(true);
        // Monsters matching this predicate are shown but disabled; taps on them go to
        // OnSelectMonsterDisable.
        mainController.AddDisableFilter(delegate (MonsterIconController monsterIcon)
        {
            return monsterIcon.UserMonster.RentalStatusType == RentalStatusTypeEnum.BE_RENTAL
                || monsterIcon.UserMonster.MasterMonster.MonsterType == MonsterType.MATERIAL_FUSION;
        });
        mainController.OnClickAction += OnSelectedMonsterRebirth;
        mainController.OnClickDisableMonster += OnSelectMonsterDisable;
    }

    public void OnSelectedMonsterRebirth(MonsterIconController userMonsterIcon)
    {
        // Saves the list's current scroll position in CurPosListMonster before switching to the
        // info scene; PassParams resets it to zero.
        mainController.CurPosListMonster = mainController.ListPool.transform.localPosition;
        userMonster = userMonsterIcon.UserMonster;
        SceneManager.Instance.SwitchStateWithRef(ContextEnum.SCENE_REBIRTH_INFO);
    }

    public void OnSelectMonsterDisable(MonsterIconController userMonsterIcon)
    {
        // Only fusion-material monsters get a message; other disabled monsters ignore the tap.
        if (userMonsterIcon.UserMonster.MasterMonster.MonsterType == MonsterType.MATERIAL_FUSION)
        {
            SceneManager.Instance.ShowMessageDialog(GameDefine.BLOCK_MONSTER_MATERIAL, string.Empty);
        }
    }
}
