/*
 * Drives a three-tab mission list (main, sub and guild pages), showing either available or
 * completed missions, and lets the player expand a main mission in place to show its sub-missions.
 * PassParams resets the view, reads the lock and guild-unlock state, and picks a tab. Each tab
 * click calls UpdateMission, which caches one list per tab and then adds one item controller per
 * frame through a coroutine; IsReadyShow turns true when that fill ends. After the view is shown,
 * WaitToInitDone may snap the list back to a previously selected mission, and the snap's tween
 * callback, OnExpandComplete, then opens that mission's sub-missions. IsDoneAnim keeps tab
 * switches and expand or collapse requests from overlapping, and every bound property raises
 * NotifyProperty so the view refreshes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Foundation.Databinding.Components;
using Foundation.Databinding.Model;
using Foundation.Databinding.View;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using AppData;

public class MissionViewModel : SceneContext
{
    /// <summary>
    /// Which tab is showing. None is only assigned in PassParams, so that the requested tab's click
    /// handler passes its "not already on this tab" guard.
    /// </summary>
    public enum MissionPageStatus
    {
        None,
        PageMain,
        PageSub,
        PageGuild,
    }

    /// <summary>
    /// When true, the screen lists completed missions instead of available ones and clears the page
    /// badges. PassParams only ever sets it to true, when it receives three or more arguments.
    /// </summary>
    public bool IsDone = false;

    public Scrollbar scrollBarMission;

    public RectTransform ScrollRectMain;
    public GameObject ScrollRectSubMission;
    public GameObject ScrollViewSubMission;
    public GameObject PanelGroupButton;

    public ListPoolSnapBinderThres listPoolSnap;
    public RectTransform expandPanel;
    public AttachPrefab controlEffect;
    public AttachPrefab goldEffect;
    /// <summary>
    /// True while the list is being snapped back to a returning mission. OnShowSubMission then
    /// finds the row among curListGameObj instead of growing the scroll rect again, and
    /// OnExpandComplete opens the sub-missions once the snap tween ends.
    /// </summary>
    bool isAutoSnap = false;
    /// <summary>
    /// Set when PassParams gets three or more arguments. WaitToInitDone then snaps to a completed
    /// selected mission without checking its sub-missions.
    /// </summary>
    bool isLinkMissionDone = false;

    /// <summary>
    /// When set, WaitToInitDone shows the lock dialog one frame after the view appears.
    /// </summary>
    bool IsShowDialogLock = false;

    public float TIME_SLIDE = 0.3f;
    public float TIME_SLIDE_FAST = 0.2f;
    public GameObject FrameSelect;
    public GameObject Page_ONE_Btn;
    public GameObject Page_TWO_Btn;
    public GameObject Page_Guild_Btn;
    public ObservableCollection<MissionItemController> lstNormalMission = new ObservableCollection<MissionItemController>();
    public ObservableCollection<MissionItemController> lstSubMissionBinding = new ObservableCollection<MissionItemController>();

    bool _isHaveItem = false;
    /// <summary>
    /// UpdateMission sets this to false at the start of each refresh and to true only when the
    /// current tab's list is empty.
    /// </summary>
    public bool IsHaveItem { get { return _isHaveItem; } set { _isHaveItem = value; NotifyProperty("IsHaveItem", value); } }

    bool _isShowBadgeNew = false;
    public bool IsShowBadgeNew { get { return _isShowBadgeNew; } set { _isShowBadgeNew = value; NotifyProperty("IsShowBadgeNew", value); } }

    bool _isHaveMissionClearPageOne = false;
    public bool IsHaveMissionClearPageOne { get { return _isHaveMissionClearPageOne; } set { _isHaveMissionClearPageOne = value; NotifyProperty("IsHaveMissionClearPageOne", value); } }

    bool _isHaveMissionClearPageTwo = false;
    public bool IsHaveMissionClearPageTwo { get { return _isHaveMissionClearPageTwo; } set { _isHaveMissionClearPageTwo = value; NotifyProperty("IsHaveMissionClearPageTwo", value); } }

    string _numMissionPageTwo = string.Empty;
    public string NumMissionPageTwo { get { return _numMissionPageTwo; } set { _numMissionPageTwo = value; NotifyProperty("NumMissionPageTwo", value); } }

    bool _isHaveNoItemPageTwo = false;
    public bool IsHaveNoItemPageTwo { get { return _isHaveNoItemPageTwo; } set { _isHaveNoItemPageTwo = value; NotifyProperty("IsHaveNoItemPageTwo", value); } }

    bool _isShowBtnClose = false;
    public bool IsShowBtnClose { get { return _isShowBtnClose; } set { _isShowBtnClose = value; NotifyProperty("IsShowBtnClose", value); } }

    bool _isShowGuildMission = false;
    public bool IsShowGuildMission { get { return _isShowGuildMission; } set { _isShowGuildMission = value; NotifyProperty("IsShowGuildMission", value); } }

    bool _isShowNewGuildMission = false;
    public bool IsShowNewGuildMission { get { return _isShowNewGuildMission; } set { _isShowNewGuildMission = value; NotifyProperty("IsShowNewGuildMission", value); } }

    bool _isShowRewardGuildMission = false;
    public bool IsShowRewardGuildMission { get { return _isShowRewardGuildMission; } set { _isShowRewardGuildMission = value; NotifyProperty("IsShowRewardGuildMission", value); } }

    bool _isShowMissionNumBadge = false;
    public bool IsShowMissionNumBadge { get { return _isShowMissionNumBadge; } set { _isShowMissionNumBadge = value; NotifyProperty("IsShowMissionNumBadge", value); } }

    string _numMissionPageGuild = string.Empty;
    public string NumMissionPageGuild { get { return _numMissionPageGuild; } set { _numMissionPageGuild = value; NotifyProperty("NumMissionPageGuild", value); } }

    /// <summary>
    /// Driven between 0 and 1 by the AlphaExpire loop so the view can blink bound elements.
    /// </summary>
    float _alPhaValue = 0;
    public float AlPhaValue { get { return _alPhaValue; } set { _alPhaValue = value; NotifyProperty("AlPhaValue", value); } }

    bool _isBack = false;
    public bool IsBack { get { return _isBack; } set { _isBack = value; NotifyProperty("IsBack", value); } }

    bool _isLockMission = false;
    public bool IsLockMission { get { return _isLockMission; } set { _isLockMission = value; NotifyProperty("IsLockMission", value); } }

#pragma warning disable 0414
    [SerializeField]
    UserMission _curSelectMission = null;
    public UserMission CurSelectMission { get { return _curSelectMission; } set { _curSelectMission = value; NotifyProperty("CurSelectMission", value); } }

    [SerializeField]
    UserMission _previousSelectMainMission = null;
    public UserMission PreviousSelectMainMission { get { return _previousSelectMainMission; } set { _previousSelectMainMission = value; NotifyProperty("PreviousSelectMainMission", value); } }
    /// <summary>
    /// Snapshots taken in BeforeLoad. ResetScrollRect restores them after an expand has enlarged
    /// and moved ScrollRectMain.
    /// </summary>
    public Vector3 positionScrollRect = Vector3.zero;
    public Vector2 sizeScrollMain = Vector2.zero;
    [SerializeField]
    bool _isShowSubMission = false;
    /// <summary>
    /// Besides storing the flag, the setter squashes the sub-mission scroll rect to zero width when
    /// hidden and hides the main scrollbar while sub-missions show. ScrollRectSubMission and
    /// scrollBarMission must be assigned, because BeforeLoad already runs this setter.
    /// </summary>
    public bool IsShowSubMission
    {
        get { return _isShowSubMission; }
        set
        {
            _isShowSubMission = value;
            if (value == true)
                ScrollRectSubMission.transform.localScale = Vector3.one;
            else
                ScrollRectSubMission.transform.localScale = new Vector3(0, 1, 1);

            setActiveGO(scrollBarMission.gameObject, !value);
            NotifyProperty("IsShowSubMission", value);
        }
    }

    bool _isReadyShow = false;
    public override bool IsReadyShow { get { return _isReadyShow; } }

    protected override FooterButtonType ActiveFooterButton { get { return FooterButtonType.HOME; } }

    /// <summary>
    /// Becomes false when OnShowSubMission starts an expand or collapse. It becomes true again in
    /// OnExpandComplete (listPoolSnap's tween callback) or in ResetScene. While it is false, tab
    /// clicks and further expand clicks are ignored.
    /// </summary>
    bool IsDoneAnim = true;
    public MissionPageStatus CurPageStatus = MissionPageStatus.PageMain;

    MissionItemController iconController;
    MissionItemController iconSubMissionController;

#pragma warning restore 0414

    /// <summary>
    /// Extra height given to the main scroll rect when a row expands. The matching upward move of
    /// 82.5 is half of this value.
    /// </summary>
    const float HEIGHT_PER_MAIN_MISSION = 165f;

    /// <summary>
    /// Filled in PassParams only when push mission V2 applies, and formatted into the lock dialog
    /// text.
    /// </summary>
    string missionName_13 = string.Empty;

    /// <summary>
    /// One cycle fades in over 0.6s, holds for 2s, fades out over 0.4s, waits 0.3s, starts a 0.4s
    /// fade in, then restarts itself by name. Starting it by name is what lets
    /// StopCoroutine("AlphaExpire") in AfterHide end the loop.
    /// </summary>
    IEnumerator AlphaExpire()
    {
        LeanTween.value(gameObject, 0, 1, 0.6f).setOnUpdate(UpdateValue);
        yield return new WaitForSeconds(2);
        LeanTween.value(gameObject, 1, 0, 0.4f).setOnUpdate(UpdateValue);
        yield return new WaitForSeconds(0.3f);
        LeanTween.value(gameObject, 0, 1, 0.4f).setOnUpdate(UpdateValue);
        StartCoroutine("AlphaExpire");
    }

    void UpdateValue(float val)
    {
        AlPhaValue = val;
    }

    /// <summary>
    /// Goes back through the state stack only when the previous scene was the guild top. Every
    /// other origin lands on my page.
    /// </summary>
    public void OnClickBack()
    {
        var index = SceneManager.Instance.GetLastContextEnum();
        if (index == ContextEnum.SCENE_GUILD_TOP)
        {
            SceneManager.Instance.SwitchBackState();
        }
        else
            SceneManager.Instance.SwitchState(ContextEnum.SCENE_MYPAGE);
    }

    /// <summary>
    /// Registers the back button, the UserMission change listener and the snap tween callback. It
    /// also captures the scroll rect's untouched size and position before any expand alters them.
    /// </summary>
    public override void BeforeLoad()
    {
        base.BeforeLoad();
        OnBtnBackClick += OnClickBack;
        CurPageStatus = MissionPageStatus.PageMain;
        IsShowSubMission = false;

        RegisterListener<UserMission>(OnChangeUserMission);

        if (listPoolSnap != null)
        {
            listPoolSnap.callbackOnTween += OnExpandComplete;
        }

        sizeScrollMain = new Vector2(ScrollRectMain.sizeDelta.x, ScrollRectMain.sizeDelta.y);
        positionScrollRect = new Vector3(ScrollRectMain.localPosition.x, ScrollRectMain.localPosition.y, ScrollRectMain.localPosition.z);
    }

    /// <summary>
    /// A mission change only marks the cached lists stale. The next UpdateMission call refetches
    /// the current tab.
    /// </summary>
    public void OnChangeUserMission(UserMission change)
    {
        _isRefreshData = true;
    }


    public override void BeforeShow()
    {
        TweenMaterialManager.Instance.PlayTweenByName("BlinkMonsterIcon");
        StartCoroutine("AlphaExpire");
        base.BeforeShow();
    }

    public override void AfterShow()
    {
        base.AfterShow();
        StartCoroutine(WaitToInitDone());
    }

    #region For Expand
    /// <summary>
    /// Runs after show to restore a returning selection. If missions are unlocked or the selection
    /// is a page 1 mission, it snaps when the mission is not done. A done mission is snapped only
    /// in linked-done mode or when some sub-mission is still not done. A locked page 2 selection
    /// instead raises the lock dialog flag.
    /// </summary>
    IEnumerator WaitToInitDone()
    {
        if (IsBack && CurSelectMission != null)
        {
            if (!IsLockMission || (IsLockMission && CurSelectMission.MasterMission != null && CurSelectMission.MasterMission.PageType == PageType.PAGE_1))
                if (CurSelectMission.StatusType == MissionStatusTypeEnum.DONE)
                {
                    if (isLinkMissionDone)
                    {
                        isAutoSnap = true;
                    }
                    else
                    {
                        foreach (var sm in CurSelectMission.SubMissionList)
                        {
                            if (sm.StatusType != MissionStatusTypeEnum.DONE)
                            {
                                isAutoSnap = true;
                                break;
                            }
                        }
                    }
                }
                else
                {
                    isAutoSnap = true;
                }
            else if (IsLockMission && CurSelectMission.MasterMission != null && CurSelectMission.MasterMission.PageType == PageType.PAGE_2)
            {
                IsShowDialogLock = true;
            }
            else
            {
                IsShowDialogLock = false;
            }
        }
        // Cleared so the return-to-selection logic runs only once per PassParams.
        IsBack = false;
        if (listPoolSnap != null)
        {
            listPoolSnap.timeTween = TIME_SLIDE;
            if (isAutoSnap && CurSelectMission != null)
            {
                AutoSnap(CurSelectMission);
            }
        }
        // Waiting one frame lets the snap start before any dialog opens over it.
        yield return null;    

        if(IsShowDialogLock)
        {
            if(VersionControl.IsApplyLockFeature)
               SceneManager.Instance.ShowMessageDialog(GameDefine.TITLE_MISSION_LOCK_PHRASE, GameDefine.BLOCK_PVP_MAX_LEVEL_MSG);
            else if(VersionControl.IsApplyPushMissionV2)
               SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_MESSAGE_PUSH_MISSION, null, GameDefine.BLOCK_MISSION_TITLE_NEW_PUSH_MISSION, string.Format(GameDefine.BLOCK_EDIT_TEAM_MSG, missionName_13), SF.Get<MissionService>().FindById(GameDefine.MISSION_VER2_13));
       }
    }

    #endregion

    /// <summary>
    /// args[0] is the PageType to open, args[1] is the UserMission to return to, and any third
    /// argument turns on done mode. For example, {PAGE_2, m} with missions unlocked sets
    /// CurPageStatus to None so OnPage_TWO_Click runs, loads page 2, and stores m with IsBack true
    /// for WaitToInitDone.
    /// </summary>
    public override void PassParams(params object[] args)
    {
        base.PassParams(args);
        ResetScene();

        IsLockMission = SF.Get<MissionService>().IsLock;

        CheckUnlockGuildMission();

        if(VersionControl.IsApplyPushMissionV2)
        {
            missionName_13 = SF.Get<MissionService>().GetMissionName(GameDefine.MISSION_VER2_13);
        }

        if (args != null && args.Length >= 3)
        {
            IsDone = true;
            isLinkMissionDone = true;
        }
        else
        {
            isLinkMissionDone = false;
        }

        // Zeroing the panel height and forcing the list closed keeps any row from staying expanded
        // from a previous visit.
        expandPanel.sizeDelta = new Vector2(expandPanel.sizeDelta.x, 0);
        if (listPoolSnap != null)
        {
            listPoolSnap.OnForceCollapse();
        }

        // In done mode the screen counts as ready at once; otherwise it waits for
        // DelayAddMisstionView to finish.
        if (!IsDone)
        {
            _isReadyShow = false;
        }
        else
        {
            _isReadyShow = true;
        }
        // Forces a refetch, and makes page 2 refetch once on its first open.
        _isRefreshData = true;
        _isFirstShow = true;
        UpdateMission();
        if (args != null && args.Length >= 1)
        {
            // While missions are locked, page 1 opens whatever tab was requested. Any other
            // requested tab only raises the lock dialog flag.
            if(IsLockMission)
            {
                PageType page = (PageType)args[0];
                if(page == PageType.PAGE_1)
                    IsShowDialogLock = false;
                else
                    IsShowDialogLock = true;

                OnPage_ONE_Click();
            }
            else
            {
                CurPageStatus = MissionPageStatus.None;
                PageType page = (PageType)args[0];
                if (page == PageType.PAGE_2)
                    OnPage_TWO_Click();
                else if (page == PageType.PAGE_1)
                    OnPage_ONE_Click();
                else
                    OnPageGuildClick();
            }
            
            if (args.Length >= 2)
            {
                IsBack = true;
                // The second argument is cast directly, so it must be a UserMission.
                CurSelectMission = (UserMission)args[1];
            }
            else
            {
                IsBack = false;
            }
        }
        else
        {
            OnPage_ONE_Click();
        }
    }

    /// <summary>
    /// Stops the blink tween and the alpha loop. It passes every cached list to the mission
    /// service's GetDetailMission and stores the current tab in CommonLogicManager.
    /// </summary>
    public override void AfterHide()
    {
        base.AfterHide();
        TweenMaterialManager.Instance.StopTweenByName("BlinkMonsterIcon");
        SF.Get<MissionService>().GetDetailMission(preListMission1);
        SF.Get<MissionService>().GetDetailMission(preListMission2);
        SF.Get<MissionService>().GetDetailMission(preListMissionGuild);
        SF.Get<MissionService>().GetDetailMission(lstResultSub);
        StopCoroutine("AlphaExpire");
        CommonLogicManager.Instance.CurPageStatus = CurPageStatus;
    }
    /// <summary>
    /// Per-tab caches. Only the current tab's cache is refetched when _isRefreshData is set, so the
    /// other tabs keep their earlier contents.
    /// </summary>
    List<UserMission> listUserMission = new List<UserMission>();
    List<UserMission> preListMission1 = new List<UserMission>();
    List<UserMission> preListMission2 = new List<UserMission>();
    List<UserMission> preListMissionGuild = new List<UserMission>();
    bool _isRefreshData = true;
    /// <summary>
    /// Makes page 2 refetch only on its first open after PassParams. Later page 2 opens reuse
    /// preListMission2 unless a mission change marks the data stale.
    /// </summary>
    bool _isFirstShow = true;

    /// <summary>
    /// Rebuilds the bound list for CurPageStatus. Outside done mode it first refreshes the tab
    /// badges, then refetches the current tab's cache if stale, copies the cache into a fresh
    /// listUserMission, and starts the incremental fill.
    /// </summary>
    public void UpdateMission()
    {
        // Stops any fill still running, so old rows are not appended after the Clear below.
        StopCoroutine("DelayAddMisstionView");

        lstNormalMission.Clear();
        IsHaveItem = false;
        MissionService missionService = SF.Get<MissionService>();
        listUserMission = new List<UserMission>();
        if (IsDone == false)
        {
            IsHaveMissionClearPageOne = missionService.IsHaveReward(PageType.PAGE_1);
            // When missions are locked, the page 2 badges are forced to the empty, no-reward
            // state.
            if(!IsLockMission)
            {
                IsHaveMissionClearPageTwo = missionService.IsHaveReward(PageType.PAGE_2);

                if (IsHaveMissionClearPageTwo == false)
                {
                    // The "new" badge shows only when no reward is waiting on page 2.
                    IsShowBadgeNew = missionService.IsHaveNew(PageType.PAGE_2);
                }
                else
                {
                    IsShowBadgeNew = false;
                }
                NumMissionPageTwo = missionService.CountMission(PageType.PAGE_2).ToString();
                // The count is compared as its string form, so "0" means the page has no missions.
                if(NumMissionPageTwo == "0")
                {
                    IsHaveNoItemPageTwo = true;
                }
                else
                {
                    IsHaveNoItemPageTwo = false;
                }

                // Guild badges are computed only once the guild tab is unlocked; otherwise all
                // three are cleared.
                if(IsShowGuildMission)
                {
                    IsShowRewardGuildMission = SF.Get<MissionService>().IsHaveReward(PageType.GUILD);

                    NumMissionPageGuild = missionService.CountMission(PageType.GUILD).ToString();
                    IsShowMissionNumBadge =  NumMissionPageGuild != "0";

                    if(!IsShowRewardGuildMission)
                        IsShowNewGuildMission = missionService.IsHaveNew(PageType.GUILD);
                }
                else
                {
                    IsShowRewardGuildMission = false;
                    IsShowMissionNumBadge = false;
                    IsShowNewGuildMission = false;
                }
            }
            else
            {
                IsHaveNoItemPageTwo = true;
                IsHaveMissionClearPageTwo = false;
            }            
            

        }

        // Done mode fetches completed missions and available mode fetches available ones, and only
        // for the current tab.
        if (_isRefreshData)
        {
            if (IsDone)
            {
                IsHaveMissionClearPageOne = false;
                IsHaveMissionClearPageTwo = false;
                NumMissionPageTwo = string.Empty;
                if (CurPageStatus == MissionPageStatus.PageMain)
                {
                    preListMission1 = missionService.GetDoneMission(PageType.PAGE_1);
                }
                else if (CurPageStatus == MissionPageStatus.PageSub)
                {
                    preListMission2 = missionService.GetDoneMission(PageType.PAGE_2);
                }
                else
                {
                    preListMissionGuild = missionService.GetDoneMission(PageType.GUILD);
                }
            }
            else
            {
                if (CurPageStatus == MissionPageStatus.PageMain)
                {
                    preListMission1 = missionService.GetAvailableMission(true, PageType.PAGE_1);
                }
                else if (CurPageStatus == MissionPageStatus.PageSub)
                {
                    preListMission2 = missionService.GetAvailableMission(true, PageType.PAGE_2);
                }
                else
                {
                    preListMissionGuild = missionService.GetAvailableMission(true, PageType.GUILD);
                }
            }
        }

        if (CurPageStatus == MissionPageStatus.PageMain)
        {
            for (int i = 0; i < preListMission1.Count; i++)
            {
                listUserMission.Add(preListMission1[i]);
            }
        }
        else if (CurPageStatus == MissionPageStatus.PageSub)
        {
            for (int i = 0; i < preListMission2.Count; i++)
            {
                listUserMission.Add(preListMission2[i]);
            }
        }
        else
        {
            for (int i = 0; i < preListMissionGuild.Count; i++)
            {
                listUserMission.Add(preListMissionGuild[i]);
            }
        }
        // Cleared here so later tab switches reuse the caches unless a handler or a mission change
        // sets it again.
        _isRefreshData = false;
        StartCoroutine("DelayAddMisstionView");
        SetFrameSelectPos();
        if (listUserMission == null || listUserMission.Count == 0)
        { 
            IsHaveItem = true;
        }
    }

    /// <summary>
    /// Adds one controller to the bound collection per frame, so 12 missions take 12 frames to
    /// appear, and then marks the view ready. With an empty list, readiness is set during the
    /// StartCoroutine call itself.
    /// </summary>
    IEnumerator DelayAddMisstionView()
    {
        if (listUserMission != null)
        {
            for (int i = 0; i < listUserMission.Count; i++)
            {
                iconController = new MissionItemController(listUserMission[i], this);
                lstNormalMission.Add(iconController);
                yield return null;
            }
        }
        _isReadyShow = true;
    }

    public List<GameObject> curListGameObj = new List<GameObject>();
    /// <summary>
    /// Records each distinct row GameObject the list creates. During an auto-snap, OnShowSubMission
    /// searches these rows for the one bound to the mission.
    /// </summary>
    public void OnAddItem(GameObject obj)
    {
        if (!curListGameObj.Contains(obj))
        {
            curListGameObj.Add(obj);
        }
    }


    #region Sub Mission

    MissionItemController curIconController = null;
    public GameObject curObj = null;

    List<UserMission> lstResultSub = new List<UserMission>();
    /// <summary>
    /// Copies the mission's sub-missions into lstResultSub and restarts the incremental fill. The
    /// caller is expected to clear lstSubMissionBinding first, as OnShowSubMission does.
    /// </summary>
    public void InitSubMission(UserMission uMission)
    {
        StopCoroutine("DelayAddSubMisstion");
        lstResultSub.Clear();
        List<UserMission> subList = uMission.SubMissionList;
        lstResultSub.AddRange(subList);
        StartCoroutine("DelayAddSubMisstion");
    }

    /// <summary>
    /// Appends one sub-mission controller at the end of each frame.
    /// </summary>
    IEnumerator DelayAddSubMisstion()
    {
        if (lstResultSub != null)
        {
            for (int i = 0; i < lstResultSub.Count; i++)
            {
                iconSubMissionController = new MissionItemController(lstResultSub[i], this);
                lstSubMissionBinding.Add(iconSubMissionController);
                yield return new WaitForEndOfFrame();
            }
        }
        else if (curIconController != null)
        {
            InitSubMission(curIconController.CurMission);
        }
    }

    #endregion
    #region Button Events
    /// <summary>
    /// Toggles between the available and completed mission scenes.
    /// </summary>
    public void OnShowCompletedMission()
    {
        if (IsDone)
        {
            SceneManager.Instance.SwitchState(ContextEnum.SCENE_MISSION);
        }
        else
        {
            SceneManager.Instance.SwitchState(ContextEnum.SCENE_MISSION_DONE);
        }
    }

    /// <summary>
    /// Each tab handler runs only when the tab changes and no animation is running. It collapses
    /// any open row, switches the tab, reloads and moves the selection frame. Page 1 reuses its
    /// cache unless data is stale.
    /// </summary>
    public void OnPage_ONE_Click()
    {
        if (CurPageStatus != MissionPageStatus.PageMain && IsDoneAnim)
        {
            ResetScene();
            if (listPoolSnap != null)
            {
                listPoolSnap.OnForceCollapse();
            }
            CurPageStatus = MissionPageStatus.PageMain;
            UpdateMission();
            SetFrameSelectPos();
        }
    }

    public void OnPage_TWO_Click()
    {
        if (CurPageStatus != MissionPageStatus.PageSub && IsDoneAnim)
        {
            ResetScene();
            if (listPoolSnap != null)
            {
                listPoolSnap.OnForceCollapse();
            }
            if (_isFirstShow)
            {
                _isRefreshData = true;
                _isFirstShow = false;
            }
            IsShowBadgeNew = false;
            CurPageStatus = MissionPageStatus.PageSub;
            UpdateMission();
            SetFrameSelectPos();
        }
    }

    public void OnPageGuildClick()
    {
        if (CurPageStatus != MissionPageStatus.PageGuild && IsDoneAnim)
        {
            ResetScene();
            if (listPoolSnap != null)
            {
                listPoolSnap.OnForceCollapse();
            }

            // The guild tab always refetches, unlike the other two tabs.
            _isRefreshData = true;
            CurPageStatus = MissionPageStatus.PageGuild;
            UpdateMission();
            SetFrameSelectPos();
        }
    }

    /// <summary>
    /// Chooses the lock dialog by feature flag: the lock-feature message takes priority over the
    /// push mission V2 dialog, and without either flag nothing shows.
    /// </summary>
    public void OnClickBlockMission()
    {
        if(VersionControl.IsApplyLockFeature)
           SceneManager.Instance.ShowMessageDialog(GameDefine.TITLE_MISSION_LOCK_PHRASE, GameDefine.BLOCK_PVP_MAX_LEVEL_MSG);
        else if(VersionControl.IsApplyPushMissionV2)
           SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_MESSAGE_PUSH_MISSION, null, GameDefine.BLOCK_MISSION_TITLE_NEW_PUSH_MISSION, string.Format(GameDefine.BLOCK_EDIT_TEAM_MSG, missionName_13), SF.Get<MissionService>().FindById(GameDefine.MISSION_VER2_13));
    }

    /// <summary>
    /// Moves the highlight frame onto the button of the current tab, with the guild button as the
    /// fallback for any other status.
    /// </summary>
    public void SetFrameSelectPos()
    {
        if (CurPageStatus == MissionPageStatus.PageMain)
        {
            FrameSelect.transform.localPosition = Page_ONE_Btn.transform.localPosition;
        }
        else if (CurPageStatus == MissionPageStatus.PageSub)
        {
            FrameSelect.transform.localPosition = Page_TWO_Btn.transform.localPosition;
        }
        else
        {
            FrameSelect.transform.localPosition = Page_Guild_Btn.transform.localPosition;
        }
    }

    /// <summary>
    /// A click on a main mission toggles its sub-missions. A click on any other mission is ignored
    /// unless a sub-mission panel is open, in which case it goes on to OnShowSubMission, which
    /// collapses the panel.
    /// </summary>
    public void OnClickCurMission(BindingContext m)
    {
        curIconController = m.DataInstance as MissionItemController;
        curObj = m.gameObject;
        CurSelectMission = curIconController.CurMission;

        if (CurSelectMission == null || CurSelectMission.MasterMission.SubType != SubTypeEnum.MAIN)
        {
            if (IsShowSubMission == false)
            {
                return;
            }
        }
        SoundManager._Instance.PlayClick();
        OnShowSubMission(CurSelectMission);
    }

    /// <summary>
    /// Toggles the expanded sub-mission panel for uMission. The row index is looked up first and
    /// defaults to 0 when the mission is not in the list. The lookup runs before the animation
    /// guard, so curIconController updates even when the call is rejected.
    /// </summary>
    public void OnShowSubMission(UserMission uMission)
    {
        int idxItem = 0;
        for (int i = 0; i < lstNormalMission.Count; i++)
        {
            if (uMission.Id == lstNormalMission[i].IdMission)
            {
                idxItem = i;
                curIconController = lstNormalMission[i];
                break;
            }
        }
        if (IsDoneAnim == false)
        {
            return;
        }
        IsDoneAnim = false;
        if (IsShowSubMission == false)
        {
            ShowPanelBtnGroup(false);
            // A manual expand grows and shifts the scroll rect here. An auto-snap already did that
            // in AutoSnap, but curObj was never set by a click, so the row is found among the
            // recorded GameObjects.
            if (!isAutoSnap)
            {
                ScrollRectMain.sizeDelta = new Vector2(ScrollRectMain.sizeDelta.x, ScrollRectMain.sizeDelta.y + HEIGHT_PER_MAIN_MISSION);
                LeanTween.moveLocalY(ScrollRectMain.gameObject, ScrollRectMain.localPosition.y + 82.5f, TIME_SLIDE);
            }
            else
            {
                foreach (var obj in curListGameObj)
                {
                    BindingContext bctx = obj.GetComponent<BindingContext>();
                    if (bctx != null)
                    {
                        MissionItemController con = bctx.DataInstance as MissionItemController;
                        if (con != null && con.IdMission == uMission.Id)
                        {
                            curObj = obj;
                            break;
                        }
                    }
                }
            }
            if (curObj != null)
            {
                // The panel is parented to the row and placed first among its siblings, so it
                // opens inside that row.
                expandPanel.transform.SetParent(curObj.transform);
                expandPanel.transform.SetAsFirstSibling();
            }
            // Cleared before InitSubMission refills it, because the fill only appends.
            lstSubMissionBinding.Clear();
            listPoolSnap.OnExpandList(idxItem);
            OnExpandItem(TIME_SLIDE, LeanTweenType.linear);
            LeanTween.scaleY(ScrollViewSubMission, 1, TIME_SLIDE);
            IsShowSubMission = true;
            InitSubMission(uMission);
            LeanTween.moveLocalY(ScrollRectSubMission.gameObject, -130, TIME_SLIDE);
            LeanTween.scaleY(ScrollViewSubMission, 0, TIME_SLIDE * 0.5f);
            IsShowBtnClose = true;
        }
        else
        {
            // The collapse path shrinks the sub-mission view first; ActiveScrollRect then resets
            // the layout once that tween completes.
            LeanTween.scaleY(ScrollViewSubMission, 0, TIME_SLIDE).setOnComplete(ActiveScrollRect);
            IsShowBtnClose = false;
        }
        if (curIconController != null)
        {
            curIconController.CheckMissionStatus();
        }
    }


    #endregion

    #region Utilties Method    
    /// <summary>
    /// Returns the view to its collapsed, idle state. It clears the selection and any pending snap
    /// or lock dialog, unlocks animations, hides the expand panel, restores the scroll rect and
    /// sets the scrollbar value back to 1.
    /// </summary>
    public void ResetScene()
    {
        isAutoSnap = false;
        IsDoneAnim = true;
        CurSelectMission = null;
        IsShowBtnClose = false;
        IsShowDialogLock = false;
        IsShowSubMission = false;
        setActiveGO(expandPanel.gameObject, false);
        ResetScrollRect();
        if (scrollBarMission != null)
            scrollBarMission.value = 1;
    }

    /// <summary>
    /// Tolerates null and skips the call when the object is already in the requested state.
    /// </summary>
    void setActiveGO(GameObject go, bool isActive)
    {
        if (go != null && go.activeSelf != isActive)
            go.SetActive(isActive);
    }

    /// <summary>
    /// Restores the size instantly, but tweens the position back so the shift from an expand
    /// animates out.
    /// </summary>
    public void ResetScrollRect()
    {
        ScrollRectMain.sizeDelta = sizeScrollMain;
        LeanTween.moveLocal(ScrollRectMain.gameObject, positionScrollRect, TIME_SLIDE_FAST);
        ShowPanelBtnGroup(true);

    }
   
    /// <summary>
    /// Makes the same 165 growth and 82.5 shift as a manual expand, but instantly. It then snaps
    /// the list to the mission's row, with index 0 when the mission is not found. Input on
    /// MyPageRealScene stays disabled until OnExpandComplete turns it back on.
    /// </summary>
    public void AutoSnap(UserMission uMission)
    {
        isAutoSnap = true;
        int idxItem = 0;
        for (int i = 0; i < lstNormalMission.Count; i++)
        {
            if (uMission.Id == lstNormalMission[i].IdMission)
            {
                idxItem = i;
                break;
            }
        }
        ScrollRectMain.sizeDelta = new Vector2(ScrollRectMain.sizeDelta.x, ScrollRectMain.sizeDelta.y + HEIGHT_PER_MAIN_MISSION);
        ScrollRectMain.localPosition = new Vector3(ScrollRectMain.localPosition.x, ScrollRectMain.localPosition.y + 82.5f, ScrollRectMain.localPosition.z);
        SceneManager.Instance.MyPageRealScene.EventControl.enabled = false;
        listPoolSnap.OnSnapToItemWithIdx(idxItem, true);
    }

    public void ShowPanelBtnGroup(bool isShow)
    {
        if (isShow)
        {
            LeanTween.scaleY(PanelGroupButton, 1, TIME_SLIDE_FAST);
        }
        else
        {
            LeanTween.scaleY(PanelGroupButton, 0, TIME_SLIDE_FAST);
        }
    }

    /// <summary>
    /// Completion handler of the collapse tween. It resets the layout, shrinks the expand panel,
    /// collapses the list and clears the sub-mission flag.
    /// </summary>
    public void ActiveScrollRect()
    {
        ResetScrollRect();
        OnCollapseItem(TIME_SLIDE, LeanTweenType.linear);
        listPoolSnap.OnCollapseList();
        IsShowSubMission = false;
    }

    /// <summary>
    /// Shows the panel and tweens its height from 0 to 1000. It also resets its local position and
    /// scale so it sits at the origin of the row it was just parented to.
    /// </summary>
    public void OnExpandItem(float time, LeanTweenType easeType = LeanTweenType.easeOutCubic)
    {
        setActiveGO(expandPanel.gameObject, true);
        LeanTween.value(expandPanel.gameObject, 0, 1000, time).setEase(easeType).setOnUpdate((float newVal) =>
        {
            if (expandPanel != null)
            {
                expandPanel.sizeDelta = new Vector2(expandPanel.sizeDelta.x, newVal);
            }
        });
        expandPanel.transform.localPosition = Vector3.zero;
        expandPanel.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
    }

    /// <summary>
    /// Tween callback from listPoolSnap. After a plain collapse it only unlocks animations. After
    /// an auto-snap it re-enables input and opens the selected mission's sub-missions, and clearing
    /// isAutoSnap afterwards makes that happen only once.
    /// </summary>
    void OnExpandComplete()
    {
        if (!isAutoSnap && !IsShowSubMission)
        {
            IsDoneAnim = true;
            return;
        }

        if (isAutoSnap && CurSelectMission != null)
        {
            SceneManager.Instance.MyPageRealScene.EventControl.enabled = true;
            OnShowSubMission(CurSelectMission);
            isAutoSnap = false;
        }
        IsDoneAnim = true;
    }

    /// <summary>
    /// Mirror of OnExpandItem: it tweens the height from 1000 to 0 and deactivates the panel when
    /// done.
    /// </summary>
    public void OnCollapseItem(float time, LeanTweenType easeType = LeanTweenType.easeOutCubic)
    {
        LeanTween.value(expandPanel.gameObject, 1000, 0, time).setEase(easeType).setOnUpdate((float newVal) =>
        {
            if (expandPanel != null)
            {
                expandPanel.sizeDelta = new Vector2(expandPanel.sizeDelta.x, newVal);
            }
        }).setOnComplete((object completed) =>
        {
            setActiveGO(expandPanel.gameObject, false);
        });
    }
    #endregion

	/// <summary>
	/// Without push mission V2 the guild tab is always unlocked. With it, the tab unlocks only when
	/// the user mission for MISSION_VER2_18 is done and the special-area check returns false. The
	/// method only ever sets the flag to true.
	/// </summary>
	public void CheckUnlockGuildMission()
	{
		if (!VersionControl.IsApplyPushMissionV2) 
		{
			IsShowGuildMission = true;
		} 
		else 
		{
			UserMission mission = SF.Get<MissionService>().GetUserMission(GameDefine.MISSION_VER2_18);

			if (mission != null && mission.StatusType == MissionStatusTypeEnum.DONE && !SF.Get<AreaService>().CheckStartInitSpecialArea()) {
				IsShowGuildMission = true;
			}
		}
	}

	/// <summary>
	/// Explains why the guild tab is locked, and does nothing once it is unlocked.
	/// </summary>
	public void OnBlockGuildMission()
	{
		if(!IsShowGuildMission)
		{			
			if(!VersionControl.IsApplyPushMissionV2)
				SceneManager.Instance.ShowMessageDialog(GameDefine.BLOCK_MISSION_OLD_USER, GameDefine.BLOCK_ARENA_OLD_USER);
			else
				SceneManager.Instance.ShowMessageDialog(GameDefine.BLOCK_GUILD_TITLE, GameDefine.BLOCK_RUNE_SHOP_MSG);
		}
	}
}
