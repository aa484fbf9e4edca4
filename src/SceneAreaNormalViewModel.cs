/*
 * Drives the normal-quest area list. It builds one icon controller per normal area, expands a
 * tapped area in a snapping pooled list to show that area's stages, and sends a tapped stage
 * through lock, mission, condition and stamina checks before switching to the helper or team
 * scene. PassParams must run before BeforeShow and AfterShow: it rebuilds CurrentQuests through
 * ResetScene, finds the area and stage any pending push mission points at, and picks the newest
 * open area and any pending new-area or release animation from user preferences. BeforeShow waits
 * a few frames for the pooled items, and IsReadyShow reports when that wait ends. AfterShow then
 * snaps to the selected area, plays pending animations while the header blocks the screen, and
 * starts a repeating blink loop that BeforeHide stops. Flags shared across coroutines, mainly
 * IsDoneAnim, isAutoSnap and IsShowStage, drop taps while tweens run.
 */
using UnityEngine.UI;
using TMPro;
using Foundation.Databinding.Components;
using UnityEngine;
using System.Collections.Generic;
using Foundation.Databinding.Model;
using Foundation.Databinding.View;
using System.Collections;

/// <summary>
/// One class serves both single and multi-player modes; IsSingle chooses which missions, scenes,
/// limit dialogs and back targets apply.
/// </summary>
public class SceneAreaNormalViewModel : SceneContext
{
	// List area
	public List<GameObject> Mission;
	public Button BtnBlock;
	public RectTransform ScrollView;
	public ScrollRectThreshold ScrollRectArea;
	public ListPoolSnapBinderThres listPoolSnap;
	public GameObject ScrollRectStage;
	public GameObject ScrollViewStage;
	public GameObject ButtonRewardGO;
	public GameObject BlockGO;
	public Image imageIntroduceAreaList;
	public Sprite spriteDefault;
	public GameObject BannerIntroduceAreaList;
	public AttachSound SoundSE284;
	public AttachSound SoundSE207;

	public GameObject AreaHolderGO;
	public RectTransform AreaScrollView;

	// value change
	[SerializeField] private bool _isSelectArea = false;
	[SerializeField] private bool _isShowStage = false;
	[SerializeField] private bool _isShowScrollBar = false;
	[SerializeField] private NormalQuestIconController _latestAreaNew;
	[SerializeField] private bool _showbtnReward = false;
	[SerializeField] private bool _isShowImageIntroduceAreaList = false;
	[SerializeField] private bool _isShowDescriptionBanner = false;

    public bool IsSelectArea
    {
        get { return _isSelectArea;}
        set
        {
            _isSelectArea = value;
            NotifyProperty("IsSelectArea", value);
        }
    }
    /// <summary>
    /// Besides storing the flag, the setter shows or hides BlockGO and scales ScrollRectStage to
    /// match. Opening the stages also hides both introduction banners, and ActiveScrollRect
    /// restores them after closing. Unlike most properties here, it raises no notification.
    /// </summary>
    public bool IsShowStage
    {
        get { return _isShowStage;}
        set
        {
            _isShowStage = value;
            setActiveGO(BlockGO, value);
			if (value) 
			{
				IsShowImageIntroduceAreaList = false;
				IsShowDescriptionBanner = false;
			}
            GameUtil.ScaleObject(ScrollRectStage, value);
        }
    }

	private AppData.UserInfo CurUserInfo;
	private MultiType multiType;

    /// <summary>
    /// ResetScene sets this to null, so code that runs after a reset has to check it before reading
    /// Id or MasterArea.
    /// </summary>
    [SerializeField] private AppData.UserArea _curSelectArea = new AppData.UserArea();
    public AppData.UserArea CurSelectArea
    {
        get { return _curSelectArea; }
        set
        {
            _curSelectArea = value;
            NotifyProperty("CurSelectArea", value);
        }
    }

	private AreaService areaService = SF.Get<AreaService>();
	private StageService stageService = SF.Get<StageService>();
	private UserInfoService userInfoService = SF.Get<UserInfoService>();
	private MissionService missionService = SF.Get<MissionService>();
    
    /// <summary>
    /// One controller per normal area, in the order GetListArea returns them. Indexes into this
    /// collection are what AutoSnap, FlashArea and OnShowStage pass to listPoolSnap and use to find
    /// items.
    /// </summary>
    public ObservableCollection<NormalQuestIconController> CurrentQuests = new ObservableCollection<NormalQuestIconController>();
    /// <summary>
    /// DelaysAddStage fills this one stage per frame. OnShowStage refuses to close the panel while
    /// its count is below ListStageForIndex.Count.
    /// </summary>
    public ObservableCollection<UserStageController> CurrentStageList = new ObservableCollection<UserStageController>();

    public ObservableCollection<AppData.UserMonster> FusionMonsters = new ObservableCollection<AppData.UserMonster>();
    public ObservableCollection<int> MonsterStars = new ObservableCollection<int>();

    public bool IsShowScrollBar
    {
        get { return _isShowScrollBar; }
        set
        {
            _isShowScrollBar = value;
            NotifyProperty("IsShowScrollBar", value);
        }
    }

    public AppData.UserStage CurUserStage
    {
        get { return _curUserStage; }
        set
        {
            _curUserStage = value;
            NotifyProperty("CurUserStage", value);
        }
    }
    public NormalQuestIconController LatestAreaNew
    {
        get { return _latestAreaNew; }
        set
        {
            _latestAreaNew = value;
            NotifyProperty("LatestAreaNew", value);
        }
    }

	public bool ShowbtnReward
	{
		get { return _showbtnReward; }
		set{
			_showbtnReward = value;
			setActiveGO(ButtonRewardGO, value);
		}
	}

	[SerializeField] private string _messageIntroduceReward = string.Empty;
	public string MessageIntroduceReward
	{
		get { return _messageIntroduceReward; }
		set{
			_messageIntroduceReward = value;
			NotifyProperty("MessageIntroduceReward", value);
		}
	}

	public bool IsShowImageIntroduceAreaList
	{
		get { return _isShowImageIntroduceAreaList; }
		set {
			_isShowImageIntroduceAreaList = value;
			NotifyProperty("IsShowImageIntroduceAreaList", value);
		}
	}

	public bool IsShowDescriptionBanner
	{
		get { return _isShowDescriptionBanner; }
		set
		{
			_isShowDescriptionBanner = value;
			NotifyProperty("IsShowDescriptionBanner", value);
		}
	}

	/// <summary>
	/// Write-only. Null, empty or "0" shows spriteDefault; any other value is loaded asynchronously
	/// by LoadImage. Nothing happens when either image reference is missing, which is always the
	/// case after OnDestroy.
	/// </summary>
	public string ImageIntroduceAreaList
	{
		set
		{
			if (imageIntroduceAreaList == null || spriteDefault == null)
				return;

			if (string.IsNullOrEmpty(value) || value.Equals("0"))
				imageIntroduceAreaList.sprite = spriteDefault;
			else
				LoadImage(imageIntroduceAreaList, value);
		}
	}
    
    /// <summary>
    /// Stages of the selected area, fetched only when the panel opens.
    /// </summary>
    public List<AppData.UserStage> ListStageForIndex = new List<AppData.UserStage>();
    /// <summary>
    /// Holds at most two arrows, named "ArrowArea" and "ArrowStage"; VisibleArrow looks them up by
    /// these names.
    /// </summary>
    public List<GameObject> ListArrow = new List<GameObject>();

    [SerializeField] private AppData.UserStage _curUserStage = new AppData.UserStage();
    public bool IsSingle = true;
	/// <summary>
	/// Set by the push-mission checks. StageId is the mission's stage and AreaId is the area whose
	/// master stage list contains it, left empty when no area does. Arrows and the multi-mission
	/// tap filters read both.
	/// </summary>
	private string AreaId = string.Empty;
	private string StageId = string.Empty;
	private string MsgBlockFutureArea = string.Empty;
	/// <summary>
	/// Timings in seconds. TIME_SLIDE drives the expand and collapse tweens and is also given to
	/// listPoolSnap. TimeStartWait is both the delay before the new-area slide-in and its length.
	/// TimeTween is the banner slide, and TimeWaitForRelease is the pause after each animation.
	/// </summary>
	public float TIME_SLIDE = 0.3f;
	public float TimeStartWait = 0.5f;
	public float TimeTween = 1f;
	public float TimeWaitForRelease = 1f;
	/// <summary>
	/// The banner's resting local position. PassParams captures it before WaitForInit pushes the
	/// banner to y -2000, and StartAnimIntroductionBanner slides it back to this y.
	/// </summary>
	private Vector3 ImagePosition = Vector3.zero;

	/// <summary>
	/// Row spacing used only to place the area arrow in OnAddArrow.
	/// </summary>
	private const float HEIGHT_PER_AREA = 155f;
	private const float HEIGHT_PER_STAGE = 160f;

