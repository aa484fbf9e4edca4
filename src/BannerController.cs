/*
 * Runs a banner area in one of two layouts. For the QUEST placement it shows one banner plus a
 * quest banner scroller; otherwise it shows a looping carousel of banner items with page dots,
 * arrows and an end-date label. Taps on the banners launch apps, open URLs or web views, or switch
 * scenes. PassParams should run before any tap, because it fills the static mission flags and
 * BlockLink that the click and navigation code read. BeforeShow loads the content and BeforeHide
 * removes the dots and stops the quest scroller. The static OnHandleOpenScene path gates
 * navigation on mission, battle and animation state, and stores a stage link's area in userArea,
 * which the static dialog callbacks later use to route into single or multi quest scenes.
 */
using UnityEngine;
using System.Collections;
using System;
using UnityEngine.UI;
using GarveTec;
using Foundation.Databinding.Model;
using Foundation.Databinding;
using System.Collections.Generic;
using AppData;

/// <summary>
/// Banner view context; the layout it uses and the banners it loads depend on placeBanner.
/// </summary>
[BasicView]
public class BannerController : ModuleContext
{
    /// <summary>
    /// Placement key. Its name goes through ToString to the banner service as the context key, so
    /// each name must match a context that service knows. QUEST selects the single-banner layout in
    /// BeforeShow, and every other value selects the carousel.
    /// </summary>
    public enum PlaceBanner
    {
        NONE,
        MY_PAGE,
        FRIEND,
        QUEST,
        INVITE_FRIEND,
        MY_PAGE_CRM,
    };

    /// <summary>
    /// Set per instance in the inspector; MY_PAGE is used when nothing else is chosen.
    /// </summary>
    public PlaceBanner placeBanner = PlaceBanner.MY_PAGE;

    /// <summary>
    /// Resolved once when the component is constructed, not on each show.
    /// </summary>
    private BannerService bannerService = SF.Get<BannerService>();
    /// <summary>
    /// When this is not NONE, every carousel tap switches to this scene and ignores the tapped
    /// item's own link type.
    /// </summary>
    public ContextEnum customScene = ContextEnum.NONE;
    /// <summary>
    /// Items currently shown by the carousel. InitBannerContent refills this same collection in
    /// place, so the setter below only runs when a whole new collection is assigned.
    /// </summary>
    private ObservableCollection<MasterBannerItem> _listBannerItem = new ObservableCollection<MasterBannerItem>();

    public ObservableCollection<MasterBannerItem> ListBannerItem
    {
        get { return _listBannerItem; }
        set
        {
            _listBannerItem = value;
            // Raises the binding notification so bound views pick up the replacement collection.
            NotifyProperty("ListBannerItem", value);
        }
    }

    private string _endDate = string.Empty;

    public string EndDate
    {
        get { return _endDate; }

        set
        {
            // Wraps the assigned raw date in a fixed label template, so reading EndDate returns
            // the labelled text, not the value that was assigned.
            _endDate = string.Format("期限 {0}まで", value);
            NotifyProperty("EndDate", _endDate);
        }
    }

    private bool _isShowEndDate = false;

    public bool IsShowEndDate
    {
        get { return _isShowEndDate; }

        set
        {
            _isShowEndDate = value;
            // Bound to the visibility of the end-date label; OnCheckShowEndTime sets it per page
            // from the service's flag list.
            NotifyProperty("IsShowEndDate", _isShowEndDate);
        }
    }

    /// <summary>
    /// Hidden together with this object when no banner is available for the placement.
    /// </summary>
    public GameObject bannerHolder;

    /// <summary>
    /// Carousel driver; onInitScrollLoop copies the slide settings below into it before calling
    /// Init.
    /// </summary>
    public ScrollRectSnapLoop scrollSnapLoop;
    /// <summary>
    /// Besides gating OnBannerItemClick, this decides whether coverGo is shown (shown when clicks
    /// are off).
    /// </summary>
    public bool canClickBanner = true;
    public bool isShowArrow = true;
    public bool isShowDot = true;
    /// <summary>
    /// This and isAutoSlide are forced to false by onInitScrollLoop when fewer than two banners
    /// load, and they stay false on later shows of the same instance.
    /// </summary>
    public bool isInteraction = true;
    public float snapSpeed = 15.0f;
    public bool isAutoSlide = true;
    public float timeAutoSlide = 5.0f;
    public ScrollRect scroll;
    public GameObject btnNext;
    public GameObject btnPrev;
    public GameObject dotPrefab;
    public GameObject dotHolder;
    /// <summary>
    /// Overlay that is active exactly when canClickBanner is false.
    /// </summary>
    public GameObject coverGo;
    public Color activeColour;
    public Color deactiveColour;
    /// <summary>
    /// Swapped onto the current page's dot by setActiveDot; deactiveSprite goes on all the others.
    /// </summary>
    public Sprite activeSprite;
    public Sprite deactiveSprite;

    float targetH = 150.0f;

    /// <summary>
    /// Item count from the last carousel load; 0 or 1 turns arrows, dots and sliding off.
    /// </summary>
    private int numBanner = 0;

    /// <summary>
    /// Shared index into ListBannerItem, dotList and the service's end-date lists; only
    /// setActiveDot changes it.
    /// </summary>
    private int curPage = 0;

    /// <summary>
    /// Static fields below are shared by every instance and by the static navigation methods, not
    /// held per banner.
    /// </summary>
    private static string missionName_13 = string.Empty;
    /// <summary>
    /// Area picked by the last stage link in OnOpenScene; the static dialog callbacks read it, and
    /// BeforeShow clears it.
    /// </summary>
    private static AppData.UserArea userArea = null;

    /// <summary>
    /// Set by CheckNotDoneMission; true blocks multi play (mission 9) or non-normal areas (mission
    /// 13) with a push-mission dialog.
    /// </summary>
    private static bool isNotDoneMission_9;
    private static bool isNotDoneMission_13;
    /// <summary>
    /// True while the current my-page push mission is one of the five listed in CheckForceMission;
    /// OPEN_SCENE banner links do nothing then.
    /// </summary>
    public static bool BlockLink = false;

