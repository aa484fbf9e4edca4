/*
 * Scene view model for editing which stamps are placed in slots. It holds a set of slot controls
 * (StampIconControl) and a scrolling box of owned stamps bound through listStampIconBoxData. On
 * show it clears the new-stamp flag and checks expiry, then calls ShowPopUpExpired. That method
 * shows one expiry dialog per expired stamp, calling itself again from each dialog, and then
 * builds the box list frame by frame and refreshes every slot. Taps move a stamp into a slot
 * through StampService.EditStamp, swap stamps between slots, or clear a slot on a quick second
 * tap. Stamp change events refresh the view only while it is shown.
 */
using AppData;
using Foundation.Databinding.Model;
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Collections;

public class SceneEditStampViewModel : SceneContext
{
    #region Database

    #region local var
    private bool _isSelect = false;
    private bool _isHaveStamp = false;
    /// <summary>
    /// The bound box list; LoadUserStampBox fills it one item per frame.
    /// </summary>
    public ObservableCollection<StampIconBoxData> listStampIconBoxData = new ObservableCollection<StampIconBoxData>();
    private bool _isSortOrFilter = false;
    private string _statusSort;
    private bool _isBlockShopStamp = false;
    #endregion local var

    #region attribute
    public bool IsSelect
    {
        get { return _isSelect; }
        set { _isSelect = value; NotifyProperty("IsSelect", value); }
    }
    public bool IsHaveStamp
    {
        get { return _isHaveStamp; }
        set { _isHaveStamp = value; NotifyProperty("IsHaveStamp", value); }
    }
    public bool IsSortOrFilter
    {
        get { return _isSortOrFilter; }
        set
        {
            _isSortOrFilter = value;
            NotifyProperty("IsSortOrFilter", value);
            // Whatever value is assigned, the sort label is refreshed from the current
            // sortStampType; the filter type does not change the label.
            switch (sortStampType)
            {
                case SortStampType.NONE:
                    StatusSort = "標 準";
                    break;
                case SortStampType.LAST_RECEIVE:
                    StatusSort = "入手順";
                    break;
                case SortStampType.ALPHABET_JP:
                    StatusSort = "あいうえお順";
                    break;
            }
        }
    }
    public string StatusSort
    {
        get { return _statusSort; }
        set { _statusSort = value; NotifyProperty("StatusSort", value); }
    }

    public bool IsBlockShopStamp
    {
        get { return _isBlockShopStamp; }
        set { _isBlockShopStamp = value; NotifyProperty("IsBlockShopStamp", value); }
    }
    #endregion attribute
    #endregion Database
    #region logic
    public Transform frameSelect;
    public List<StampIconControl> listStampIconControl = new List<StampIconControl>();
    public GameObject scrollBar;
    public StampIconViewModel currentStampIconViewModel = null;
    public StampIconBoxData currentStampIconBoxData;
    StampIconControl currentStampSelect = null;
    public FilterStampType filterStampType = FilterStampType.ALL;
    public SortStampType sortStampType = SortStampType.NONE;
    float _alPhaValue = 0;
    /// <summary>
    /// Looked up once, when the instance is created.
    /// </summary>
    MissionService missionService = SF.Get<MissionService>();
    public string missionName_10 = string.Empty;

    void CheckScrollBar() {
        // The scroll bar is shown only when the box holds more than 16 stamps.
        GameUtil.ActiveObject(scrollBar, listStampIconBoxData != null && listStampIconBoxData.Count > 16);
    }

    public SceneEditStampViewModel() { }
    protected override FooterButtonType ActiveFooterButton { get { return FooterButtonType.MENU; } }

    public float AlPhaValue
    {
        get { return _alPhaValue; }
        set { _alPhaValue = value; NotifyProperty("AlPhaValue", value); }
    }

    bool isShow = false;
    long timeCurrent = 0;
    private Coroutine loadStampBoxCoroutine = null;
    public override bool IsReadyShow
    {
        get
        {
            // False from BeforeShow until LoadUserStampBox has added every stamp or found none.
            return _isReadyShow;
        }
    }
    public bool _isReadyShow = false;
    IEnumerator AlphaExpire()
    {
        // Fades AlPhaValue up over 0.6 s, waits, fades it down, waits again and restarts, so each
        // cycle lasts 1.8 s. BeforeHide cancels the tweens and stops the coroutine by name.
        LeanTween.value(gameObject, 0, 1, 0.6f).setOnUpdate(UpdateValue);
        yield return new WaitForSeconds(1.3f);
        LeanTween.value(gameObject, 1, 0, 0.6f).setOnUpdate(UpdateValue);
        yield return new WaitForSeconds(0.5f);
        StartCoroutine("AlphaExpire");
    }