	/// <summary>
	/// Only the y of the two sizes and the x of moveDistance are read. OnSetDefaultSize puts the
	/// area holder at y -60 with a scroll height of -340. SetPositionAreaHaveImage moves it to y 35
	/// (-60 + 95) with a height of -520 (-420 - 100).
	/// </summary>
	private Vector2 normalSize = new Vector2(600f, -340f);
	private Vector2 smallSize = new Vector2(600f, -420f);
	private Vector2 moveDistance = new Vector2(-60f, -100f);

	/// <summary>
	/// ResetScene counts the inactive areas here to work out the bottom padding of the list.
	/// </summary>
	private int indexRelease = 0;

    #region implemented abstract members

    /// <summary>
    /// Becomes true only when WaitForInit has waited out numOfBuffer frames; ResetScene sets it
    /// back to false.
    /// </summary>
    public override bool IsReadyShow
    {
        get
        {
            return isLoadDone;
        }
    }

	/// <summary>
	/// Registers the back handler and the list's tween callback. OnExpandComplete is what ends an
	/// auto snap and lets taps through again.
	/// </summary>
	public override void BeforeLoad()
	{
		base.BeforeLoad();
		multiType = MultiType.EVERYONE;
		OnBtnBackClick += OnClickBack;

		if (listPoolSnap != null)
		{
			listPoolSnap.callbackOnTween += OnExpandComplete;
		}
	}
	#endregion

	/// <summary>
	/// The order of steps matters here. Reset and rebuild the list, resolve push missions and
	/// arrows, choose the newest open area, apply any area passed in args, then prepare the
	/// blocked-area message and the forced introduction popup.
	/// </summary>
	public override void PassParams(params object[] args)
	{
		base.PassParams(args);
		// Collapses any item still expanded from a previous visit before the list is rebuilt.
		if (listPoolSnap != null)
		{
			listPoolSnap.OnForceCollapse();
		}
		// ResetScene must run first, because GetAreaPushMission and OnAddArrow below read the
		// CurrentQuests it rebuilds.
		ResetScene();

		if (!VersionControl.IsApplyPushMissionV2)
		{
			var mission1 = missionService.GetUserMission(GameDefine.MISSION_1);
			var mission2 = missionService.GetUserMission(GameDefine.MISSION_2);
			var mission3 = missionService.GetUserMission(GameDefine.MISSION_3);
			var mission4 = missionService.GetUserMission(GameDefine.MISSION_4);

			// In single mode an unfinished first mission takes priority. The third mission is
			// pushed only once the second is done and the third is not.
			if (IsSingle)
			{
				if (mission1 != null && mission1.StatusType != MissionStatusTypeEnum.DONE)
				{
					StageId = mission1.MasterMission.StageId;
					GetAreaPushMission(StageId);
					isInMission = true;
				}
				else if (mission2 != null && mission2.StatusType == MissionStatusTypeEnum.DONE &&
				         mission3 != null && mission3.StatusType != MissionStatusTypeEnum.DONE)
				{
					StageId = mission3.MasterMission.StageId;
					GetAreaPushMission(StageId);
					isInMission3 = true;
				}
			}
			else
			{
				// Multi mode pushes the fourth mission only while it is active and not done. The
				// flag set here also makes CheckPushMissionClearStage skip its own search.
				if (!IsSingle && mission4 != null && !mission4.IsDone && mission4.IsActived)
				{
					StageId = mission4.MasterMission.StageId;
					GetAreaPushMission(StageId);
					isInMission_MULTI = true;
				}
			}
		}
		else
		{
			// Same decision as the branch above, with the mission ids of the second push-mission
			// set.
			var mission1 = missionService.GetUserMission(GameDefine.MISSION_VER2_1);
			var mission2 = missionService.GetUserMission(GameDefine.MISSION_VER2_2);
			var mission3 = missionService.GetUserMission(GameDefine.MISSION_VER2_3);
			var mission4 = missionService.GetUserMission(GameDefine.MISSION_VER2_9);

			if (IsSingle)
			{
				if (mission1 != null && mission1.StatusType != MissionStatusTypeEnum.DONE)
				{
					StageId = mission1.MasterMission.StageId;
					GetAreaPushMission(StageId);
					isInMission = true;
				}
				else if (mission2 != null && mission2.StatusType == MissionStatusTypeEnum.DONE &&
				         mission3 != null && mission3.StatusType != MissionStatusTypeEnum.DONE)
				{
					StageId = mission3.MasterMission.StageId;
					GetAreaPushMission(StageId);
					isInMission3 = true;
				}
			}
			else
			{
				if (!IsSingle && mission4 != null && !mission4.IsDone && mission4.IsActived)
				{
					StageId = mission4.MasterMission.StageId;
					GetAreaPushMission(StageId);
					isInMission_MULTI = true;
				}
			}
		}

		// Runs after the branches above because it reads isInMission_MULTI. When it finds a
		// mission that is not unlocked, it overwrites StageId and AreaId chosen above.
		CheckPushMissionClearStage();
		// Needs AreaId from the steps above to decide which row gets the arrow.
		OnAddArrow();

		// The first area that is active and not completed becomes LatestAreaNew and the default
		// selection. A stored id under either preference key means a new-area slide or a release
		// flash is still owed, and the snap takes AutoSnap's first-view path.
		for (int i = 0; i < CurrentQuests.Count; i++)
		{
			if (CurrentQuests[i].UserArea != null && CurrentQuests[i].UserArea.IsActived &&
			    CurrentQuests[i].UserArea.StatusType != QuestStatusTypeEnum.COMPLETED)
			{
				LatestAreaNew = CurrentQuests[i];

				if (LatestAreaNew != null && LatestAreaNew.UserArea != null)
				{
					if (!string.IsNullOrEmpty(SF.Get<UserPreferenceService>().GetString(GameDefine.AREA_NEW_ADD_IN_LIST_ID)))
						IsPlayAnimNewAddArea = true;

					if (!string.IsNullOrEmpty(SF.Get<UserPreferenceService>().GetString(GameDefine.AREA_NEW_RELEASE_ID)))
						IsPlayAnimNewReleaseArea = true;

					CurSelectArea = LatestAreaNew.UserArea;
					IsSnapFirstView = true;
					isAutoSnap = true;

					CheckImageInAreaList();
				}
				break;
			}
		}

		// Captured here, before BeforeShow starts WaitForInit, which may move the banner
		// off-screen.
		ImagePosition = BannerIntroduceAreaList.GetComponent<RectTransform>().localPosition;

		// An area passed in args replaces the default selection unless a new-area animation is
		// owed, and switches the snap to the ordinary, non-first-view path. Multi mode expects the
		// MultiType at index 0 and the area at index 1.
		if (IsSingle)
		{
			if (args != null && args.Length > 0 && !IsPlayAnimNewAddArea && !IsPlayAnimNewReleaseArea)
			{
				CurSelectArea = args[0] as AppData.UserArea;
				isAutoSnap = true;
				IsSnapFirstView = false;
			}
		}
		else
		{
			if (args != null && args.Length > 0)
			{
				multiType = (MultiType)args[0];
				
				if (args.Length > 1 && !IsPlayAnimNewAddArea && !IsPlayAnimNewReleaseArea)
				{
					CurSelectArea = args[1] as AppData.UserArea;
					isAutoSnap = true;
					IsSnapFirstView = false;
				}
			}
		}

		// The mission checked here depends on the version switch. While it is not done, Mission[1]
		// is shown and BtnBlock stops reacting.
		if (!VersionControl.IsApplyPushMissionV2)
		{
			var clm = missionService.GetUserMission(GameDefine.MISSION_4);
			if (clm != null && clm.StatusType != MissionStatusTypeEnum.DONE)
			{
				Mission[1].SetActive(true);

				BtnBlock.enabled = false;
			}
		}
		else
		{
			var clm = missionService.GetUserMission(GameDefine.MISSION_VER2_9);
			if (clm != null && clm.StatusType != MissionStatusTypeEnum.DONE)
			{
				Mission[1].SetActive(true);

				BtnBlock.enabled = false;
			}
		}
		// Must follow the LatestAreaNew choice, since the message quotes that area's first
		// uncompleted stage.
		GetStringMsgBlockFuture();
		OnShowPopupIntroduceArea();
	}

	/// <summary>
	/// _isCheckCondition is cleared so each visit asks about stage conditions again. The layout is
	/// first reset to default size, then raised for the banner image unless an ordinary auto snap
	/// is going to open the stages.
	/// </summary>
	public override void BeforeShow()
	{
		base.BeforeShow();
		_isCheckCondition = false;
		OnSetDefaultSize();

		// Counts frames until the pooled items exist; IsReadyShow waits on the flag this sets.
		StartCoroutine(WaitForInit());

		if (!isAutoSnap || IsSnapFirstView)
		{
			SetPositionAreaHaveImage();
		}
		// Clears the tap debounce so the first tap after showing is accepted.
		isInProgressAreaClick = false;
	}

	/// <summary>
	/// Push-mission flags set by PassParams. Any of them makes the guidance arrows appear.
	/// </summary>
	bool isInMission = false;
	bool isInMission3 = false;
	bool isInMission_MULTI = false;
	bool isInPushMissionClearStage = false;
	bool isAutoSnap = false;