    /// <summary>
    /// Optional quest scroller, initialised only in the QUEST layout and stopped on hide.
    /// </summary>
    public LoopScrollBannerQuest LoopScrollBannerQuest;
    public GameObject ModuleMultiBanner;
    public GameObject ModuleSingleBanner;

    private string _singleBannerId = string.Empty;
    /// <summary>
    /// Battle type of the single quest banner, passed to the quest event dialog on tap.
    /// </summary>
    private BattleTypeEnum _eventType = BattleTypeEnum.NONE;
    public string SingleBannerId
    {
        get { return _singleBannerId; }
        set
        {
            _singleBannerId = value;
            NotifyProperty("SingleBannerId", value);
        }
    }

    /// <summary>
    /// Banner shown in the QUEST layout; null means no banner was found and taps only log an error.
    /// </summary>
    MasterBanner curBanner;

    public override void BeforeLoad()
    {
        base.BeforeLoad();
    }

    /// <summary>
    /// One dot per loaded item, in item order, so a page index is also a dot index.
    /// </summary>
    private List<GameObject> dotList = new List<GameObject>();

    /// <summary>
    /// Refreshes the static mission state each time parameters arrive, before the view is shown and
    /// tapped.
    /// </summary>
    public override void PassParams(params object[] args)
    {
        base.PassParams(args);
        //check version
        if (VersionControl.IsApplyPushMissionV2) {
            // The mission name is only needed for the lock message built in OnOpenScene, so it is
            // fetched only under push mission v2.
            missionName_13 = SF.Get<MissionService>().GetMissionName(GameDefine.MISSION_VER2_13);
        }
        CheckNotDoneMission();
        CheckForceMission();
    }

    /// <summary>
    /// Chooses the layout: QUEST builds the single banner synchronously; every other placement
    /// starts the carousel coroutine.
    /// </summary>
    public override void BeforeShow()
    {
        base.BeforeShow();
        // Drops any area left over from an earlier stage link, so callbacks cannot act on a stale
        // area.
        userArea = null;
        if (placeBanner == PlaceBanner.QUEST) {
            InitBannerSingle();
        }
        else {
            // Only toggles the cover when its state disagrees with canClickBanner, which leaves it
            // untouched when it is already right.
            if (coverGo.activeSelf == this.canClickBanner) {
                coverGo.SetActive(!this.canClickBanner);
            }

            // Flags the snap loop as live before content arrives; BeforeHide clears the flag
            // again.
            scrollSnapLoop.IsInit = true;
            StartCoroutine(InitBannerContent());
        }
    }

    /// <summary>
    /// Removes the dots here as well, so a later show rebuilds them instead of adding to them.
    /// </summary>
    public override void BeforeHide()
    {
        base.BeforeHide();
        ClearDot();
        scrollSnapLoop.IsInit = false;
        if (LoopScrollBannerQuest != null) {
            LoopScrollBannerQuest.StopAutoMove();
            LoopScrollBannerQuest.ClearCacheImage();
        }
    }

    /// <summary>
    /// Both flags are reset first, so without push mission v2 neither of them blocks anything.
    /// </summary>
    public void CheckNotDoneMission()
    {
        isNotDoneMission_13 = false;
        isNotDoneMission_9 = false;
        if (VersionControl.IsApplyPushMissionV2) {
            // The flag is set when the unlock check returns false, meaning that mission is not yet
            // cleared.
            if (SF.Get<MissionService>().CheckUnlockState(GameDefine.MISSION_VER2_13, false) == false) {
                isNotDoneMission_13 = true;
            }

            if (SF.Get<MissionService>().CheckUnlockState(GameDefine.MISSION_VER2_9, false) == false) {
                isNotDoneMission_9 = true;
            }
        }
    }