    void UpdateValue(float val)
    {
        AlPhaValue = val;
    }
    public override void BeforeLoad()
    {
        base.BeforeLoad();
        RegisterListener<UserStamp>(this.OnUserStampChange);
    }
    void OnUserStampChange(UserStamp change)
    {
        // Events that arrive while the scene is hidden are ignored, because BeforeShow rebuilds
        // everything.
        if (isShow)
        {
            OnUserStampChangeAction();
        }
    }
    void OnUserStampChangeAction()
    {
        List<UserStamp> userStampExiperd = SF.Get<StampService>().GetExpiredStamp();
        // When stamps have expired, the selection is cleared and the expiry dialogs and list
        // rebuild run again. The slots are refreshed in either case.
        if (userStampExiperd != null && userStampExiperd.Count > 0)
        {
            ResetData();
            InitData();
        }
        StartCoroutine(LoadMonsterIsUsing());
    }
    public override void PassParams(params object[] args)
    {
        base.PassParams(args);
        CheckMissionForBlock();
    }
    public override void BeforeShow()
    {
        base.BeforeShow();
        _isReadyShow = false;
        UserPreferenceService userPreferenceService = SF.Get<UserPreferenceService>();
        // Opening the scene clears the new-stamp flag in user preferences.
        if(userPreferenceService.GetBool(GameDefine.IS_HAVE_NEW_STAMP))
        {
            userPreferenceService.SetBool(GameDefine.IS_HAVE_NEW_STAMP, false);
        }
        // Expiry is checked before ShowPopUpExpired reads the list of expired stamps.
        SF.Get<StampService>().CheckExpiredStamp();
        this.isShow = true;
        CheckIsSortOrFilter();
        ResetData();
        InitData();
        StartCoroutine("AlphaExpire");
    }
    void InitData()
    {
        ShowPopUpExpired();
    }
    /// <summary>
    /// Takes the last expired stamp in the list and removes it from the service. It then shows an
    /// expiry dialog whose callback calls this method again, so one dialog appears per expired
    /// stamp. The stamp with id "5" is removed without a dialog, and the method calls itself
    /// directly. When no expired stamps remain, the box list is rebuilt and every slot is
    /// refreshed.
    /// </summary>
    public void ShowPopUpExpired(params object[] args)
    {
        List<UserStamp> userStampExiperd = SF.Get<StampService>().GetExpiredStamp();
        if (userStampExiperd != null && userStampExiperd.Count > 0)
        {
            SF.Get<StampService>().RemoveExpiredStamp(userStampExiperd[userStampExiperd.Count - 1].GetId());
            if (userStampExiperd[userStampExiperd.Count - 1].GetId() != "5")
            {
                SceneManager.Instance.ShowDialogWithoutHandle(ContextEnum.DIALOG_STAMP_EXPIRE, DialogContext.CreateCallBacks(ShowPopUpExpired), userStampExiperd[userStampExiperd.Count - 1]);
            }
            else
            {
                ShowPopUpExpired();
            }
        }
        else
        {
            ResetData();
            List<UserStamp> listUserStampSort = SF.Get<StampService>().SortFilterStamp(filterStampType, sortStampType);
            // Any list build still running is stopped first, so that only one coroutine adds to
            // the collection.
            if (loadStampBoxCoroutine != null)
                StopCoroutine(loadStampBoxCoroutine);
            loadStampBoxCoroutine = StartCoroutine(LoadUserStampBox(listUserStampSort));
            StartCoroutine(LoadMonsterIsUsing());
            // If a main menu view model exists in the scene, it is asked to refresh from user
            // preferences.
            MainMenuViewModel mainMenuVM = GameObject.FindObjectOfType<MainMenuViewModel>();
            if (mainMenuVM != null)
                mainMenuVM.OnUserPreferenceChange();
        }
    }
    IEnumerator LoadUserStampBox(List<UserStamp> listUserStamp)
    {
        if (listUserStamp != null && listUserStamp.Count > 0)
        {
            IsHaveStamp = true;
            yield return null;
            // The yields before and after clearing spread the rebuild over several frames, and
            // each added item also takes one frame.
            listStampIconBoxData.Clear();
            yield return null;
            for (int i = 0; i < listUserStamp.Count; i++)
            {
                StampIconBoxData StampIconBoxData = new StampIconBoxData(listUserStamp[i]);
                // StampIconBoxData defines no equality of its own, so Contains compares references
                // and every new wrapper gets added.
                if (!listStampIconBoxData.Contains(StampIconBoxData))
                {
                    listStampIconBoxData.Add(StampIconBoxData);
                    yield return null;
                }
            }
            _isReadyShow = true;
        }
        else
        {
            IsHaveStamp = false;
            _isReadyShow = true;
        }
        CheckScrollBar();
    }
    IEnumerator LoadMonsterIsUsing()
    {
        // Refreshes each slot control from the service, one slot per frame.
        for (int i = 0; i < listStampIconControl.Count; i++)
        {
            listStampIconControl[i].OnUserStampChange();
            yield return null;
        }
    }