	/// <summary>
	/// False while an expand or collapse runs. OnShowStage ignores taps until DelayReleaseClick or
	/// a reward-complete handler sets it back.
	/// </summary>
	bool IsDoneAnim = true;
	/// <summary>
	/// True once the player has confirmed the stage-condition dialog, which lets SwitchNextScene
	/// skip that dialog.
	/// </summary>
	bool _isCheckCondition = false;

	/// <summary>
	/// Chooses AutoSnap's blocked first-view path over the path that disables page events.
	/// </summary>
	bool IsSnapFirstView = false;
	bool isLoadDone = false;
	bool isTriggerExpand = false;

	private Animator animatorFlash;
	private bool IsPlayAnimNewAddArea = false;
	private bool IsPlayAnimNewReleaseArea = false;
	private bool IsShowPopupForceIntroduce = false;

	/// <summary>
	/// Blocks the header while any owed animation or the forced popup runs. It shows the mission
	/// arrows, starts the snap, and restarts the blink loop.
	/// </summary>
	public override void AfterShow()
	{
		base.AfterShow();

		if (IsPlayAnimNewAddArea || IsPlayAnimNewReleaseArea || IsShowPopupForceIntroduce)
			SceneManager.Instance.HeaderViewModel.BlockScreen = true;

		// When the stages are already open only the area arrow is hidden; otherwise both arrows
		// are shown.
		if (isInMission || (isInMission3 && IsSingle) || (isInMission_MULTI && !IsSingle) || isInPushMissionClearStage)
		{
			if (IsShowStage)
				VisibleArrow("ArrowArea", false);
			else
			{
				VisibleArrow("ArrowArea", true);
				VisibleArrow("ArrowStage", true);
			}

			foreach (var item in ListArrow)
			{
				item.transform.localPosition = new Vector3(item.transform.localPosition.x, item.transform.localPosition.y, 0);
			}
		}

		if (listPoolSnap != null)
		{
			// Keeps the list's tween as long as the stage panel slide.
			listPoolSnap.timeTween = TIME_SLIDE;

			// The snap waits while the forced introduction popup is open, and
			// OnEndShowPopupIntroduce triggers it later. An owed new-area slide-in delays the snap
			// until that slide ends.
			if (isAutoSnap && CurSelectArea != null && !IsShowPopupForceIntroduce)
			{
				if (!IsPlayAnimNewAddArea)
					AutoSnap(CurSelectArea);
				else
					StartCoroutine(DelayForReleaseNewArea());
			}
		}

		// Stops any earlier cycle so only one blink loop runs at a time.
		if (intervalUpdateStatus != null)
			StopCoroutine(intervalUpdateStatus);
		intervalUpdateStatus = OnIntervalStatus();
		StartCoroutine(intervalUpdateStatus);
	}
	
	/// <summary>
	/// The first item starts at x 1500, as set in WaitForInit. After TimeStartWait it slides to x 0
	/// over another TimeStartWait, SE284 plays, and the preference key is cleared so the slide runs
	/// only once. With the defaults the slide ends at 1.0 s and the snap comes at 1.5 s after the
	/// call.
	/// </summary>
	IEnumerator DelayForReleaseNewArea()
	{
		yield return new WaitForSeconds(TimeStartWait);
		if (CurrentQuests.Count > 0)
			LeanTween.moveLocalX(CurrentQuests[0].item.gameObject, 0, TimeStartWait);

		PlaySound(false);
		IsPlayAnimNewAddArea = false;

		SF.Get<UserPreferenceService>().SetString(GameDefine.AREA_NEW_ADD_IN_LIST_ID, string.Empty);

		yield return new WaitForSeconds(TimeWaitForRelease);
		AutoSnap(CurSelectArea);
	}

	/// <summary>
	/// tIdx stays 0 when the area is not in CurrentQuests, so the snap falls back to the first
	/// item. The first-view path blocks the header and passes false. The other path disables the
	/// page's event control, which OnExpandComplete enables again. FlashArea then schedules either
	/// the unblock or the release animation.
	/// </summary>
	public void AutoSnap(AppData.UserArea uArea)
	{
		isAutoSnap = true;

		int tIdx = 0;
		for (int i = 0; i < CurrentQuests.Count; i++)
		{
			if (uArea.Id == CurrentQuests[i].UserArea.Id)
			{
				tIdx = i;
				break;
			}
		}

		if (IsSnapFirstView)
		{
			SceneManager.Instance.HeaderViewModel.BlockScreen = true;
			listPoolSnap.OnSnapToItemWithIdx (tIdx, false);
		}
		else
		{
		    SceneManager.Instance.MyPageRealScene.EventControl.enabled = false;
			listPoolSnap.OnSnapToItemWithIdx (tIdx, true);
		}

		FlashArea(tIdx);
	}

	/// <summary>
	/// With a release owed, it fires the "Flash" trigger on the first Animator under the item,
	/// plays SE207 after 0.3 s and starts the banner slide; the header stays blocked until the
	/// introduction dialog ends. Otherwise the header is unblocked after 0.7 s.
	/// </summary>
	public void FlashArea(int tIndex)
	{
		if (IsPlayAnimNewReleaseArea)
		{
			animatorFlash = CurrentQuests[tIndex].item.gameObject.GetComponentInChildren<Animator>();
			if (animatorFlash != null)
			{
				animatorFlash.SetTrigger("Flash");
			}
			StartCoroutine(DelayPlaySoundRelease());
			StartCoroutine(StartAnimIntroductionBanner());
		}
		else
		{
			StartCoroutine(DelayUnblockScreen());
		}
	}

	public IEnumerator DelayUnblockScreen()
	{
		yield return new WaitForSeconds(0.7f);
		SceneManager.Instance.HeaderViewModel.BlockScreen = false;
	}

	public IEnumerator DelayPlaySoundRelease()
	{
		yield return new WaitForSeconds(0.3f);
		PlaySound(true);
	}