    /// <summary>
    /// Compares the current my-page push mission against a fixed list of five missions; any match
    /// sets BlockLink, and a null mission leaves it false.
    /// </summary>
    public void CheckForceMission()
    {
        BlockLink = false;
        if (VersionControl.IsApplyPushMissionV2) {
            List<string> lstMission = new List<string>() { GameDefine.MISSION_VER2_2, GameDefine.MISSION_VER2_5, GameDefine.MISSION_VER2_10, GameDefine.MISSION_VER2_12, GameDefine.MISSION_VER2_13 };
            var userMission = SF.Get<MissionService>().CheckPushMission(SceneTypeEnum.MY_PAGE);
            if (userMission != null) {
                for (int i = 0; i < lstMission.Count; i++) {
                    if (userMission.Id == lstMission[i]) {
                        BlockLink = true;
                        break;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Destroys every dot object and then empties the list, keeping dotList and dotHolder in step.
    /// </summary>
    private void ClearDot()
    {
        foreach (var itemDot in dotList) {
            GameUtil.DestroyObj(itemDot);
        }
        dotList.Clear();
    }

    /// <summary>
    /// Loads the carousel. It clears old dots, shows the multi layout, fetches the placement's
    /// banner, then fills items and dots one for one and configures the scroller; with no items it
    /// hides this object and bannerHolder.
    /// </summary>
    IEnumerator InitBannerContent()
    {
        ClearDot();

        gameObject.SetActive(true);

        Battle.Utils.ActiveObject(ModuleMultiBanner, true);
        Battle.Utils.ActiveObject(ModuleSingleBanner, false);

        MasterBanner banner = bannerService.GetListBannerInContext(placeBanner.ToString());
        // In a Unity coroutine, yielding a plain object resumes on a later frame, so the banner is
        // read only after that pause.
        yield return banner;

        if (banner != null && banner.MasterBannerItemList.Count > 0) {
            // The collection is reused and cleared, so bindings to ListBannerItem keep working and
            // items from the previous load do not remain.
            ListBannerItem.Clear();
            for (int i = 0; i < banner.MasterBannerItemList.Count; i++) {
                MasterBannerItem itemBanner = banner.MasterBannerItemList[i];
                ListBannerItem.Add(itemBanner);
                // One dot per item; for example, three items give three dots, with indexes 0 to 2
                // matching the pages.
                OnAddDot();
            }

            OnCheckShowEndTime(curPage);
            // The count is taken after the fill, because onInitScrollLoop decides layout from it.
            numBanner = ListBannerItem.Count;
            onInitScrollLoop();
        } else {
            gameObject.SetActive(false);
            bannerHolder.SetActive(false);
        }
    }

    /// <summary>
    /// With one banner, arrows, dots, sliding and dragging are turned off but the scroller still
    /// shows that banner. With zero, this object is deactivated and the scroller is not
    /// initialised. With two or more, arrows and dots follow the inspector switches.
    /// </summary>
    void onInitScrollLoop()
    {
        if (numBanner < 2) {
            btnNext.SetActive(false);
            btnPrev.SetActive(false);
            dotHolder.SetActive(false);
            isAutoSlide = false;
            isInteraction = false;
            if (numBanner <= 0) {
                base.gameObject.SetActive(false);
            }
        } else {
            btnNext.SetActive(isShowArrow);
            btnPrev.SetActive(isShowArrow);
            dotHolder.SetActive(isShowDot);
        }

        if (numBanner > 0) {
            // Settings are pushed before Init so the scroller starts with them.
            scrollSnapLoop.isAutoSlide = isAutoSlide;
            scrollSnapLoop.timeAutoSlide = timeAutoSlide;
            scrollSnapLoop.isInteraction = isInteraction;
            scrollSnapLoop.Init(ListBannerItem);
        }
    }

    /// <summary>
    /// Bound to the arrow buttons; it only forwards to the scroller's horizontal page step.
    /// </summary>
    public void OnMovePage(bool isNext)
    {
        if (isNext) {
            scrollSnapLoop.OnNextPageH();
        } else {
            scrollSnapLoop.OnPrevPageH();
        }
    }

    /// <summary>
    /// Creates a dot under dotHolder. Passing false to SetParent keeps the prefab's local layout
    /// instead of its world position, and the scale is then reset to one.
    /// </summary>
    public void OnAddDot()
    {
        GameObject itemDot = Instantiate(dotPrefab);
        itemDot.transform.SetParent(dotHolder.transform, false);
        itemDot.transform.localScale = Vector3.one;
        itemDot.SetActive(true);
        dotList.Add(itemDot);
    }

    /// <summary>
    /// Highlights the dot for the scroller's current page and refreshes the end date. It does
    /// nothing with fewer than two dots, so curPage stays 0 in that case.
    /// </summary>
    public void setActiveDot()
    {
        if (dotList.Count < 2)
            return;
        for (int i = 0; i < dotList.Count; i++)
            ((Transform)dotList[i].transform).GetComponent<Image>().sprite = deactiveSprite;

        // The looping scroller's index can run past the real item count, and one wrap brings it
        // back. For example, with 3 dots an index of 4 gives 4 - 3 = 1, while an index of 2 stays
        // 2.
        curPage = scrollSnapLoop.curIndex;
        if (curPage > dotList.Count - 1) {
            curPage -= dotList.Count;
        }

        OnCheckShowEndTime(curPage);
        ((Transform)dotList[curPage].transform).GetComponent<Image>().sprite = activeSprite;
    }

    /// <summary>
    /// Updates EndDate and IsShowEndDate from the service's parallel lists, but only while banners
    /// are loaded and the index is inside the end-date list; otherwise the previous values remain.
    /// </summary>
    private void OnCheckShowEndTime(int idx)
    {
        if (numBanner > 0 && idx < bannerService.ListEndDate.Count && idx >= 0) {
            EndDate = TimeHelper.TimeSpanToFullDateTime(bannerService.ListEndDate[curPage]);
            IsShowEndDate = bannerService.ListShowEndDate[curPage];
        }
    }

    public void OnClickTest()
    {
    }

    /// <summary>
    /// Tap handler for a carousel page. It is ignored when clicks are off. A customScene overrides
    /// the item's own link, and in either case the click is counted in the friend scene.
    /// </summary>
    public void OnBannerItemClick()
    {
        if (!canClickBanner)
            return;

        // With customScene set, every page leads to the same scene, so no item is looked up.
        if (customScene != ContextEnum.NONE) {
            if (SceneManager.Instance.CurrentState.ContextEnum == ContextEnum.SCENE_FRIEND) {
                // Both branches count the tap as a COUNT_USER_CLICK analytics event from the
                // friend scene; this branch has no banner id, the item branch adds one.
                CountUserClickAction action = new CountUserClickAction(CountUserClickAction.ClickTargetTypeEnum.BANNER_FRIEND);
                action.Write();
                LANBETOLogBuilder logBuilder = new LANBETOLogBuilder();
                logBuilder.SetName("COUNT_USER_CLICK")
                    .Append("click_target_type", action.ClickTargetType)
                    .Append("target_value", action.TargetValue)
                    .Append("raw_value", action.RawValue);

                LANBETOLog.LogEvent(logBuilder);
            }

            // The invite-friend scene is reached only when that feature is enabled in game
            // settings; otherwise the tap ends after logging.
            if (customScene == ContextEnum.SCENE_INVITE_FRIEND && !AppData.GameSetting.IsFeatureEnable(AppData.FEATURE.INVITE_FRIEND_BUTTON)) {
                return;
            }

            SceneManager.Instance.SwitchState(customScene);
        } else {
            // curPage follows the visible page through setActiveDot, so this is the banner under
            // the user's finger.
            MasterBannerItem itemBanner = ListBannerItem[curPage];
            if (SceneManager.Instance.CurrentState.ContextEnum == ContextEnum.SCENE_FRIEND) {
                CountUserClickAction action = new CountUserClickAction(CountUserClickAction.ClickTargetTypeEnum.BANNER_FRIEND, itemBanner.Id);
                action.Write();
                LANBETOLogBuilder logBuilder = new LANBETOLogBuilder();
                logBuilder.SetName("COUNT_USER_CLICK")
                    .Append("click_target_type", action.ClickTargetType)
                    .Append("target_value", action.TargetValue)
                    .Append("raw_value", action.RawValue);

                LANBETOLog.LogEvent(logBuilder);
            }

            // Dispatches on the item's link type. Link types not listed here fall to the default
            // branch and do nothing.
            switch (itemBanner.LinkType) {
                case LinkTypeEnum.OPEN_APP:
                    Logger.LogMe("schema: " + itemBanner.AppAdrObj.Schema + " url: " + itemBanner.AppAdrObj.InstalUrl);
                    AndroidInterface.Instance.OpenApp(itemBanner.AppAdrObj.Schema, itemBanner.AppAdrObj.InstalUrl);
                    break;

                case LinkTypeEnum.OPEN_SCENE:
                    //check missionV2 => overide
                    if (!BlockLink) {
                        // The scene name is the enum name of the item's app type, which the string
                        // overload maps to a context. The returned success flag is not used here.
                        OnHandleOpenScene(itemBanner.SceneObj.AppType.ToString(), itemBanner.SceneObj.ExtraParam);
                    }
                    break;

                case LinkTypeEnum.URL:
                    Logger.Log("open url");
                    // Opens the link in the system browser via Unity.
                    Application.OpenURL(itemBanner.Url);
                    break;

                case LinkTypeEnum.WEBVIEW:
                    // Shows the link inside the in-app contact dialog rather than the browser.
                    SceneManager.Instance.ShowDialogWithoutHandle(ContextEnum.DIALOG_CONTACT_US, null, itemBanner.Url);
                    break;

                default:
                    break;
            }
        }
    }

    
    /// <summary>
    /// Maps an app type name to a scene, then runs the shared gated navigation. A name that is not
    /// an AppTypeEnum member makes Enum.Parse throw.
    /// </summary>
    public static bool OnHandleOpenScene(string sceneName, string param)
    {
        ContextEnum scene = getSceneName(getAppType(sceneName));
        return OnOpenScene(scene, param);
    }
    
    /// <summary>
    /// For callers that already hold a context; it skips the name mapping.
    /// </summary>
    public static bool OnHandleOpenScene(ContextEnum context, string param)
    {   
        return OnOpenScene(context, param);
    }
    
    /// <summary>
    /// Navigates to a scene from a banner-style link and returns false when it is blocked or has
    /// nothing to open. The blocks are: a forced push mission, an unfinished high-bond mission,
    /// being in battle, a running scene animation, or a stage link without a valid area. Stage
    /// links open the material detail dialog instead of switching scenes.
    /// </summary>
    private static bool OnOpenScene(ContextEnum context, string param)
    {
        // Repeats the CheckForceMission test live rather than reading BlockLink, so static callers
        // are blocked too.
        if (VersionControl.IsApplyPushMissionV2) {
            List<string> lstMission = new List<string>() { GameDefine.MISSION_VER2_2, GameDefine.MISSION_VER2_5, GameDefine.MISSION_VER2_10, GameDefine.MISSION_VER2_12, GameDefine.MISSION_VER2_13 };
            var userMission = SF.Get<MissionService>().CheckPushMission(SceneTypeEnum.MY_PAGE);
            if (userMission != null) {
                for (int i = 0; i < lstMission.Count; i++) {
                    if (userMission.Id == lstMission[i]) {
                        return false;
                    }
                }
            }
        }
        
        var missionService = SF.Get<MissionService>();
        AppData.UserMission missionHighBond;
        // Which high-bond mission gates navigation depends on the push mission version. A missing
        // mission does not block, and one that is not COMPLETED or DONE does.
        if (!VersionControl.IsApplyPushMissionV2) { missionHighBond = missionService.GetUserMission(GameDefine.MISSION_4); }
        else { missionHighBond = missionService.GetUserMission(GameDefine.MISSION_VER2_4); }
        //check mission
        if (missionHighBond != null && missionHighBond.StatusType != MissionStatusTypeEnum.COMPLETED && missionHighBond.StatusType != MissionStatusTypeEnum.DONE) {
            return false;
        }

        // Scene switches are refused during battle.
        if (SceneManager.Instance.CurrentState.ContextEnum == ContextEnum.SCENE_BATTLE) {
            return false;
        }

        // Navigating while the current scene is animating is refused.
        if (SceneManager.Instance.IsSceneAnimation(SceneManager.Instance.CurrentState.ContextEnum)) {
            return false;
        }

        // Stage links need the area id in param. The area must exist and have a drop monster
        // before its detail dialog is shown.
        if (context == ContextEnum.SCENE_STAGE) {
            if (!String.IsNullOrEmpty(param)) {
                AreaService areaService = SF.Get<AreaService>();
                // Stored statically so the detail dialog's callbacks (OnOkPlayEvent,
                // OnCloseSelectType and the ticket handlers) can route to this area later.
                userArea = areaService.FindById(param);

                // Dialogs that may sit on top are closed first, so the material detail dialog is
                // not hidden behind news, quest-event or web-view dialogs.
                if (userArea != null && userArea.DropMonster != null) {
                    if (SceneManager.Instance.CheckShowingDialog(ContextEnum.DIALOG_NEWS)) {
                        SceneManager.Instance.HideDialog(ContextEnum.DIALOG_NEWS, true);
                    }
                    if (SceneManager.Instance.CheckShowingDialog(ContextEnum.DIALOG_QUEST_EVENT_TYPE)) {
                        SceneManager.Instance.HideDialog(ContextEnum.DIALOG_QUEST_EVENT_TYPE, true);
                    }
                    if (SceneManager.Instance.CheckShowingDialog(ContextEnum.DIALOG_WEB_VIEW)) {
                        SceneManager.Instance.HideDialog(ContextEnum.DIALOG_WEB_VIEW, true);
                    }
                    
                    SceneManager.Instance.ShowDialogWithoutHandle(ContextEnum.DIALOG_MATERIAL_DETAIL, null, userArea, true);
                    
                    // Logged only after the dialog opens; the target value carries the area id.
                    CountUserClickAction action = new CountUserClickAction(CountUserClickAction.ClickTargetTypeEnum.WEBVIEW, "AREA ID : " + param);
                    action.Write();
                    LANBETOLogBuilder logBuilder = new LANBETOLogBuilder();
                    logBuilder.SetName("COUNT_USER_CLICK")
                        .Append("click_target_type", action.ClickTargetType)
                        .Append("target_value", action.TargetValue)
                        .Append("raw_value", action.RawValue);

                    LANBETOLog.LogEvent(logBuilder);
                } else {
                    Logger.Log("User Area is null");
                    return false;
                }
            } else {
                Logger.Log("Extra Param with Area ID is null");
                return false;
            }
        } else {
            // A non-stage link with a param passes it to the scene, except mission detail, which
            // resolves the param as a mission id.
            if (!String.IsNullOrEmpty(param)) {
                if (context == ContextEnum.SCENE_MISSION_DETAIL) {
                    var userMission = missionService.GetUserMission(param);
                    CountUserClickAction action = new CountUserClickAction(CountUserClickAction.ClickTargetTypeEnum.WEBVIEW, "MISSION ID : " + param);
                    action.Write();
                    LANBETOLogBuilder logBuilder = new LANBETOLogBuilder();
                    logBuilder.SetName("COUNT_USER_CLICK")
                        .Append("click_target_type", action.ClickTargetType)
                        .Append("target_value", action.TargetValue)
                        .Append("raw_value", action.RawValue);

                    LANBETOLog.LogEvent(logBuilder);

                    // A mission that is missing or inactive opens nothing, yet the method still
                    // returns true.
                    if (userMission != null && userMission.IsActived) {
                        if (userMission.MasterMission != null && userMission.MasterMission.SubType != SubTypeEnum.NONE) {
                            // A MAIN mission opens its own page; a SUB mission opens its parent
                            // main mission's page. In both cases a done mission goes to the done
                            // scene with a trailing true argument, and a mission not yet done goes
                            // to the mission scene.
                            if (userMission.MasterMission.SubType == SubTypeEnum.MAIN) {
                                if (userMission.IsDoneMission) {
                                    //open done mission
                                    SceneManager.Instance.SwitchState(ContextEnum.SCENE_MISSION_DONE, userMission.MasterMission.PageType, userMission, true);
                                } else {
                                    //not done
                                    SceneManager.Instance.SwitchState(ContextEnum.SCENE_MISSION, userMission.MasterMission.PageType, userMission);
                                }
                            } else if (userMission.MasterMission.SubType == SubTypeEnum.SUB) {
                                AppData.UserMission parentMission = userMission.FindMainMission;
                                if (parentMission != null) {
                                    if (parentMission.IsDoneMission) {
                                        //open done mission
                                        SceneManager.Instance.SwitchState(ContextEnum.SCENE_MISSION_DONE, parentMission.MasterMission.PageType, parentMission, true);
                                    } else {
                                        SceneManager.Instance.SwitchState(ContextEnum.SCENE_MISSION, parentMission.MasterMission.PageType, parentMission);
                                    }
                                }
                            }
                        } else {

                            // Missions without a sub type on page 2 are blocked while the mission
                            // service is locked. The lock feature shows a fixed message; otherwise
                            // push mission v2 shows a dialog naming mission 13, using the name
                            // fetched in PassParams.
                            if (missionService.IsLock && userMission.MasterMission.PageType == PageType.PAGE_2) {
                                if (VersionControl.IsApplyLockFeature) {
                                    SceneManager.Instance.ShowMessageDialog(GameDefine.TITLE_MISSION_LOCK_PHRASE, GameDefine.BLOCK_PVP_MAX_LEVEL_MSG);
                                } else if (VersionControl.IsApplyPushMissionV2) {
                                    SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_MESSAGE_PUSH_MISSION, null, GameDefine.BLOCK_MISSION_TITLE_NEW_PUSH_MISSION,
                                        string.Format(GameDefine.BLOCK_EDIT_TEAM_MSG, missionName_13), SF.Get<MissionService>().FindById(GameDefine.MISSION_VER2_13));
                                }
                            } else {
                                SceneManager.Instance.SwitchState(context, userMission);
                            }
                        }
                    }
                } else {
                    // Other scenes get the raw param string as their argument.
                    SceneManager.Instance.SwitchState(context, param);
                }
            } else {
                // A link without a param is logged with its scene name, then switches with no
                // arguments.
                CountUserClickAction action = new CountUserClickAction(CountUserClickAction.ClickTargetTypeEnum.WEBVIEW, "SWITCH TO SCENE: " + context);
                action.Write();
                LANBETOLogBuilder logBuilder = new LANBETOLogBuilder();
                logBuilder.SetName("COUNT_USER_CLICK")
                    .Append("click_target_type", action.ClickTargetType)
                    .Append("target_value", action.TargetValue)
                    .Append("raw_value", action.RawValue);

                LANBETOLog.LogEvent(logBuilder);

                SceneManager.Instance.SwitchState(context);
            }
        }

        // Reached whenever no earlier check returned false, including mission links that opened
        // nothing.
        return true;
    }

    /// <summary>
    /// Opens the stored area after a play choice, with isSingle selecting single or multi scenes.
    /// The checks run in a fixed order, each ending with a message: inactive area, mission 13 not
    /// cleared for non-normal areas, locked area, then rank limit. A null userArea does nothing.
    /// </summary>
    public static void ShowNormalArea(bool isSingle)
    {
        if (userArea != null) {
            if (!userArea.IsActived) {
                SceneManager.Instance.ShowMessageDialog(GameDefine.BANNER_INVALID_AREA, string.Empty);
                return;
            }

            // Normal areas skip the mission 13 check; every other area type is blocked until that
            // mission is cleared.
            if (userArea.MasterArea.AreaType != AreaTypeEnum.NORMAL) {
                if (isNotDoneMission_13) {
                    SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_MESSAGE_PUSH_MISSION, null, GameDefine.BLOCK_EVENT_MISSION_13,
                        GameDefine.BLOCK_EVENT_MISSION_13_MSG, SF.Get<MissionService>().FindById(GameDefine.MISSION_VER2_13));
                    return;
                }
            }

            // A locked area only blocks when the lock feature or push mission v2 is on. The lock
            // feature's message wins when both are on.
            if (userArea.IsLocked && (VersionControl.IsApplyLockFeature || VersionControl.IsApplyPushMissionV2)) {
                if(VersionControl.IsApplyLockFeature) { SceneManager.Instance.ShowMessageDialog(GameDefine.LOCK_AREA_LIST, GameDefine.BLOCK_PVP_MAX_LEVEL_MSG); }
                else if (VersionControl.IsApplyPushMissionV2) { SceneManager.Instance.ShowMessageDialog(GameDefine.BLOCK_EVENT_VERYHARD, string.Format(GameDefine.BLOCK_EVENT_VERYHARD_MSG, CommonLogicManager.Instance.Event_Init_Name)); }
                return;
            }

            // The message is filled with the area's rank limit from userArea.
            if (userArea.IsLimitRank) {
                SceneManager.Instance.ShowMessageDialog(GameDefine.LIMIT_RANK_TITLE, string.Format(GameDefine.LIMIT_RANK_MSG, userArea.LimitRankInStage));
                return;
            }

            // The target scene is chosen by area type. MATERIAL and GUERRILLA share the material
            // pool scene, and any type not listed goes to the event scene.
            if (isSingle) {
                if (userArea.MasterArea.AreaType == AreaTypeEnum.NORMAL) {
                    SceneManager.Instance.SwitchState(ContextEnum.SCENE_NORMAL_QUEST_AREA_NEW, userArea);
                } else if (userArea.MasterArea.AreaType == AreaTypeEnum.TICKET) {
                    SceneManager.Instance.SwitchState(ContextEnum.SCENE_TICKET_NEW, userArea);
                } else if (userArea.MasterArea.AreaType == AreaTypeEnum.MATERIAL || userArea.MasterArea.AreaType == AreaTypeEnum.GUERRILLA) {
                    SceneManager.Instance.SwitchState(ContextEnum.SCENE_MATERIAL_QUEST_POOL, userArea);
                } else {
                    SceneManager.Instance.SwitchState(ContextEnum.SCENE_EVENT_QUEST, userArea);
                }
            } else {
                // Only the multi route requires mission 9, after the shared checks above have
                // passed.
                if (isNotDoneMission_9) {
                    SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_MESSAGE_PUSH_MISSION, null, GameDefine.BLOCK_MULTI_MISSION_9,
                        GameDefine.BLOCK_MULTI_MISSION_9_MSG, SF.Get<MissionService>().FindById(GameDefine.MISSION_VER2_9));
                    return;
                }
                if (userArea.MasterArea.AreaType == AreaTypeEnum.NORMAL) {
                    SceneManager.Instance.SwitchState(ContextEnum.SCENE_MULTI_NORMAL, MultiType.EVERYONE, userArea);
                } else if (userArea.MasterArea.AreaType == AreaTypeEnum.TICKET) {
                    SceneManager.Instance.SwitchState(ContextEnum.SCENE_MULTI_TICKET, MultiType.EVERYONE, userArea);
                } else if (userArea.MasterArea.AreaType == AreaTypeEnum.MATERIAL || userArea.MasterArea.AreaType == AreaTypeEnum.GUERRILLA) {
                    SceneManager.Instance.SwitchState(ContextEnum.SCENE_MULTI_MATERIAL_POOL, MultiType.EVERYONE, userArea);
                } else {
                    SceneManager.Instance.SwitchState(ContextEnum.SCENE_MULTI_EVENT, MultiType.EVERYONE, userArea);
                }
            }
        }
    }

    public static void OnCancelPlayEvent(params object[] args)
    {
    }

    /// <summary>
    /// Play confirmation from the area dialog. Full monster or skill boxes stop it first; a multi
    /// area is then preferred over single, and an area that is neither opens nothing.
    /// </summary>
    public static void OnOkPlayEvent(params object[] args)
    {
        if (SF.Get<UserInfoService>().isMonsterBoxFull()) {
            SceneManager.Instance.ShowDialogWithoutHandle(ContextEnum.DIALOG_FULL_MONSTER_BOX);
            return;
        }
        
        if (SF.Get<UserInfoService>().isSkillBoxFull()) {
            SceneManager.Instance.ShowDialogWithoutHandle(ContextEnum.DIALOG_FULL_SKILL_BOX);
            return;
        }

        if (userArea.MasterArea.IsMulti) {
            ShowNormalArea(false);
        } else if (userArea.MasterArea.IsSingle) {
            ShowNormalArea(true);
        }
    }

    /// <summary>
    /// Reopens the material detail dialog for the stored area when the play-type selection is
    /// closed.
    /// </summary>
    public static void OnCloseSelectType(params object[] args)
    {
        SceneManager.Instance.ShowDialogWithoutHandle(ContextEnum.DIALOG_MATERIAL_DETAIL, null, userArea, true);
    }

    /// <summary>
    /// Ticket play choices go through the same checks as the play button.
    /// </summary>
    public static void OnSelectSingleTicket(params object[] args)
    {
        ShowNormalArea(true);
    }

    public static void OnSelectMultiTicket(params object[] args)
    {
        ShowNormalArea(false);
    }

    /// <summary>
    /// Always takes the multi route, with its own check sequence in SwitchMultiArea.
    /// </summary>
    public static void OnOpenStage(params object[] args)
    {
        SwitchMultiArea();
    }

    /// <summary>
    /// Multi-only version of ShowNormalArea. Box limits are checked first and mission 9 before
    /// mission 13, so a user missing both missions sees the mission 9 dialog.
    /// </summary>
    private static void SwitchMultiArea()
    {
        if (SF.Get<UserInfoService>().isMonsterBoxFull()) {
            SceneManager.Instance.ShowDialogWithoutHandle(ContextEnum.DIALOG_FULL_MONSTER_BOX);
            return;
        }

        
        if (SF.Get<UserInfoService>().isSkillBoxFull()) {
            SceneManager.Instance.ShowDialogWithoutHandle(ContextEnum.DIALOG_FULL_SKILL_BOX);
            return;
        }

        if (userArea != null) {
            if (!userArea.IsActived) {
                SceneManager.Instance.ShowMessageDialog(GameDefine.BANNER_INVALID_AREA, string.Empty);
                return;
            }
            // Mission 9 is required for every multi area here, whatever its type.
            if (isNotDoneMission_9) {
                SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_MESSAGE_PUSH_MISSION, null, GameDefine.BLOCK_MULTI_MISSION_9,
                    GameDefine.BLOCK_MULTI_MISSION_9_MSG, SF.Get<MissionService>().FindById(GameDefine.MISSION_VER2_9));
                return;
            }
            if (userArea.MasterArea.AreaType != AreaTypeEnum.NORMAL) {
                if (isNotDoneMission_13) {
                    SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_MESSAGE_PUSH_MISSION, null, GameDefine.BLOCK_EVENT_MISSION_13,
                        GameDefine.BLOCK_EVENT_MISSION_13_MSG, SF.Get<MissionService>().FindById(GameDefine.MISSION_VER2_13));
                    return;
                }
            }

            if (userArea.IsLocked && (VersionControl.IsApplyLockFeature || VersionControl.IsApplyPushMissionV2)) {
                if(VersionControl.IsApplyLockFeature) { SceneManager.Instance.ShowMessageDialog(GameDefine.LOCK_AREA_LIST, GameDefine.BLOCK_PVP_MAX_LEVEL_MSG); }
                else if (VersionControl.IsApplyPushMissionV2) { SceneManager.Instance.ShowMessageDialog(GameDefine.BLOCK_EVENT_VERYHARD, string.Format(GameDefine.BLOCK_EVENT_VERYHARD_MSG, CommonLogicManager.Instance.Event_Init_Name)); }
                return;
            }

            if (userArea.IsLimitRank) {
                SceneManager.Instance.ShowMessageDialog(GameDefine.LIMIT_RANK_TITLE, string.Format(GameDefine.LIMIT_RANK_MSG, userArea.LimitRankInStage));
                return;
            }
            
            if (userArea.MasterArea.AreaType == AreaTypeEnum.NORMAL) {
                SceneManager.Instance.SwitchState(ContextEnum.SCENE_MULTI_NORMAL, MultiType.EVERYONE, userArea);
            } else if (userArea.MasterArea.AreaType == AreaTypeEnum.TICKET) {
                SceneManager.Instance.SwitchState(ContextEnum.SCENE_MULTI_TICKET, MultiType.EVERYONE, userArea);
            } else if (userArea.MasterArea.AreaType == AreaTypeEnum.MATERIAL || userArea.MasterArea.AreaType == AreaTypeEnum.GUERRILLA) {
                SceneManager.Instance.SwitchState(ContextEnum.SCENE_MULTI_MATERIAL_POOL, MultiType.EVERYONE, userArea);
            } else {
                SceneManager.Instance.SwitchState(ContextEnum.SCENE_MULTI_EVENT, MultiType.EVERYONE, userArea);
            }
        }
    }

