/*
 * Drives a screen where the player picks one monster to evolve or fuse, using the monster box view
 * model fetched in PassParams as its list. PassParams picks the mode from whether any arguments
 * were passed. BeforeShow reads the mission state and starts InitMonsterList. The evolution and
 * fusion tab clicks switch modes through ReloadMonsterBox. ResetListMonster builds the candidate
 * list and hands it to the box as a custom filter, while the flags from CheckInMission12 steer
 * sorting, the arrow, button locks and which picks OnSelectMonster accepts. BeforeHide undoes what
 * was set on the shared box.
 */
using AppData;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class EvolutionViewModel : SceneContext
{
    /// <summary>
    /// Mode of the list. PassParams and the tab handlers only ever set EvoOnly or FusionOnly, and
    /// ResetListMonster treats anything other than EvoOnly as fusion.
    /// </summary>
    public enum EvoBoxType
    {
        Full,
        EvoOnly,
        FusionOnly
    }

    public MonsterBoxViewModel mainController;
    public GameObject FrameSelect;
    public GameObject EvoBtn;
    public GameObject FusionBtn;
    public GameObject RedArrow;
    public GameObject RedArrowHome;
    public GameObject BlockBtnFusion;

    [SerializeField]
    private UserMonster _curMonster;
    /// <summary>
    /// The monster last picked in OnSelectMonster. It is passed on to the action scene, and the
    /// setter raises a change notice under this name.
    /// </summary>
    public UserMonster CurMonster
    {
        get { return _curMonster; }
        set
        {
            _curMonster = value;
            NotifyProperty("CurMonster", value);
        }
    }

    [SerializeField]
    private bool _isEvoClick;
    /// <summary>
    /// True while the evolution tab is active. SetFrameSelectPos reads it, and the tab handlers
    /// compare against it so that clicking the tab already active does nothing.
    /// </summary>
    public bool IsEvoClick
    {
        get { return _isEvoClick; }
        set
        {
            _isEvoClick = value;
            NotifyProperty("IsEvoClick", value);
        }
    }

    public EvoBoxType CurBoxType = EvoBoxType.EvoOnly;
    /// <summary>
    /// Candidates for the current mode, rebuilt by ResetListMonster and copied into the box's
    /// custom filter list.
    /// </summary>
    public List<UserMonster> NewMonster = new List<UserMonster>();
    public List<UserMonster> StrongMonster = new List<UserMonster>();
    public MasterMonster NextMonster;

    private MonsterService monsterService = SF.Get<MonsterService>();
    private MissionService missionService = SF.Get<MissionService>();

    /// <summary>
    /// Starts true and is false only while ReloadMonsterBox runs. It blocks tab clicks during the
    /// half-second wait.
    /// </summary>
    private bool isLoadBoxDone = true;
    private UserPreferenceService preferenceService = new UserPreferenceService();
    private MonsterIconController CurMonsterIconController;
    /// <summary>
    /// The only icon OnSelectMonster accepts while mission 12 is running. CheckBlockAfterShow sets
    /// it, and CheckInMission12 clears it when the mission is not running.
    /// </summary>
    public MonsterIconController curMonsterForMission;

    public bool isInNewMission12;
    public bool isCompleteFlowMission;
    public string missionName_13 = string.Empty;

    public EvolutionViewModel() { }

    protected override FooterButtonType ActiveFooterButton
    {
        get { return FooterButtonType.MONSTER; }
    }

    public override bool IsReadyShow
    {
        // The scene can be shown only after PassParams has fetched the box and the box reports
        // that it has finished its init.
        get { return mainController != null && mainController.isInit; }
    }

	protected override void Awake()
    {
        base.Awake();
        FixSortingOrder(5);
    }

    public override void BeforeLoad()
    {
        base.BeforeLoad();
    }

    public override void PassParams(params object[] args)
    {
        base.PassParams(args);

        // Only the presence of arguments matters here, not their values. For example,
        // PassParams(x) opens fusion mode whatever x is, and an empty or null array opens
        // evolution mode.
        if (args != null && args.Length > 0)
        {
            IsEvoClick = false;
            title = GameDefine.FUSION_SCENE_NAME;
            CurBoxType = EvoBoxType.FusionOnly;

            SetFrameSelectPos();
            ShowDialogPushMission(false);
        }
        else
        {
            IsEvoClick = true;
            title = GameDefine.EVOLUTION_SCENE_NAME;
            CurBoxType = EvoBoxType.EvoOnly;

            SetFrameSelectPos();
            ShowDialogPushMission();
        }

        // Removing the handler before adding it keeps a single subscription when PassParams runs
        // again on a later visit.
        OnBtnHelpClick -= OnClickHelpButton;
        OnBtnHelpClick += OnClickHelpButton;
        // The help dialog opens by itself while this preference is false, which is also the
        // default when it was never stored.
        if (!preferenceService.GetBool(GameDefine.HELP_BOX_SELECT_MONSTER_EVOL_FUSION, false))
        {
            OnClickHelpButton();
        }

        // The explicit cast throws if the returned reference is not a MonsterBoxViewModel. The
        // later lines also need it to be non-null.
        mainController = (MonsterBoxViewModel)SceneManager.Instance.GetRef(ContextEnum.SCENE_MONSTER_BOX, this, RefContextPositon.BACK);
        // Reset to zero so the list opens at the top instead of the position saved in
        // OnSelectMonster.
        mainController.CurPosListMonster = Vector2.zero;
        mainController.scrollBar.value = 1f;
    }

    public override void BeforeShow()
    {
        base.BeforeShow();

        // Must come first, because CheckPushMission and SortMonsterListMission read the flags it
        // sets.
        CheckInMission12();

        if (!mainController.IsBlinkSort)
        {
            mainController.TitleNoneBox = GameDefine.NONE_MONSTER_BOX_EVO;
        }
        else
        {
            mainController.TitleNoneBox = GameDefine.NONE_MONSTER_BOX;
        }

        // BeforeHide clears this list again, so each showing adds the header once.
        mainController.ListPool.IgnoreHeader.Add(GameDefine.SORTKEY_EVOLUTION);
        ChangeHeaderName(title);
        // Runs as a coroutine because it must wait until the box reports that it is initialised.
        StartCoroutine(InitMonsterList());

        CheckPushMission();
    }

    public override void AfterShow()
    {
        base.AfterShow();
        // Runs after showing so that the icons have positions on screen when the red arrow is
        // placed over one of them.
        CheckBlockAfterShow();
    }

    public override void BeforeHide()
    {
        base.BeforeHide();
        mainController.IsLockSortBtn = false;
        mainController.IsLockDetails = false;
        mainController.ListPool.IgnoreHeader.Clear();

        mainController.IsEvo = false;
        mainController.ListPool.HasSegment = false;
        mainController.isCustomFilter = false;
        // Unselects the picked icon so it does not still appear selected when the box is used
        // elsewhere.
        if (CurMonsterIconController != null)
        {
            mainController.selectedMonster.Remove(CurMonsterIconController);
            CurMonsterIconController.IsSelected = false;
            CurMonsterIconController = null;
        }

        // Hides the shared box together with this scene, since InitMonsterList showed it.
        mainController.Hide();
    }

    public override void AfterHide()
    {
        base.AfterHide();
        mainController.TitleNoneBox = GameDefine.NONE_MONSTER_BOX;
    }

    public IEnumerator InitMonsterList()
    {
        // Polls once per frame. If isInit never turns true, the rest of the rebuild never runs.
        while (!mainController.isInit)
        {
            yield return null;
        }

        CurMonsterIconController = null;

        mainController.ListPool.HasSegment = true;
        // Fills the custom filter list before Init, so the box builds from the candidates of the
        // current mode.
        ResetListMonster();
        mainController.IsEvo = true;
        mainController.Show();
        mainController.isSmallBox = false;
        mainController.Init(true);

        // Icons of monsters that are BE_RENTAL or of type MATERIAL_FUSION stay in the list but are
        // disabled. Clicks on them go to OnSelectMonsterDisable.
        mainController.AddDisableFilter(delegate (MonsterIconController monsterIcon)
        {
            return monsterIcon.UserMonster.RentalStatusType == RentalStatusTypeEnum.BE_RENTAL || monsterIcon.UserMonster.MasterMonster.MonsterType == MonsterType.MATERIAL_FUSION;
        });

        // Only one monster can be selected at a time.
        mainController.limitSelect = 1;

        // These handlers are added again on every rebuild, including each SortDone; Init above
        // has cleared them, so each handler is attached only once.
        mainController.OnClickAction += OnSelectMonster;
        mainController.OnClickSortAction += SortDone;
        mainController.OnClickDisableMonster += OnSelectMonsterDisable;

        // Runs last, once the box has built monsterListMain, so that the mission monster can be
        // moved to the front.
        SortMonsterListMission();
    }

    public void OnSelectMonster(MonsterIconController monsterIcon)
    {
        // While mission 12 is running, a pick whose Id differs from curMonsterForMission is
        // undone. For example, with mission monster Id 7, tapping Id 9 unselects it and leaves the
        // screen as it was.
        if (curMonsterForMission != null && curMonsterForMission.UserMonster.Id != monsterIcon.UserMonster.Id)
        {
            monsterIcon.IsSelected = false;
            mainController.selectedMonster.Remove(monsterIcon);
            return;
        }

        // Once the mission flow is complete, every pick is undone, which leaves the home arrow as
        // the only way on.
        if (isCompleteFlowMission)
        {
            monsterIcon.IsSelected = false;
            mainController.selectedMonster.Remove(monsterIcon);
            return;
        }

        if (!monsterIcon.IsDisable)
        {
            CurMonsterIconController = monsterIcon;
            CurMonster = monsterIcon.UserMonster;
            NextMonster = CurMonster.MonsterEvoReceive;

            // Saves the scroll offset so the box can restore it when the player returns from the
            // action scene.
            mainController.CurPosListMonster = mainController.ListPool.transform.localPosition;
            SceneManager.Instance.SwitchStateWithRef(ContextEnum.SCENE_EVOLUTION_ACTION, new object[] { CurMonster, CurBoxType });
        }
    }

    /// <summary>
    /// Called by the box after a sort. It repeats the empty-box title choice from BeforeShow and
    /// rebuilds the list so that the custom filter and the handlers are applied again.
    /// </summary>
    public void SortDone()
    {
        if (!mainController.IsBlinkSort)
        {
            mainController.TitleNoneBox = GameDefine.NONE_MONSTER_BOX_EVO;
        }
        else
        {
            mainController.TitleNoneBox = GameDefine.NONE_MONSTER_BOX;
        }
        StartCoroutine(InitMonsterList());
    }

    public void OnEvolutionClick()
    {
        // Ignores clicks until an earlier ReloadMonsterBox has finished its wait, so reloads never
        // overlap.
        if (!isLoadBoxDone)
        {
            return;
        }

        if (!IsEvoClick)
        {
            ShowDialogPushMission();

            isLoadBoxDone = false;
            // CurBoxType and title must be set before StartCoroutine. The coroutine runs at once
            // up to its first yield, and ResetListMonster and ChangeHeaderName read these two
            // fields there.
            CurBoxType = EvoBoxType.EvoOnly;

            title = GameDefine.EVOLUTION_SCENE_NAME;
            StartCoroutine(ReloadMonsterBox());
            IsEvoClick = true;
            // Comes after IsEvoClick changes, because the frame position is taken from that flag.
            SetFrameSelectPos();
        }
    }

    public void OnClickHelpButton()
    {
        if (isInNewMission12)
        {
            return;
        }

        string link = string.Format("{0}/web/page?id={1}&{2}", SettingHelper.SERVER_URL, GameDefine.HELP_SELECT_MONSTER_EVOL_FUSION, SettingHelper.WebParam());
        SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_WEB_VIEW, null, HelpViewModel.WebStaticType.HelpSelectMonsterEvol_Fusion, link);
    }

    public void OnFusionClick()
    {
        if (!isLoadBoxDone)
        {
            return;
        }

        if (IsEvoClick)
        {
            // Mirrors OnEvolutionClick. It acts only when switching from the evolution tab and
            // checks for a pending fusion mission dialog.
            ShowDialogPushMission(false);

            isLoadBoxDone = false;
            CurBoxType = EvoBoxType.FusionOnly;
            title = GameDefine.FUSION_SCENE_NAME;

            StartCoroutine(ReloadMonsterBox());
            IsEvoClick = false;
            SetFrameSelectPos();
        }
    }

    /// <summary>
    /// Rebuilds the list in place for the new mode without calling Init again. The handlers
    /// attached by InitMonsterList therefore stay as they were.
    /// </summary>
    private IEnumerator ReloadMonsterBox()
    {
        ResetListMonster();
        mainController.FilterEvolutionMonster();
        ChangeHeaderName(title);
        mainController.Reload();
        // A vertical normalized position of 1 is the top of a Unity ScrollRect, so the new list
        // opens scrolled to the top.
        mainController.scrollRect.verticalNormalizedPosition = 1;
        mainController.scrollBar.value = 1;

        // The disable filter is added again and clicks are unlocked only after half a second has
        // passed.
        yield return new WaitForSeconds(0.5f);

        mainController.AddDisableFilter(delegate (MonsterIconController monsterIcon)
        {
            return monsterIcon.UserMonster.RentalStatusType == RentalStatusTypeEnum.BE_RENTAL || monsterIcon.UserMonster.MasterMonster.MonsterType == MonsterType.MATERIAL_FUSION;
        });
        isLoadBoxDone = true;
    }

    /// <summary>
    /// Builds the candidates for the current mode from the service's list in preSortType order.
    /// Monsters with status RENTAL are left out, while BE_RENTAL ones stay in and are disabled
    /// later.
    /// </summary>
    public void ResetListMonster()
    {
        NewMonster.Clear();
        StrongMonster.Clear();
        List<UserMonster> lstMonster = monsterService.GetList(mainController.preSortType);
        foreach (UserMonster monster in lstMonster)
        {
            if (monster.RentalStatusType != RentalStatusTypeEnum.RENTAL)
            {
                if (CurBoxType == EvoBoxType.EvoOnly)
                {
                    // A monster that can still evolve gets SORTKEY_EVOLUTION. For example, a
                    // monster with an evolve target whose IsMaxEvoAndFusion is true is left out
                    // altogether, because the else-if below is then never checked.
                    if (monster.MonsterEvoReceive != null)
                    {
                        if (!monster.IsMaxEvoAndFusion)
                        {
                            monster.SortKey = GameDefine.SORTKEY_EVOLUTION;
                            NewMonster.Add(monster);
                        }                            
                    }
                    else if (monster.MonsterTransformEvoReceive != null)
                    {
                        // Monsters with only a transform target are listed under SORTKEY_FUSION
                        // and are also added to StrongMonster.
                        monster.SortKey = GameDefine.SORTKEY_FUSION;
                        NewMonster.Add(monster);
                        StrongMonster.Add(monster);
                    }
                }
                else
                {
                    // Same rules for fusion mode, using the fusion and transform-fusion targets
                    // instead.
                    if (monster.MonsterFusionReceive != null)
                    {
                        if (!monster.IsMaxEvoAndFusion)
                        {
                            monster.SortKey = GameDefine.SORTKEY_EVOLUTION;
                            NewMonster.Add(monster);
                        }                            
                    }
                    else if (monster.MonsterTransformFusionReceive != null)
                    {
                        monster.SortKey = GameDefine.SORTKEY_FUSION;
                        NewMonster.Add(monster);
                        StrongMonster.Add(monster);
                    }
                }
            }
        }

        if (CurBoxType == EvoBoxType.EvoOnly)
        {
            mainController.EvoHeaderName = GameDefine.TITLE_EVOLUTION;
        }
        else
        {
            mainController.EvoHeaderName = GameDefine.TITLE_FUSION;
        }

        // The box shows only what is in CustomFilterList while isCustomFilter is true. BeforeHide
        // turns the flag off again.
        mainController.isCustomFilter = true;
        mainController.CustomFilterList.Clear();
        mainController.CustomFilterList.AddRange(NewMonster);
    }

    /// <summary>
    /// Turning the frame off and on makes Unity run its components' disable and enable steps again.
    /// </summary>
    public void ResetBlink()
    {
        FrameSelect.SetActive(false);
        FrameSelect.SetActive(true);
    }

    public void SetFrameSelectPos()
    {
        if (IsEvoClick)
        {
            FrameSelect.transform.localPosition = EvoBtn.transform.localPosition;
        }
        else
        {
            FrameSelect.transform.localPosition = FusionBtn.transform.localPosition;
        }
    }

    /// <summary>
    /// Moves the first locked rarity-5 icon to the front. If none exists, it removes and reinserts
    /// the first icon, which leaves the order unchanged.
    /// </summary>
    public void SortMonsterListMission()
    {
        if (isInNewMission12)
        {
            // Falls back to the first icon when no locked rarity-5 monster exists, so the list must be
            // non-empty here; an empty list throws.
            MonsterIconController con0 = mainController.monsterListMain[0];
            foreach (MonsterIconController monsterIconController in mainController.monsterListMain)
            {
                if (monsterIconController.UserMonster.Rarity == 5 && monsterIconController.UserMonster.IsLocked)
                {
                    con0 = monsterIconController;
                    break;
                }
            }
            mainController.monsterListMain.Remove(con0);
            mainController.monsterListMain.Insert(0, con0);
        }
    }

    public void CheckBlockAfterShow()
    {
        // During the mission the list is pinned to the top and cannot scroll, so the arrow stays
        // over the icon it points at.
        if (isInNewMission12)
        {
            mainController.scrollRect.verticalNormalizedPosition = 1;
            mainController.scrollRect.enabled = false;
            if (!isCompleteFlowMission)
            {
                RedArrow.SetActive(true);
                foreach (MonsterIconController monsterIconController in mainController.monsterListMain)
                {
                    if (monsterIconController.UserMonster.Rarity == 5 && monsterIconController.UserMonster.IsLocked)
                    {
                        // Places the arrow 0.8 world units below the first locked rarity-5 icon
                        // and makes that icon the only one OnSelectMonster accepts. If no icon
                        // matches, the arrow and curMonsterForMission keep their earlier values.
                        RedArrow.transform.position = new Vector3(monsterIconController.item.transform.position.x, monsterIconController.item.transform.position.y - 0.8f);
                        curMonsterForMission = monsterIconController;
                        break;
                    }
                }
            }
        }
    }

    public void CheckPushMission()
    {
        if(isInNewMission12)
        {
            BlockBtnFusion.SetActive(true);
            LockBtnBack(true);
            // Blocks the whole footer first. When the flow is complete, the first footer button is
            // then unlocked again, so this order matters.
            SceneManager.Instance.BlockAllFooter(true);
            RedArrowHome.SetActive(isCompleteFlowMission);
            if (isCompleteFlowMission)
            {
                RedArrow.SetActive(false);
                if(SceneManager.Instance.MainMenuViewModel != null)
                {
                    SceneManager.Instance.MainMenuViewModel.FooterButtons[0].LockButton(false, false, false);
                }
                
            }
        }
        else
        {
            // Outside the mission, the fusion tab is still covered while the special area check
            // passes. Taps on the cover go to OnClickBlockButton.
            if (VersionControl.IsApplyPushMissionV2 && SF.Get<AreaService>().CheckStartInitSpecialArea())
			{
                BlockBtnFusion.SetActive(true);
            }
            else
            {
                BlockBtnFusion.SetActive(false);
            }
            RedArrow.SetActive(false);
            RedArrowHome.SetActive(false);
            mainController.scrollRect.enabled = true;
            LockBtnBack(false);
            SceneManager.Instance.BlockAllFooter(false);
        }
    }

    /// <summary>
    /// Recomputes both mission flags from scratch on every showing, so values left from an earlier
    /// visit never carry over.
    /// </summary>
    public void CheckInMission12()
    {
        isInNewMission12 = false;
        isCompleteFlowMission = false;
        if (VersionControl.IsApplyPushMissionV2)
        {
            UserMission userMission13 = missionService.GetUserMission(GameDefine.MISSION_VER2_13);
            if(userMission13 != null && userMission13.MasterMission != null)
            {
                missionName_13 = userMission13.MasterMission.PopupStartTitle;
            }
            else
            {
                missionName_13 = string.Empty;
            }

            UserMission userMission = missionService.GetUserMission(GameDefine.MISSION_VER2_12);
            // The mission counts as running when it exists, is active and is not DONE. It locks
            // sorting and details on the box until BeforeHide releases them.
            if (userMission != null && userMission.IsActived && userMission.StatusType != MissionStatusTypeEnum.DONE)
            {
                mainController.IsLockSortBtn = true;
                mainController.IsLockDetails = true;
                isInNewMission12 = true;
                // PRECOMPLETED or COMPLETED means the player has already done the evolution step,
                // so CheckPushMission shows the home arrow instead.
                if (userMission.StatusType == MissionStatusTypeEnum.PRECOMPLETED || userMission.StatusType == MissionStatusTypeEnum.COMPLETED)
                {
                    isCompleteFlowMission = true;
                }
            }
        }

        if (!isInNewMission12)
        {
            curMonsterForMission = null;
        }
    }

    public void OnClickBlockButton()
    {
        if (VersionControl.IsApplyPushMissionV2)
        {
            SceneManager.Instance.ShowMessageDialog(GameDefine.BLOCK_FUSION_TITLE_NEW_PUSH_MISSION, string.Format(GameDefine.BLOCK_FUSION_MSG_NEW_PUSH_MISSION, CommonLogicManager.Instance.Event_Init_Name));
        }
    }

    /// <summary>
    /// Each flag is consumed as soon as it is read, whether or not a dialog follows. Both modes ask
    /// for the EVOLUTION scene's next mission and split it by condition type. For example, a FUSION
    /// mission found in evolution mode clears the flag and shows nothing.
    /// </summary>
    public void ShowDialogPushMission(bool isShowEvo = true)
    {
        if (isShowEvo)
        {
            if (CommonLogicManager.Instance.ShowNextMissionEvolution)
            {
                CommonLogicManager.Instance.ShowNextMissionEvolution = false;

                MasterMission nextMission = missionService.CheckPushMission(SceneTypeEnum.EVOLUTION);

                if (nextMission != null && nextMission.ConditionType != MissionConditionTypeEnum.FUSION)
                {
                    SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_START_MISSION, null, nextMission);
                }
            }
        }
        else
        {
            if (CommonLogicManager.Instance.ShowNextMissionFusion)
            {
                CommonLogicManager.Instance.ShowNextMissionFusion = false;

                MasterMission nextMission = missionService.CheckPushMission(SceneTypeEnum.EVOLUTION);

                if (nextMission != null && nextMission.ConditionType == MissionConditionTypeEnum.FUSION)
                {
                    SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_START_MISSION, null, nextMission);
                }
            }
        }
    }

    /// <summary>
    /// Disabled icons of type MATERIAL_FUSION show a message, while BE_RENTAL ones are ignored
    /// silently.
    /// </summary>
    public void OnSelectMonsterDisable(MonsterIconController userMonsterIcon)
    {
        if(userMonsterIcon.UserMonster.MasterMonster.MonsterType == MonsterType.MATERIAL_FUSION)
        {
            SceneManager.Instance.ShowMessageDialog(GameDefine.BLOCK_MONSTER_MATERIAL, string.Empty);
        }
    }
}