	/// <summary>
	/// After 1 s the banner slides from its off-screen y back to ImagePosition.y over TimeTween,
	/// and IsPlayAnimNewReleaseArea clears only when that tween completes. After TimeWaitForRelease
	/// more, the preference key is cleared. Then either the reward dialog opens with
	/// OnEndShowIntroduceAreaList as its callback, or the screen is unblocked at once.
	/// </summary>
	public IEnumerator StartAnimIntroductionBanner()
	{
		yield return new WaitForSeconds(1f);
		LeanTween.moveLocalY(BannerIntroduceAreaList, ImagePosition.y, TimeTween).setOnComplete(
			(object complete) => 
			{
				IsPlayAnimNewReleaseArea = false;
			});

		yield return new WaitForSeconds(TimeWaitForRelease);
		SF.Get<UserPreferenceService>().SetString(GameDefine.AREA_NEW_RELEASE_ID, string.Empty);

		if (LatestAreaNew != null && LatestAreaNew.UserArea != null && LatestAreaNew.IsShowIntroduce)
		{
			SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_INTRODUCE_AREA_REWARD,
				DialogContext.CreateCallBacks(OnEndShowIntroduceAreaList),
				DialogIntroduceAreaRewardViewModel.TypeDialog.INTRODUCE_REWARD_AREA_LIST, LatestAreaNew.UserArea.MasterArea
			);
		}
		else
			OnEndShowIntroduceAreaList();

	}

	/// <summary>
	/// Dialog callback that ends the release sequence by lifting the header block.
	/// </summary>
	public void OnEndShowIntroduceAreaList(params object[] args)
	{
		SceneManager.Instance.HeaderViewModel.BlockScreen = false;
	}


	/// <summary>
	/// WaitForInit counts frames in countAddedItem until it equals numOfBuffer. ResetScene sets
	/// numOfBuffer to the area count, capped at 10.
	/// </summary>
	private int countAddedItem = 0;
	private int numOfBuffer = 0;

	/// <summary>
	/// Each run waits one frame, then either finishes or starts a fresh copy of itself. Example: 14
	/// areas give numOfBuffer 10, so isLoadDone turns true after about 10 frames. On finishing it
	/// parks the first item at x 1500 and the banner at y -2000, so the new-area and release slides
	/// both start off-screen.
	/// </summary>
	IEnumerator WaitForInit()
	{
		yield return null;
		
		countAddedItem++;
		if (countAddedItem == numOfBuffer)
		{
			if (CurrentQuests.Count > 0)
			{
				if (IsPlayAnimNewAddArea)
					CurrentQuests[0].item.gameObject.transform.localPosition = new Vector3(1500, CurrentQuests[0].item.gameObject.transform.localPosition.y);

				if (IsPlayAnimNewReleaseArea && LatestAreaNew.IsShowIntroduce)
					BannerIntroduceAreaList.GetComponent<RectTransform>().transform.localPosition = new Vector3(BannerIntroduceAreaList.transform.localPosition.x, - 2000);
			}
			
			isLoadDone = true;
			yield break;
		}
		else
		{
			StartCoroutine(WaitForInit());
		}
    }

	/// <summary>
	/// Stops the blink loop so it does not keep running while the scene is hidden.
	/// </summary>
	public override void BeforeHide()
	{
		base.BeforeHide();

		if (intervalUpdateStatus != null)
			StopCoroutine(intervalUpdateStatus);
	}

	/// <summary>
	/// Handle of the running blink cycle. Each cycle stores its successor here, so BeforeHide and
	/// AfterShow can stop whichever one is current.
	/// </summary>
	IEnumerator intervalUpdateStatus;

    /// <summary>
    /// One blink cycle: hide every area icon, and the stages when the panel is open; wait 0.25 s;
    /// refresh and show them; wait 1.25 s; then start the next cycle. The period is 1.5 s.
    /// </summary>
    private IEnumerator OnIntervalStatus(bool isInvert = false)
    {
        foreach (var item in CurrentQuests)
        {
            item.OnBlinkHide();
        }

        if (IsShowStage)
        {
            foreach (var item in CurrentStageList)
            {
                item.OnBlinkHide();
            }
        }

        yield return new WaitForSeconds(0.25f);

        foreach (var item in CurrentQuests)
        {
            item.OnUpdateBlinkStatus();
            item.OnBlinkShow();
        }

        if (IsShowStage)
        {
            foreach (var item in CurrentStageList)
            {
                item.OnUpdateBlinkStatus();
                item.OnBlinkShow();
            }
        }

        yield return new WaitForSeconds(1.25f);
		intervalUpdateStatus = OnIntervalStatus();
        StartCoroutine(intervalUpdateStatus);
    }

	protected override FooterButtonType ActiveFooterButton { get { return FooterButtonType.HOME; } }

	/// <summary>
	/// Only the stored value "2" triggers the popup, and only when that master area asks for it.
	/// IsShowPopupForceIntroduce then holds back AfterShow's snap while the header stays blocked.
	/// </summary>
	public void OnShowPopupIntroduceArea()
	{
		var areaId = SF.Get<UserPreferenceService>().GetString(GameDefine.SHOW_POPUP_INTRODUCE_AREA_REWARD_ID);
		if (!string.IsNullOrEmpty(areaId) && areaId.Equals("2"))
		{
			AppData.MasterArea mArea = SF.Get<AreaService>().GetMasterArea(areaId);

			if (mArea != null && mArea.IsShowPopupIntroduce)
			{
				IsShowPopupForceIntroduce = true;

				SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_INTRODUCE_AREA_REWARD,
				DialogContext.CreateCallBacks(OnEndShowPopupIntroduce), mArea);
			}
		}
	}

	/// <summary>
	/// Lifts the header block only when no new-area animation is still owed, then resumes the
	/// held-back snap.
	/// </summary>
	public void OnEndShowPopupIntroduce(params object[] args)
	{
		IsShowPopupForceIntroduce = false;

		if (!IsPlayAnimNewAddArea && !IsPlayAnimNewReleaseArea)
			SceneManager.Instance.HeaderViewModel.BlockScreen = false;

		StartCoroutine(DelayAutoSnapAfterShowPopup());
	}

	/// <summary>
	/// Repeats AfterShow's snap decision 0.3 s after the popup closes. For an owed new-area slide
	/// it blocks the header again before starting it.
	/// </summary>
	public IEnumerator DelayAutoSnapAfterShowPopup()
	{
		yield return new WaitForSeconds(0.3f);
		if (isAutoSnap && CurSelectArea != null && !IsShowPopupForceIntroduce)
		{
			if (!IsPlayAnimNewAddArea)
				AutoSnap(CurSelectArea);
			else
			{
				SceneManager.Instance.HeaderViewModel.BlockScreen = true;
				StartCoroutine(DelayForReleaseNewArea());
			}
		}
	}

	/// <summary>
	/// Starts from the unformatted message. If LatestAreaNew has stages, the first one not
	/// completed supplies the stage number substituted into it. A first uncompleted stage without
	/// master data keeps the default and ends the search.
	/// </summary>
	public void GetStringMsgBlockFuture()
	{
		MsgBlockFutureArea = GameDefine.CLICK_BLOCK_FUTURE_AREA_MSG;
		if (LatestAreaNew != null && LatestAreaNew.UserArea != null)
		{
			var allStage = stageService.GetListStage(LatestAreaNew.UserArea.Id, false);
			if (allStage != null)
			{
				for (int i = 0; i < allStage.Count; i++)
				{
					if (allStage[i].StatusType != QuestStatusTypeEnum.COMPLETED)
					{
						if (allStage[i].MasterStage != null)
							MsgBlockFutureArea = string.Format(GameDefine.CLICK_BLOCK_FUTURE_AREA_MSG, allStage[i].MasterStage.StageNo);
						break;
					}
				}
			}
		}
	}


	/// <summary>
	/// Returns every flag, banner, arrow and list to the closed state, then rebuilds CurrentQuests
	/// from the normal areas and sizes the list's padding and frame buffer.
	/// </summary>
	public void ResetScene()
    {
		IsSnapFirstView = false;
		IsShowImageIntroduceAreaList = false;
		IsShowDescriptionBanner = false;
		IsPlayAnimNewAddArea = false;
		IsPlayAnimNewReleaseArea = false;
		IsShowPopupForceIntroduce = false;

		ImageIntroduceAreaList = string.Empty;
		MessageIntroduceReward = string.Empty;
		MsgBlockFutureArea = string.Empty;

		indexRelease = 0;
		isAutoSnap = false;
		IsDoneAnim = true;
		isInMission = false;
		isInMission3 = false;
		isInMission_MULTI = false;
		isInPushMissionClearStage = false;
		isLoadDone = false;

        // Setting these through the properties also notifies bindings. For IsShowStage and
        // ShowbtnReward it hides BlockGO, ScrollRectStage and the reward button.
        IsSelectArea = true;
        CurSelectArea = null;
        IsShowStage = false;
        IsShowScrollBar = true;
        ShowbtnReward = false;
		_isCheckCondition = false;

        CurrentQuests.Clear();

		// A y scale of 0 is the closed stage view; OnShowStage tweens it to 1.
		ScrollViewStage.GetComponent<RectTransform>().localScale = new Vector3(1, 0, 1);

		// Walks backwards so the indexes stay valid while the arrows are destroyed; the list is
		// cleared afterwards.
		for (int i = ListArrow.Count - 1; i >= 0; i--)
			DestroyImmediate(ListArrow[i]);

		ListArrow.Clear();

		CurUserInfo = userInfoService.FindOne();

		ScrollRectArea.enabled = true;

        var tmpAreas = areaService.GetListArea(AreaTypeEnum.NORMAL);

		// The first active, uncompleted area decides whether the list needs room for an extra row.
		bool isCheckBadge = false;
		AppData.UserArea curCheckBadge = new AppData.UserArea();
		for (int i = 0; i < tmpAreas.Count; i++)
		{
			var area = tmpAreas[i];
			if (!area.IsActived)
				indexRelease++;
			else
			{
				if (area != null && area.IsActived && area.StatusType != QuestStatusTypeEnum.COMPLETED && !isCheckBadge)
				{
					isCheckBadge = true;
					curCheckBadge = area;
				}
			}
		}
			
		// The list wants 4 visible rows, or 5 when that area has no introduce-clear setting, and
		// missing rows become bottom padding. Example: 6 areas with 3 inactive leave 3 rows, so
		// with 4 wanted diff is 1 and PadingBot becomes one ItemHeight. AfterHide resets it to 0.
		int countItem = curCheckBadge != null && curCheckBadge.MasterArea != null && !curCheckBadge.MasterArea.IsSettingIntroduceClear ? 5 : 4;
		int diff = countItem - (tmpAreas.Count - indexRelease);
		if (diff > 0)
		{
			listPoolSnap.PadingBot = diff * listPoolSnap.ItemHeight;
		}
				
		foreach (var area in tmpAreas)
        {
			var o = new NormalQuestIconController(area);
            CurrentQuests.Add(o);
        }

		// Caps the frames WaitForInit waits at 10 however many areas there are.
		numOfBuffer = CurrentQuests.Count > 10 ? 10 : CurrentQuests.Count;
		countAddedItem = 0;
    }

	public bool isInProgressAreaClick;
	/// <summary>
	/// Clears the tap lock 0.5 s after a tap, so taps on areas closer together than that are
	/// dropped.
	/// </summary>
	IEnumerator ProgressAreaClick()
	{
		yield return new WaitForSeconds(0.5f);
		isInProgressAreaClick = false;
	}

    /// <summary>
    /// Selects the tapped area, then filters and routes it. In the multi-play mission only the
    /// mission's area may open. Locked and inactive areas stop here, and the area's LimitType
    /// decides between a mode-switch dialog and opening the stages.
    /// </summary>
    public void OnThisAreaClick(AppData.UserArea uArea)
	{
		if (isInProgressAreaClick)
			return;

		isInProgressAreaClick = true;
		StartCoroutine("ProgressAreaClick");

		CurSelectArea = uArea;

		// A multi-play mission with the panel closed allows only the area that contains the
		// mission stage.
		if (!IsShowStage && isInMission_MULTI && !IsSingle)
		{
			var stageArea = stageService.GetArea(StageId);
			if (stageArea != null && CurSelectArea.Id != stageArea.Id)
			{
				// mission, not enter this area
				return;
			}
		}

		// A locked area is refused with a message only when one of the two version switches is on.
		// With both off, the tap goes on to the activity check.
		if (CurSelectArea.IsLocked)
		{
			if (VersionControl.IsApplyLockFeature || VersionControl.IsApplyPushMissionV2)
			{
				if (VersionControl.IsApplyLockFeature)
					SceneManager.Instance.ShowMessageDialog(GameDefine.LOCK_AREA_LIST, GameDefine.BLOCK_PVP_MAX_LEVEL_MSG);
				else if (VersionControl.IsApplyPushMissionV2)
				{
					SceneManager.Instance.ShowMessageDialog(GameDefine.BLOCK_EVENT_VERYHARD, string.Format(GameDefine.BLOCK_EVENT_VERYHARD_MSG, CommonLogicManager.Instance.Event_Init_Name));
				}
				return;
			}
		}

		if (!CurSelectArea.IsActived)
			return;

		// A single-only area in multi mode, or a multi area in single mode, asks for confirmation;
		// OnOpenStage then moves to the other mode's scene. A multi area with LimitGuest 1 also
		// asks in single mode. In multi mode it asks before opening the stages, and closes the
		// panel directly when the stages are already open.
		if (!IsSingle && CurSelectArea.MasterArea.LimitType == LimitType.SINGLE)
		{
			SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_QUEST_CONFIRM, DialogContext.CreateCallBacks(OnOpenStage), GameDefine.SINGLE_QUEST_ONLY_MESSAGE);
		}
		else if (CurSelectArea.MasterArea.LimitType == LimitType.MULTI && CurSelectArea.MasterArea.LimitGuest == 1)
		{
			if (IsSingle)
				SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_QUEST_CONFIRM, DialogContext.CreateCallBacks(OnOpenStage), GameDefine.QUEST_TWO_PLAYER_MESSAGE);
			else if (!IsShowStage)
				SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_QUEST_CONFIRM, DialogContext.CreateCallBacks(OnOpenStageForTwoPpl), GameDefine.QUEST_TWO_PLAYER_MESSAGE);
			else
				OnShowStage(CurSelectArea);
		}
		else if (IsSingle && CurSelectArea.MasterArea.LimitType == LimitType.MULTI)
		{
			SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_QUEST_CONFIRM, DialogContext.CreateCallBacks(OnOpenStage), GameDefine.MULTI_QUEST_ONLY_MESSAGE);
		}
		else
		{
			OnShowStage(CurSelectArea);
		}

	}
	
	public void OnOpenStageForTwoPpl(params object[] args)
	{
		OnShowStage(CurSelectArea);
	}

	/// <summary>
	/// Toggles the stage panel for CurSelectArea. Taps are ignored while IsDoneAnim is false, and
	/// closing is refused until DelaysAddStage has added every stage.
	/// </summary>
	public void OnShowStage(AppData.UserArea _userArea, bool isCheckHideHeader = true)
	{
		// The stage list is fetched only when opening, so the count check below compares against
		// the list shown now.
		if (!IsShowStage)
			ListStageForIndex = stageService.GetListStage(CurSelectArea.Id, false);

		if (!IsDoneAnim || (IsShowStage && ListStageForIndex.Count != CurrentStageList.Count))
			return;

		OnSetDefaultSize();

		// Finds the row of the selected area; the controller is kept so ActiveScrollRect can
		// collapse the same item later.
		int tIdx = 0;
		for (int i = 0; i < CurrentQuests.Count; i++)
		{
			if (CurSelectArea.Id == CurrentQuests[i].UserArea.Id)
			{
				tIdx = i;
				curIconController = CurrentQuests[i];
				break;
			}
		}

		IsDoneAnim = false;

		if (!IsShowStage)
		{
			// With a mission running, the area arrow gives way to the stage arrow, which shows
			// only inside the mission's area.
			if (isInMission || isInMission3 || isInMission_MULTI || isInPushMissionClearStage)
			{
				VisibleArrow("ArrowArea", false);
				if (CurSelectArea.Id != AreaId)
				{
					VisibleArrow("ArrowStage", false);
				}
				else
				{
					VisibleArrow("ArrowStage", true);
				}
			}

			listPoolSnap.OnExpandList(tIdx);

			if (curIconController != null && curIconController.item != null)
				curIconController.item.OnExpandItem(TIME_SLIDE, LeanTweenType.linear);

			// Set before the tweens start; the setter hides the banners and shows the stage rect.
			IsShowStage = true;

			LeanTween.scaleY(ScrollViewStage, 1f, TIME_SLIDE);

			StartCoroutine(DelaysAddStage());

			CurUserInfo = userInfoService.FindOne();

			// Moving ScrollRectStage to y -122 over TIME_SLIDE ends in OpenArea, which restarts
			// the mission badge animation.
			LeanTween.moveLocalY(ScrollRectStage.gameObject, -122f, TIME_SLIDE).setOnComplete(OpenArea);
		}
		else
		{
			// Closing shrinks the stage view in half the slide time, then ActiveScrollRect
			// collapses the list.
			LeanTween.scaleY(ScrollViewStage, 0f, TIME_SLIDE * 0.5f).setOnComplete(ActiveScrollRect);
		}
	}

	/// <summary>
	/// Adds one controller per frame, so a 12-stage area takes 12 frames to fill. The list is
	/// cleared first so a reopened panel starts empty.
	/// </summary>
	IEnumerator DelaysAddStage()
	{
		CurrentStageList.Clear();
		foreach (var item in ListStageForIndex)
		{
			yield return null;
			CurrentStageList.Add(new UserStageController(item));
		}
	}

	/// <summary>
	/// Entry point bound to the stage list. It takes the bound DataInstance as the stage, and
	/// locked stages stop here with a message that depends on the version switch. In a multi-play
	/// mission only the mission's stage may go on.
	/// </summary>
	public void OnThisStageClick(BindingContext selectedStage)
	{
		CurUserStage = selectedStage.DataInstance as AppData.UserStage;

		if (SF.Get<MissionService>().IsLockStage(CurUserStage))
		{
			if (!VersionControl.IsApplyPushMissionV2)
				SceneManager.Instance.ShowMessageDialog(GameDefine.LOCK_STAGE_LIST, GameDefine.BLOCK_PVP_MAX_LEVEL_MSG);
			else
			{
				SceneManager.Instance.ShowMessageDialog(GameDefine.BLOCK_EVENT_VERYHARD, string.Format(GameDefine.BLOCK_EVENT_VERYHARD_MSG, CommonLogicManager.Instance.Event_Init_Name));
			}
			return;
		}

		if (isInMission_MULTI && !IsSingle && CurUserStage.MasterStage.Id != StageId)
		{
			// mission, not enter this stage
			return;
		}

		SwitchNextScene();
	}

    /// <summary>
    /// Overload that takes the stage directly; unlike the bound one, it does not check the lock
    /// state.
    /// </summary>
    public void OnThisStageClick(AppData.UserStage uStage)
    {
        CurUserStage = uStage;

        if (isInMission_MULTI && !IsSingle && CurUserStage.MasterStage.Id != StageId)
        {
            // mission, not enter this stage
            return;
        }

        SwitchNextScene();
    }

	/// <summary>
	/// Submits a stamina refill. On success it syncs, reloads the user, and retries
	/// SwitchNextScene. A diamond shortfall offers the shop, a full gauge explains that no refill
	/// is needed, and any other failure shows the server message.
	/// </summary>
	public void OnRegenStamina(params object[] args)
	{
		var updateStaminaBusinessLogic = new UpdateStaminaBL();
		var staminaResult = updateStaminaBusinessLogic.Submit() as UpdateStaminaBL.UpdateStaminaResult;

		if (staminaResult.result == BusinessResult.SUCCESS)
		{
			UserDataSyncService.SyncForLogic(DataLogicType.RESTORE_STAMINA);
			CurUserInfo = userInfoService.FindOne();

			SwitchNextScene();
		}
		else if (staminaResult.result == BusinessResult.FAIL)
		{
			if (staminaResult.errorCode == BusinessResult.ERROR_CODE_NOT_ENOUGH_DIAMOND)
			{
				SceneManager.Instance.ShowMessageDialog(string.Empty, GameDefine.NOT_ENOUGH_DIAMOND_MESSAGE, OnGoToDiamondShop);
			}
			else if (staminaResult.errorCode == BusinessResult.ERROR_CODE_STAMINA_IS_FULL)
			{
				SceneManager.Instance.ShowMessageDialog(GameDefine.STAMINA_IS_FULL_NOT_RECOVERY_TITLE, GameDefine.STAMINA_IS_FULL_NOT_RECOVERY);
			}
			else
			{
				SceneManager.Instance.ShowMessageDialog("Error", staminaResult.errorMessage);
			}
		}
	}

	/// <summary>
	/// Refuses stages whose cost is above both current and maximum stamina, e.g. cost 30 with
	/// stamina 20 of a maximum 25. A stage with conditions first shows the condition dialog, whose
	/// confirm callback sets _isCheckCondition and calls back in.
	/// </summary>
	public void SwitchNextScene()
	{
		if ((CurUserInfo.StaminaMax < CurUserStage.StaminaCost) && (CurUserInfo.Stamina < CurUserStage.StaminaCost))
		{
			SceneManager.Instance.ShowMessageDialog(GameDefine.TITLE_NOT_ENOUGHT_MAX_STAMINA, GameDefine.NOT_ENOUGH_MAX_STAMINA);
		}
		else
		{
			if (CurUserStage.IsHaveCondition && !_isCheckCondition)
			{
				SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_SHOW_CONDITION, DialogContext.CreateCallBacks(OnShowConditionClose, OnShowConditionConfirm, OnShowConditionAgain),
					GameDefine.QUEST_CONDITION_CONFIRM, true, CurUserStage.MasterStage, IsSingle);
			}
			else
			{
				// Only a successful selection leaves the scene: single mode goes to helper
				// selection, and multi mode goes to hosting with multiType.
				var selectStageResult = stageService.SelectStage(CurSelectArea.Id, CurUserStage.StageId);

				if (selectStageResult.result == BusinessResult.SUCCESS)
				{
					if (IsSingle)
					{
						SceneManager.Instance.SwitchStateWithRef(ContextEnum.SCENE_HELPER_SELECTION, CurSelectArea, CurUserStage);
					}
					else
					{
						SceneManager.Instance.SwitchStateWithRef(ContextEnum.SCENE_SELECT_TEAM_MULTI_HOST, multiType, CurSelectArea, CurUserStage);
					}
				}
				else if (selectStageResult.errorMessage == BusinessResult.ERROR_MESSAGE_NOT_ENOUGH_STAMINA)
				{
					// A stamina shortfall offers a refill only when stamina is below its maximum.
					// The confirm dialog is used while mission 13 of the second set is not done,
					// and the low-stamina dialog otherwise; both call OnRegenStamina.
					if (CurUserInfo.Stamina < CurUserInfo.StaminaMax)
					{
						var mission13 = missionService.GetUserMission(GameDefine.MISSION_VER2_13);
						if (mission13 != null && mission13.StatusType != MissionStatusTypeEnum.DONE)
							SceneManager.Instance.ShowConfirmNewDialog(GameDefine.HEADER_NOT_ENOUGHT_STAMINA, GameDefine.TITLE_NOT_ENOUGH_STAMINA,
								GameDefine.CONTENT_NOT_ENOUGH_STAMINA, OnRegenStamina);
						else
							SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_LOW_STAMINA, DialogContext.CreateCallBacks(OnRegenStamina));
					}

				}
				else
				{
					Logger.Log(selectStageResult.errorMessage);
				}
			}
		}
	}

	/// <summary>
	/// Closing the condition dialog leaves the player on this scene with nothing changed.
	/// </summary>
	public void OnShowConditionClose(params object[] args)
	{

	}

	public void OnShowConditionConfirm(params object[] args)
	{
		_isCheckCondition = true;
		SwitchNextScene();
	}

	/// <summary>
	/// Reopens the same dialog with the same three callbacks.
	/// </summary>
	public void OnShowConditionAgain(params object[] args)
	{
		SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_SHOW_CONDITION, DialogContext.CreateCallBacks(OnShowConditionClose, OnShowConditionConfirm, OnShowConditionAgain),
			GameDefine.QUEST_CONDITION_CONFIRM, true, CurUserStage.MasterStage, IsSingle);
	}

	/// <summary>
	/// The diamond shop opens only after the mission chosen by the version switch is done; before
	/// that a blocking message is shown instead.
	/// </summary>
	public void OnGoToDiamondShop(params object[] args)
	{
		AppData.UserMission clm;
		if (!VersionControl.IsApplyPushMissionV2)
			clm = SF.Get<MissionService>().GetUserMission(GameDefine.MISSION_4);
		else
		{
			clm = SF.Get<MissionService>().GetUserMission(GameDefine.MISSION_VER2_5);
		}

		if (clm != null && clm.StatusType == MissionStatusTypeEnum.DONE)
		{
			SceneManager.Instance.SwitchStateWithRef(ContextEnum.SCENE_BUY_DIAMOND);
		}
		else
		{
			SceneManager.Instance.ShowForceMessageDialog(GameDefine.BLOCK_SHOP,"");
		}
	}
	
	/// <summary>
	/// Switching the badge animator's object off and on again restarts its animation each time a
	/// badged area opens.
	/// </summary>
	public void OpenArea()
	{
		if (CurSelectArea.ShowBadgeMission)
		{
			var anim = ScrollViewStage.GetComponentInChildren<Animator>();
			if (anim != null)
			{
				var _go = anim.gameObject;
				_go.SetActive (false);
				_go.SetActive (true);
			}
		}
	}

	/// <summary>
	/// Tween callback at the end of closing. It collapses the list and the item, restores the
	/// banners that opening hid, clears IsShowStage, brings the mission arrows back after a delay,
	/// and raises the area holder when a banner image is shown.
	/// </summary>
	public void ActiveScrollRect()
	{
		listPoolSnap.OnCollapseList();
		ShowbtnReward = false;
		if (LatestAreaNew != null && LatestAreaNew.IsShowIntroduce && !string.IsNullOrEmpty(LatestAreaNew.MessageIntroduceReward))
			IsShowDescriptionBanner = true;

		if (LatestAreaNew != null &&  LatestAreaNew.IsShowIntroduce && !string.IsNullOrEmpty(LatestAreaNew.ImageIntroduceAreaList))
						IsShowImageIntroduceAreaList = true;

		if (curIconController != null && curIconController.item != null)
			curIconController.item.OnCollapseItem(TIME_SLIDE, LeanTweenType.linear);

		IsShowStage = false;

		if (!isInMission && !isInMission3 && !isInMission_MULTI && !isInPushMissionClearStage)
		{
		}
		else
		{
			StartCoroutine(DelaysShowArrow());
		}

		SetPositionAreaHaveImage();
	}

	/// <summary>
	/// Runs at the end of each list tween. An auto snap re-enables page events and opens the
	/// selected area's stages. The reward button appears for an open, uncompleted area set to
	/// introduce-clear, and taps are released 0.2 s later.
	/// </summary>
	private void OnExpandComplete()
	{
		if (isAutoSnap && CurSelectArea != null)
		{
		    SceneManager.Instance.MyPageRealScene.EventControl.enabled = true;
			isAutoSnap = false;
			OnShowStage(CurSelectArea, false);
		}

		if (CurSelectArea != null && CurSelectArea.MasterArea != null && CurSelectArea.MasterArea.IsSettingIntroduceClear
		    && CurSelectArea.StatusType != QuestStatusTypeEnum.COMPLETED &&
			IsShowStage)
		{
			ShowbtnReward = true;
		}

		StartCoroutine(DelayReleaseClick());
	}

	private IEnumerator DelayReleaseClick()
	{
		yield return new WaitForSeconds(0.2f);
		IsDoneAnim = true;
	}

	/// <summary>
	/// Waits 0.3 s for the collapse, then shows or hides the area arrow by the current panel state,
	/// if arrows exist.
	/// </summary>
	private IEnumerator DelaysShowArrow()
	{
		yield return new WaitForSeconds(0.3f);
		if ((IsSingle && isInMission) ||
			(isInMission3) ||
			(isInMission_MULTI && !IsSingle) 
		    || isInPushMissionClearStage
		)
		{
			if (ListArrow.Count > 0)
			{
				if (IsShowStage)
					VisibleArrow("ArrowArea", false);
				else
					VisibleArrow("ArrowArea", true);
			}
		}
	}

	/// <summary>
	/// Shows the fusion recipe only when the area names a drop monster other than "0".
	/// </summary>
	public void OnShowAreaDetails(AppData.UserArea uArea)
	{
		var s = uArea;

		CurSelectArea = s;

		if (!string.IsNullOrEmpty(CurSelectArea.MasterArea.DropMonsterId) && CurSelectArea.MasterArea.DropMonsterId != "0")
			SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_FUSION_RECEIPT, null,
				    CurSelectArea.MasterArea.DropMonsterId);
	}

	public void OnShowAreaRewards()
	{
		if(CurSelectArea != null)
			SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_INTRODUCE_AREA_REWARD, null, DialogIntroduceAreaRewardViewModel.TypeDialog.INTRODUCE_REWARD_AREA_LIST, CurSelectArea.MasterArea);
	}

	/// <summary>
	/// Called after the player confirms a mode-limit dialog. It leaves for the other mode's scene,
	/// carrying the selected area, plus multiType when going to multi.
	/// </summary>
	public void OnOpenStage(params object[] args)
	{
		if (IsSingle)
		{
			SceneManager.Instance.SwitchStateWithRef(ContextEnum.SCENE_MULTI_NORMAL, multiType, CurSelectArea);
		}
		else
		{
			SceneManager.Instance.SwitchStateWithRef(ContextEnum.SCENE_NORMAL_QUEST_AREA_NEW, CurSelectArea);
		}
	}

	/// <summary>
	/// The row controller of the selected area, set when the panel opens and used again when it
	/// closes.
	/// </summary>
	private NormalQuestIconController curIconController;

	public void OnAddArea(GameObject obj)
	{
	}

	/// <summary>
	/// Builds the area and stage arrows once, only when a push mission is active and AreaId matches
	/// a row. The area arrow sits at y = -180 - 155 * index, e.g. -490 for the third area. The
	/// stage arrow sits at (-220, -205) in the stage view. Both start hidden.
	/// </summary>
	public void OnAddArrow()
	{
		if ((isInMission || isInMission3 || isInMission_MULTI || isInPushMissionClearStage) )
		{
			if (ListArrow.Count == 0)
			{
				int offset = 0;
				offset  = 180; 
				for (int i = 0; i < CurrentQuests.Count; i++)
				{
					if (CurrentQuests[i].UserArea.Id == AreaId)
					{
						GameObject go = null;
						go = GameObject.Instantiate(Mission[0]);
						if (go != null)
						{
							go.transform.SetParent(ScrollView.transform, false);
							go.transform.localPosition = new Vector3(0f, -offset - HEIGHT_PER_AREA * i);
							go.SetActive(false);
							go.name = "ArrowArea";
							ListArrow.Add(go);
						}

						GameObject stageArrow = null;
						stageArrow = GameObject.Instantiate(Mission[0]);
						if (stageArrow != null)
						{
							stageArrow.transform.SetParent(ScrollViewStage.gameObject.transform, false);
							stageArrow.transform.localPosition = new Vector3(-220, (0 - 205), 0);
							stageArrow.SetActive(false);
							stageArrow.name = "ArrowStage";
							ListArrow.Add(stageArrow);
						}
						break;
					}
				}
			}
		}
	}

	/// <summary>
	/// Changes only the first arrow with the given name.
	/// </summary>
	public void VisibleArrow(string _name, bool _active)
	{
		if (ListArrow != null)
		{
			for (int i = 0; i < ListArrow.Count; i++)
			{
				if (ListArrow[i].name == _name)
				{
					ListArrow[i].SetActive(_active);
					break;
				}
			}
		}
	}

    public void OnSwitchSceneClick()
    {
        if (IsSingle)
            SceneManager.Instance.SwitchState(ContextEnum.SCENE_MULTI_NORMAL, multiType);
        else
            SceneManager.Instance.SwitchState(ContextEnum.SCENE_NORMAL_QUEST_AREA_NEW);

    }

	public void OnClickFutureArea()
	{
		SceneManager.Instance.ShowMessageDialog(GameDefine.CLICK_BLOCK_FUTURE_AREA_TITLE, MsgBlockFutureArea);
	}

    /// <summary>
    /// With the panel open, back closes it. Otherwise it returns to my page in the current mode,
    /// and multi mode maps multiType to the matching quest type. The cancel sound plays either way.
    /// </summary>
    public void OnClickBack()
    {
			if (!IsShowStage)
			{
				if (IsSingle)
					SceneManager.Instance.SwitchState(ContextEnum.SCENE_MYPAGE, MypageViewModel.QuestEnum.SingleSelection);
				else
				{
					var multiQuestType = DialogEnterBattleViewModel.QuestType.MultiNormal;
					if (multiType == MultiType.EVERYONE)
						multiQuestType = DialogEnterBattleViewModel.QuestType.MultiNormal;
					else if (multiType == MultiType.QRCODE)
					{
						multiQuestType = DialogEnterBattleViewModel.QuestType.MultiQRCode;
					}
					else
						multiQuestType = DialogEnterBattleViewModel.QuestType.MultiLine;
					
					SceneManager.Instance.SwitchState(ContextEnum.SCENE_MYPAGE, MypageViewModel.QuestEnum.MultiSelection, multiQuestType);
				}
			}
			else
				OnShowStage(CurSelectArea, false);

		if (SoundManager._Instance != null)
			SoundManager._Instance.PlayCancel();
	}

	private void setActiveGO(GameObject go, bool isActive)
	{
		GameUtil.ActiveObject(go, isActive);
	}

	/// <summary>
	/// Releases taps after the reward panel hides, and reopens the stages if isTriggerExpand was
	/// set.
	/// </summary>
	private void onHideRewardComplete()
	{
		IsDoneAnim = true;
		if (isTriggerExpand && CurSelectArea != null)
		{
			isTriggerExpand = false;
			OnShowStage(CurSelectArea, false);
		}
	}

	private void onShowRewardComplete()
	{
		IsDoneAnim = true;
	}

	/// <summary>
	/// Both overloads write nothing when the text is missing and format the value into format.
	/// </summary>
	private void setText(TextMeshProUGUI text, int number, string format = "{0}")
	{
		if (text != null)
			text.text = string.Format(format, number);
	}

	private void setText(TextMeshProUGUI text, string content, string format = "{0}")
	{
		if (text != null)
			text.text = string.Format(format, content);
	}

	/// <summary>
	/// Puts the layout back to default size and drops the padding ResetScene added.
	/// </summary>
	public override void AfterHide()
	{
		base.AfterHide();
		OnSetDefaultSize();

		listPoolSnap.PadingBot = 0;
	}

	private void OnSetDefaultSize()
	{
		AreaHolderGO.transform.localPosition = new Vector3(AreaHolderGO.transform.localPosition.x, moveDistance.x, AreaHolderGO.transform.localPosition.z);
		AreaScrollView.sizeDelta = new Vector3(600, normalSize.y);
	}

	/// <summary>
	/// SE284 is the new-area sound and SE207 the release sound; a missing source is skipped.
	/// </summary>
	public void PlaySound(bool isNewReleaseArea)
	{
		if (!isNewReleaseArea)
		{
			if (SoundSE284 != null)
				SoundSE284.Play();
		}
		else
		{
			if (SoundSE207 != null)
				SoundSE207.Play();
		}
	}

	#region RewardHolder

	[SerializeField] private List<AppData.RewardItem> _listRewardItem = new List<AppData.RewardItem>();
	public List<AppData.RewardItem> ListRewardItem
	{
		get { return _listRewardItem; }
		set
		{
			_listRewardItem = value;
			NotifyProperty("ListRewardItem", value);
		}
	}

	/// <summary>
	/// Builds a preview of at most 3 rewards, filled in this order: diamonds, monsters, jewels,
	/// materials, tickets, rare medal, friend points, gold, evrario points, select tickets. For
	/// example, diamonds plus 3 monsters give diamonds and 2 monsters.
	/// </summary>
	public List<AppData.RewardItem> OnListRewardItem(AppData.MasterMission mMission)
	{

		// When no reward matches RewardId, the list comes back empty.
		var rw = CRUDFactory.GetCRUDByModel<AppData.MasterGameReward>().FindById(mMission.RewardId);
		List<AppData.RewardItem> rewardItems = new List<AppData.RewardItem>();
		if (rw != null)
		{
			// Diamonds are added first, without a count check.
			if (rw.Diamond > 0)
			{
				rewardItems.Add(new AppData.RewardItem((int)AppData.MasterItem.Types.RewardType.DIAMOND, rw.Diamond, GameDefine.INDIVIDUAL, " "));
			}

			if (rw.MonsterList != null && rw.MonsterList.Count > 0)
			{
				foreach (var item in rw.MonsterList)
				{
					if (rewardItems.Count == 3)
						break;

					var monsterdata = CRUDFactory.GetCRUDByModel<AppData.MasterMonster>().FindById(item.Id);
					// Rarity ONE or TWO shows MONSTER_3, THREE shows MONSTER_4, and any higher
					// rarity shows MONSTER_5.
					switch (monsterdata.RarityType)
					{
						case RarityTypeEnum.ONE:
						case RarityTypeEnum.TWO:
							rewardItems.Add(new AppData.RewardItem((int)AppData.MasterItem.Types.RewardType.MONSTER_3, item.Num, GameDefine.REWARD_UNIT_MONSTER, " "));
							break;
						case RarityTypeEnum.THREE:
							rewardItems.Add(new AppData.RewardItem((int)AppData.MasterItem.Types.RewardType.MONSTER_4, item.Num, GameDefine.REWARD_UNIT_MONSTER, " "));
							break;
						default:
							rewardItems.Add(new AppData.RewardItem((int)AppData.MasterItem.Types.RewardType.MONSTER_5, item.Num, GameDefine.REWARD_UNIT_MONSTER, " "));
							break;
					}
				}
			}

			if (rw.JewelList != null && rw.JewelList.Count > 0)
			{
				foreach (var jewel in rw.JewelList)
				{
					if (rewardItems.Count == 3)
						break;

					var jeweldata = CRUDFactory.GetCRUDByModel<AppData.MasterSkill>().FindById(jewel.Id);
					// Jewels follow the same rarity mapping, to JEWEL_1, JEWEL_2 and JEWEL_3.
					switch (jeweldata.RarityType)
					{
						case RarityTypeEnum.ONE:
						case RarityTypeEnum.TWO:
							rewardItems.Add(new AppData.RewardItem((int)AppData.MasterItem.Types.RewardType.JEWEL_1, jewel.Num, GameDefine.INDIVIDUAL, " "));
							break;
						case RarityTypeEnum.THREE:
							rewardItems.Add(new AppData.RewardItem((int)AppData.MasterItem.Types.RewardType.JEWEL_2, jewel.Num, GameDefine.INDIVIDUAL, " "));
							break;
						default:
							rewardItems.Add(new AppData.RewardItem((int)AppData.MasterItem.Types.RewardType.JEWEL_3, jewel.Num, GameDefine.INDIVIDUAL, " "));
							break;
					}
				}
			}

			// display material
			if (rw.MaterialList != null && rw.MaterialList.Count > 0)
				if (rewardItems.Count < 3)
				{
					foreach (var material in rw.MaterialList)
					{
						if (rewardItems.Count == 3)
							break;

						// Materials use the icon of their master material record.
						rewardItems.Add(new AppData.RewardItem((int)AppData.MasterItem.Types.RewardType.MATERIAL
							, material.Num
							, GameDefine.INDIVIDUAL
							, CRUDFactory.GetCRUDByModel<AppData.MasterMaterial>().FindById(material.Id).IconId
						));
					}
				}

			if (rw.QuestTicketList != null && rw.QuestTicketList.Count > 0)
				if (rewardItems.Count < 3)
				{
					foreach (var ticket in rw.QuestTicketList)
					{
						if (rewardItems.Count == 3)
							break;

						// Quest tickets reuse the material type, with the gift ticket texture.
						rewardItems.Add(new AppData.RewardItem((int)AppData.MasterItem.Types.RewardType.MATERIAL, ticket.Num, GameDefine.SHEET
							, TextureManager.PREFIX + "GIFT_TICKET"));
					}
				}

			if (rw.RareMedal > 0)
				if (rewardItems.Count < 3)
				{
					rewardItems.Add(new AppData.RewardItem((int) AppData.MasterItem.Types.RewardType.RARE_MEDAL, rw.RareMedal, GameDefine.SHEET, " "));
				}

			if (rw.FriendPoint > 0 && rewardItems.Count < 3)
			{
				// Friend points are shown as WAI_WAI_TICKET with unit "FB", and gold as EXP with
				// unit "G".
				rewardItems.Add(new AppData.RewardItem((int)AppData.MasterItem.Types.RewardType.WAI_WAI_TICKET, rw.FriendPoint, "FB", " "));
			}

			if (rw.Gold > 0 && rewardItems.Count < 3)
			{
				rewardItems.Add(new AppData.RewardItem((int)AppData.MasterItem.Types.RewardType.EXP, rw.Gold, "G", " "));
			}

			if (rw.EvraRioPoint > 0 && rewardItems.Count < 3)
			{
				rewardItems.Add(new AppData.RewardItem((int)AppData.MasterItem.Types.RewardType.EVRARIO_POINT, rw.EvraRioPoint, "WP", " "));
			}

			if (rw.MasterSelectTicket != null && rw.MasterSelectTicket.Count > 0)
				if (rewardItems.Count < 3)
				{
					foreach (var item in rw.MasterSelectTicket)
					{
						if (rewardItems.Count == 3)
							break;

						// Each select ticket counts as one item and shows its own image.
						rewardItems.Add(new AppData.RewardItem((int)AppData.MasterItem.Types.RewardType.MATERIAL
							, 1
							, GameDefine.REWARD_SELECT_TICKET_RAREMEDAL
							, item.ImageId
						));
					}
				}
		}

		return rewardItems;
	}
	#endregion


	public void OnClickStageLimitDetail(AppData.UserStage uStage)
	{
		AppData.MasterStage mS = uStage.MasterStage;
		SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_QUEST_CONDITION, null, mS, IsSingle);
	}

	/// <summary>
	/// With these references cleared, the ImageIntroduceAreaList setter always returns early.
	/// </summary>
	protected override void OnDestroy()
	{
		base.OnDestroy();
		BtnBlock = null;
		imageIntroduceAreaList = null;
		spriteDefault = null;
	}

	/// <summary>
	/// AreaId becomes the id of the first listed area whose master stage list contains stageId, or
	/// stays empty when none does.
	/// </summary>
	public void GetAreaPushMission(string stageId)
	{
		AreaId = string.Empty;
		foreach (var item in CurrentQuests)
		{
			var mArea = areaService.GetMasterArea(item.UserArea.Id);
			foreach (var stage in mArea.StageList)
			{
				if (stage.Id == stageId)
				{
					AreaId = mArea.Id; 
					break;
				}
			}

			if (!string.IsNullOrEmpty(AreaId))
				break;
		}
	}

	/// <summary>
	/// Snaps to the given area after 0.5 s.
	/// </summary>
	public void DelayOpenStage(AppData.UserArea _curArea)
	{
		StartCoroutine(DelayShowStage(_curArea));
	}

	private IEnumerator DelayShowStage(AppData.UserArea _curArea)
	{
		yield return new WaitForSeconds(0.5f);
		AutoSnap(_curArea);
	}

	/// <summary>
	/// Copies the newest area's banner text and image into the bound properties; each banner shows
	/// only when its value is non-empty.
	/// </summary>
	public void CheckImageInAreaList()
	{
		if (LatestAreaNew != null && LatestAreaNew.IsShowIntroduce)
		{
			if (!string.IsNullOrEmpty(LatestAreaNew.MessageIntroduceReward))
				IsShowDescriptionBanner = true;
			else
				IsShowDescriptionBanner = false;

			if (!string.IsNullOrEmpty(LatestAreaNew.ImageIntroduceAreaList))
				IsShowImageIntroduceAreaList = true;
			else
				IsShowImageIntroduceAreaList = false;

			ImageIntroduceAreaList = LatestAreaNew.ImageIntroduceAreaList;
			MessageIntroduceReward = LatestAreaNew.MessageIntroduceReward;
		}
	}

	/// <summary>
	/// Applies only while the stages are closed and a banner image is shown: it moves the holder to
	/// y 35 and shrinks the scroll height to -520.
	/// </summary>
	private void SetPositionAreaHaveImage()
	{
		if (!IsShowStage && IsShowImageIntroduceAreaList)
		{
			LeanTween.moveLocalY(AreaHolderGO, moveDistance.x + 95 , TIME_SLIDE);
			AreaScrollView.sizeDelta = new Vector3(600, smallSize.y - 100);
		}
	}

	#region LoadSprite
	/// <summary>
	/// The image is made transparent first; OnSpriteLoaded fades it back in once the sprite
	/// arrives.
	/// </summary>
	void LoadImage(Image img, string imageId)
	{

		Color fromColor = img.color;
		fromColor.a = 0f;
		img.color = fromColor;

		TextureManager.Instance.LoadResourceToSprite(imageId,
			(Sprite sprite) =>
		{
			OnSpriteLoaded(img, sprite);
		}
		);
	}

	public void OnSpriteLoaded(Image img, Sprite sprite)
	{
		if (img != null && sprite != null)
		{
			// Clamping keeps the sprite's edges from wrapping before it is faded to full alpha.
			sprite.texture.wrapMode = TextureWrapMode.Clamp;

			img.sprite = sprite;
			LeanTween.alpha(img.GetComponent<RectTransform>(), 1, GameDefine.TRANSITION_TIME);
		}

	}
	#endregion

	/// <summary>
	/// Skipped while the multi-play mission is pushed. The first mission that CheckUnlockState
	/// reports as not unlocked supplies StageId and AreaId and sets isInPushMissionClearStage. The
	/// first set checks mission 5, then mission 65; the second set checks its list in order.
	/// </summary>
	public void CheckPushMissionClearStage()
	{
		isInPushMissionClearStage = false;
		if (!isInMission_MULTI)
		{
			if (!VersionControl.IsApplyPushMissionV2)
			{
				var cm = missionService.GetUserMission(GameDefine.MISSION_5);
				if (!missionService.CheckUnlockState(GameDefine.MISSION_5, true))
				{
					StageId = cm.MasterMission.StageId;
					GetAreaPushMission(StageId);
					isInPushMissionClearStage = true;
				}
				else
				{
					var clm = missionService.GetUserMission(GameDefine.MISSION_ID_65);
					if (!missionService.CheckUnlockState(GameDefine.MISSION_ID_65, true))
					{
						StageId = clm.MasterMission.StageId;
						GetAreaPushMission(StageId);
						isInPushMissionClearStage = true;
					}
				}
			}
			else
			{
				List<string> listMission = new List<string>
				{
					GameDefine.MISSION_VER2_4,
					GameDefine.MISSION_VER2_6,
					GameDefine.MISSION_VER2_7,
					GameDefine.MISSION_VER2_8,
					GameDefine.MISSION_VER2_11
				};

				for (int i = 0; i < listMission.Count; i++)
				{
					var mission = missionService.GetUserMission(listMission[i]);
					if (!missionService.CheckUnlockState(listMission[i], true))
					{
						StageId = mission.MasterMission.StageId;
						GetAreaPushMission(StageId);
						isInPushMissionClearStage = true;
						break;
					}
				}
			}

		}
	}
}