    /// <summary>
    /// Maps a banner app type to a scene context. CAMPAIGN and any type not listed return NONE;
    /// AREA and EVENT_AREA both map to the stage context, and HELP maps to the my page scene.
    /// </summary>
    public static ContextEnum getSceneName(AppData.AppTypeEnum name)
    {
        ContextEnum scene = ContextEnum.NONE;

        switch (name) {
            case AppData.AppTypeEnum.AREA:
                scene = ContextEnum.SCENE_STAGE;
                break;
            case AppData.AppTypeEnum.CAMPAIGN:
                break;
            case AppData.AppTypeEnum.EVENT_AREA:
                scene = ContextEnum.SCENE_STAGE;
                break;
            case AppData.AppTypeEnum.FRIEND:
                scene = ContextEnum.SCENE_FRIEND;
                break;
            case AppData.AppTypeEnum.GACHA:
                scene = ContextEnum.SCENE_GACHA;
                break;
            case AppData.AppTypeEnum.GIFT_BOX:
                scene = ContextEnum.SCENE_PRESENT;
                break;
            case AppData.AppTypeEnum.INFORMATION:
                scene = ContextEnum.SCENE_INVITE_FRIEND;
                break;
            case AppData.AppTypeEnum.MENU:
                scene = ContextEnum.SCENE_HOME_MENU;
                break;
            case AppData.AppTypeEnum.MONSTER:
                scene = ContextEnum.SCENE_MONSTER_MENU;
                break;
            case AppData.AppTypeEnum.MY_PAGE:
                scene = ContextEnum.SCENE_MYPAGE;
                break;
            case AppData.AppTypeEnum.SHOPPING:
                scene = ContextEnum.SCENE_SHOP;
                break;
            case AppData.AppTypeEnum.MISSION:
                scene = ContextEnum.SCENE_MISSION_DETAIL;
                break;
            case AppData.AppTypeEnum.RENTAL:
                scene = ContextEnum.SCENE_MONSTER_RENTAL;
                break;
            case AppData.AppTypeEnum.RUNE_ITEM:
                scene = ContextEnum.SCENE_RUNE_SHOP;
                break;
            case AppData.AppTypeEnum.MONSTER_BOX:
                scene = ContextEnum.SCENE_MONSTER_BOX_MAIN;
                break;
            case AppData.AppTypeEnum.SKILL_BOX:
                scene = ContextEnum.SCENE_SKILL_JEWEL_BOX_HOLDER;
                break;
            case AppData.AppTypeEnum.SELL_MONSTER:
                scene = ContextEnum.SCENE_SELL_MONSTER;
                break;
            case AppData.AppTypeEnum.SELL_SKILL:
                scene = ContextEnum.SCENE_SELL_SKILL_JEWEL;
                break;
            case AppData.AppTypeEnum.FUSION:
                scene = ContextEnum.SCENE_EVOLUTION;
                break;
            case AppData.AppTypeEnum.EDIT_TEAM:
                scene = ContextEnum.SCENE_EDIT_TEAM_MONSTER;
                break;
            case AppData.AppTypeEnum.MATERIAL:
                scene = ContextEnum.SCENE_MATERIAL;
                break;
            case AppData.AppTypeEnum.REBIRTH:
                scene = ContextEnum.SCENE_REBIRTH;
                break;
            case AppData.AppTypeEnum.STRENGTHEN:
                scene = ContextEnum.SCENE_STRENGTHEN;
                break;
            case AppData.AppTypeEnum.MONSTER_COLLECTION:
                scene = ContextEnum.SCENE_MONSTER_COLLECTION;
                break;
            case AppData.AppTypeEnum.SHOP_DIAMOND:
                scene = ContextEnum.SCENE_BUY_DIAMOND;
                break;
            case AppData.AppTypeEnum.SHOP_TICKET:
                scene = ContextEnum.SCENE_EXCHANGE_TICKET;
                break;
            case AppData.AppTypeEnum.OPTION:
                scene = ContextEnum.SCENE_OPTION_MENU_LIST;
                break;
            case AppData.AppTypeEnum.HELP:
                scene = ContextEnum.SCENE_MYPAGE;
                break;
            case AppData.AppTypeEnum.ACHIEVEMENT:
                scene = ContextEnum.SCENE_ACHIEVEMENT;
                break;
            case AppData.AppTypeEnum.COIN_INFO:
                scene = ContextEnum.SCENE_MENU_BUY_COIN_INFO;
                break;
            case AppData.AppTypeEnum.CHANGE_NICK_NAME:
                scene = ContextEnum.SCENE_CHANGE_NICK_NAME;
                break;
            case AppData.AppTypeEnum.BACKUP:
                scene = ContextEnum.SCENE_MENU_BACKUP_DATA;
                break;
            case AppData.AppTypeEnum.SPECIAL_SHOP:
                scene = ContextEnum.SCENE_SPECIAL_SHOP;
                break;
            case AppData.AppTypeEnum.CRM_PAGE_TOP:
                scene = ContextEnum.SCENE_CRM_TOP;
                break;
            case AppData.AppTypeEnum.CRM_PAGE_LIST:
                scene = ContextEnum.SCENE_CRM_RECEPTION;
                break;
        }

        return scene;
    }