    public override void BeforeHide()
    {
        base.BeforeHide();
		LeanTween.cancel(gameObject);
        StopCoroutine("AlphaExpire");
    }
    #region CLICK

    /// <summary>
    /// Handles a tap on a slot control. A second tap within 250 ms on a filled slot, when no slot
    /// or that same slot is selected, clears the slot through ResetStampPosition. Otherwise:
    /// tapping the selected slot deselects it; if the selected slot is filled, its stamp moves to
    /// the tapped slot; if an empty slot is selected and a filled one is tapped, that stamp moves
    /// into the selected slot; if a box item is chosen, it goes into the tapped slot; failing all
    /// of these, the tapped slot becomes selected.
    /// </summary>
    public void OnSelectStamp(StampIconControl stampIconControl)
    {
        if (TimeHelper.ConvertDateTimeToMiliseconds(DateTime.Now) - timeCurrent < 250 && stampIconControl.UserStamp != null)
        {
            if (currentStampSelect == null || ((currentStampSelect != null) && currentStampSelect.positionStamp == stampIconControl.positionStamp))
            {
                SF.Get<StampService>().ResetStampPosition(stampIconControl.UserStamp.Id);
                timeCurrent = TimeHelper.ConvertDateTimeToMiliseconds(DateTime.Now);
                IsSelect = false;
                currentStampSelect = null;
                return;
            }
        }
        if (currentStampSelect != null && currentStampSelect.positionStamp == stampIconControl.positionStamp)
        {
            IsSelect = false;
            currentStampSelect = null;
        }
        else if (currentStampSelect != null && currentStampSelect.UserStamp != null)
        {
            // EditStamp takes a position counted from one, hence positionStamp + 1; slot control 0
            // is position 1.
            SF.Get<StampService>().EditStamp(currentStampSelect.UserStamp.Id, stampIconControl.positionStamp + 1);
            ResetData();
        }
        else if (currentStampSelect != null && currentStampSelect.UserStamp == null && stampIconControl.UserStamp != null)
        {
            SF.Get<StampService>().EditStamp(stampIconControl.UserStamp.Id, currentStampSelect.positionStamp + 1);
            ResetData();
        }
        else if (currentStampSelect == null || ((currentStampSelect != null) && stampIconControl.positionStamp != (currentStampSelect.positionStamp)))
        {
            // A stamp chosen in the box comes before selecting the slot.
            if (currentStampIconBoxData != null)
            {
                SF.Get<StampService>().EditStamp(currentStampIconBoxData.Id, stampIconControl.positionStamp + 1);
                ResetData();
            }
            else
            {
                if (!IsSelect)
                {
                    IsSelect = true;
                }
                // The selection frame is moved under the tapped slot, keeping its local layout. It
                // is placed at sibling index 0, so it draws behind the slot's other children.
                frameSelect.SetParent(stampIconControl.transform, false);
                frameSelect.SetSiblingIndex(0);
                currentStampSelect = stampIconControl;
            }
        }
        // Recorded after every handled tap (the early return records its own time) as the
        // reference for the 250 ms double-tap check.
        timeCurrent = TimeHelper.ConvertDateTimeToMiliseconds(DateTime.Now);
    }
    public void OnClickSortStamp()
    {
        SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_SORT_STAMP, DialogContext.CreateCallBacks(OnSortStampCallBack), filterStampType, sortStampType);
    }
    public void OnSortStampCallBack(params object[] args)
    {
        FilterStampType filterStampTypex = (FilterStampType)args[0];
        SortStampType sortStampTypex = (SortStampType)args[1];
        // Nothing is rebuilt when the sort dialog returns the same filter and sort as before.
        if (filterStampTypex != filterStampType || sortStampTypex != sortStampType)
        {
            filterStampType = filterStampTypex;
            sortStampType = sortStampTypex;
            List<UserStamp> listUserStampSort = SF.Get<StampService>().SortFilterStamp(filterStampType, sortStampType);
            if (loadStampBoxCoroutine != null)
                StopCoroutine(loadStampBoxCoroutine);
            loadStampBoxCoroutine = StartCoroutine(LoadUserStampBox(listUserStampSort));
            CheckIsSortOrFilter();
        }
    }
    public void OnClickStampShop()
    {
        SceneManager.Instance.SwitchState(ContextEnum.SCENE_STAMP_EXCHANGE);
    }
    public void OnClickStampBox(StampIconViewModel stampIconViewModel)
    {
        // A stamp already placed in a slot cannot be chosen from the box.
        if (stampIconViewModel.stampIconBoxData.UserStamp != null && stampIconViewModel.stampIconBoxData.UserStamp.IsUsing)
        {
            return;
        }
        // When a slot is selected, the tapped box stamp goes straight into that slot.
        if (currentStampSelect != null)
        {
            SF.Get<StampService>().EditStamp(stampIconViewModel.stampIconBoxData.UserStamp.Id, currentStampSelect.positionStamp + 1);
            ResetData();
            return;
        }
        // Tapping a different box item moves the highlight to it; tapping the current item again
        // clears the box selection.
        if ((currentStampIconViewModel == null) || (currentStampIconBoxData.Id != stampIconViewModel.stampIconBoxData.Id))
        {
            if (currentStampIconViewModel != null)
            {
                currentStampIconViewModel.IsSelect = false;
            }
            currentStampIconBoxData = stampIconViewModel.stampIconBoxData;
            currentStampIconViewModel = stampIconViewModel;
            currentStampIconViewModel.IsSelect = true;
        }
        else
        {
            HideSelectInStampBox();
        }
    }
    #endregion CLICK
    private void HideSelectInStampBox()
    {
        if (currentStampIconViewModel != null)
        {
            currentStampIconViewModel.IsSelect = false;
        }
        currentStampIconViewModel = null;
        currentStampIconBoxData = null;
    }
    /// <summary>
    /// Clears both the slot selection and the box selection; it is called after each edit so that
    /// no old selection remains.
    /// </summary>
    public void ResetData()
    {
        IsSelect = false;
        currentStampSelect = null;
        HideSelectInStampBox();
    }

    public override void AfterHide()
    {
		base.AfterHide();
        IsSortOrFilter = false;
        // From here on, stamp change events are ignored until the next BeforeShow.
        isShow = false;
    }
    void CheckIsSortOrFilter()
    {
        if (filterStampType != FilterStampType.ALL || sortStampType != SortStampType.NONE)
        {
            IsSortOrFilter = true;
        }
        else
        {
            IsSortOrFilter = false;
        }
    }

    void CheckMissionForBlock()
    {
        IsBlockShopStamp = false;
        // The shop is blocked only when the push-mission feature is on and mission MISSION_VER2_10
        // exists and is not DONE. That mission's start title is kept for the block message.
        if (VersionControl.IsApplyPushMissionV2)
        {
            UserMission userMission = missionService.GetUserMission(GameDefine.MISSION_VER2_10);
            if (userMission != null && userMission.StatusType != MissionStatusTypeEnum.DONE)
            {
                missionName_10 = userMission.MasterMission.PopupStartTitle;
                IsBlockShopStamp = true;
            }
        }
    }

    public void OnClickBtnBlock()
    {
        if (VersionControl.IsApplyPushMissionV2)
        {
            // Shows the block message, naming the mission that CheckMissionForBlock stored.
            SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_MESSAGE_PUSH_MISSION, null, GameDefine.BLOCK_STAMP_SHOP_TITLE_NEW_PUSH_MISSION, string.Format(GameDefine.BLOCK_EDIT_TEAM_MSG, missionName_10), missionService.FindById(GameDefine.MISSION_VER2_10));
        }
    }
    #endregion logic
}