    /// <summary>
    /// The string must match an AppTypeEnum member name exactly, because this overload of
    /// Enum.Parse is case-sensitive and throws on unknown names.
    /// </summary>
    public static AppData.AppTypeEnum getAppType(string name)
    {
        return (AppData.AppTypeEnum)Enum.Parse(typeof(AppData.AppTypeEnum), name);
    }

    /// <summary>
    /// Builds the QUEST layout: it shows the single module, takes the first QUEST banner, and binds
    /// the image of that banner's first item. With no banner it hides this object and bannerHolder.
    /// </summary>
    private void InitBannerSingle()
    {
        this.gameObject.SetActive(true);
        Battle.Utils.ActiveObject(ModuleSingleBanner, true);
        Battle.Utils.ActiveObject(ModuleMultiBanner, false);
        curBanner = bannerService.GetBannerAtFirst(PlaceBanner.QUEST.ToString());
        if (curBanner != null) {
            if (curBanner.MasterBannerItemList != null && curBanner.MasterBannerItemList.Count > 0) {
                // The image id drives the single banner image through binding. A banner whose item
                // list is empty keeps the previous id and event type.
                SingleBannerId = curBanner.MasterBannerItemList[0].ImageId;
                _eventType = curBanner.BattleType;
            }
        } else {
            this.gameObject.SetActive(false);
            bannerHolder.SetActive(false);
        }

        // The quest scroller gets the full QUEST context list independently of curBanner,
        // including when no single banner was found.
        if (LoopScrollBannerQuest != null) {
            var listBanner = bannerService.GetListContext(PlaceBanner.QUEST.ToString());
            LoopScrollBannerQuest.Init(listBanner);
        }
    }

    /// <summary>
    /// Opens the banner's server page in the quest event dialog and registers a close callback. The
    /// click is counted only when tapped from the my page scene.
    /// </summary>
    public void OnClickSingleBanner()
    {
        if (curBanner != null) {
            // The page URL is the server address, the banner's page id and the shared web
            // parameters joined into one query string.
            string url = $"{SettingHelper.SERVER_URL}/web/page?id={curBanner.PageId}&{SettingHelper.WebParam()}";
            if (SceneManager.Instance.CurrentState.ContextEnum == ContextEnum.SCENE_MYPAGE) {
                CountUserClickAction action = new CountUserClickAction(CountUserClickAction.ClickTargetTypeEnum.BANNER_QUEST, curBanner.Id);
                action.Write();
                LANBETOLogBuilder logBuilder = new LANBETOLogBuilder();
                logBuilder.SetName("COUNT_USER_CLICK")
                    .Append("click_target_type", action.ClickTargetType)
                    .Append("target_value", action.TargetValue)
                    .Append("raw_value", action.RawValue);

                LANBETOLog.LogEvent(logBuilder);
            }
            // The event type set in InitBannerSingle is passed so the dialog can present that
            // battle type.
            SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_QUEST_EVENT_TYPE, DialogContext.CreateCallBacks(OnCheckCloseDialogBattle), url, _eventType);
        } else {
            Debug.LogError("Banner is null");
        }
    }

    /// <summary>
    /// Close callback of the quest event dialog: back on my page, it tells the my page view model
    /// to turn off its enter-battle module.
    /// </summary>
    private void OnCheckCloseDialogBattle(params object[] arg)
    {
        if (SceneManager.Instance.CurrentState.ContextEnum == ContextEnum.SCENE_MYPAGE) {
            MypageViewModel myPageViewModel = (MypageViewModel)SceneManager.Instance.GetRef(ContextEnum.SCENE_MYPAGE);
            if (myPageViewModel != null) {
                myPageViewModel.ActiveModuleEnterBattle(false);
            }
        }
    }

    /// <summary>
    /// Sprite references are released before the base teardown.
    /// </summary>
    protected override void OnDestroy()
    {
        this.activeSprite = null;
        this.deactiveSprite = null;

        base.OnDestroy();
    }
}
