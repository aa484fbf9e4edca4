/*
 * Runs the ticket-quest entry screen, where the area list can expand into a stage list, and
 * IsSingle selects single-player or multiplayer behaviour. PassParams calls ResetScene to rebuild
 * CurrentQuests from the ticket service and may record an area to auto-snap to. BeforeShow then
 * counts frames in WaitForInit until up to ten items have had time to appear, marks loading done
 * and sets up the push-mission arrows. An area click goes through OnThisAreaClick, which either
 * redirects to another scene after a confirm dialog or calls OnShowStage to open or close the
 * stage list with LeanTween animations. A stage click passes lock, area validity, stamina and
 * condition checks before SwitchNextScene leaves the screen, while a self-restarting coroutine
 * refreshes icon blinking every 1.5 seconds.
 */
#define LOGGER
using UnityEngine;
using UnityEngine.UI;

using System.Linq;
using System.Collections;
using System.Collections.Generic;

using Foundation.Databinding.Model;

using AppData;

/// <summary>
/// 티켓(달성형) 퀘스트, 티켓(달성형) 멀티 퀘스트 진입 공통뷰
/// </summary>
public class SceneTicketNewViewModel : SceneContext
{
    //-----Const-----
	private const float HEIGHT_PER_AREA = 155.0f;
	
    //-----UI Object-----
	public RectTransform ScrollView;
	public ScrollRectThreshold ScrollRectArea;
	public Foundation.Databinding.Components.ListPoolSnapBinderThres listPoolSnap;
	public GameObject ScrollRectStage;
	public GameObject ScrollViewStage;
	public GameObject ButtonTicketHistoryGO;
	/// <summary>
	/// Shown and hidden only through IsShowStage, so it is active exactly while the stage list is
	/// open.
	/// </summary>
	public GameObject BlockGO; //Item뒤에 가리는 역할
	public GameObject EmptyAlert;
	/// <summary>
	/// Only the first entry is used, as the template cloned for both the area arrow and the stage
	/// arrow in OnAddArrow.
	/// </summary>
	public List<GameObject> Mission;
	
    //----Attritube-----
	public bool IsSingle = true;
	/// <summary>
	/// Set by GetAreaPushMission when an area for the ticket push mission is in the list, and
	/// cleared only by ResetScene; it gates all arrow creation, display and movement.
	/// </summary>
	public bool IsInPushMission = false;
	
    //-----Top Menu-----
    [SerializeField]
	private bool _isSelectArea = false;
	public bool IsSelectArea
	{
		get{return _isSelectArea;}
		set
		{
      		_isSelectArea = value;
            NotifyProperty("IsSelectArea", value);
		}
	}
	
    [SerializeField]
	private bool _isShowStage = false;
	/// <summary>
	/// Unlike the other flags, this setter sends no property notification and drives the view
	/// directly: BlockGO follows the value, and the stage scroll rect is hidden by scaling X to 0
	/// rather than deactivating it, so it keeps its place and children.
	/// </summary>
	public bool IsShowStage
	{
        get { return _isShowStage; }
		set
		{
            _isShowStage = value;
			setActiveGO(BlockGO, value);
			if (value == true)
			{
				ScrollRectStage.transform.localScale = Vector3.one;
			}
			else
			{
				ScrollRectStage.transform.localScale = new Vector3(0.0f, 1.0f, 1.0f);
			}
		}
	}
	
    [SerializeField]
    private bool _isShowScrollBar = false;
    public bool IsShowScrollBar
    {
        get { return _isShowScrollBar; }
        set
        {
            _isShowScrollBar = value;
            NotifyProperty("IsShowScrollBar", value);
        }
    }
    #region CurSelectArea
    
    [SerializeField]
	private UserArea _curSelectArea = new UserArea();
	public UserArea CurSelectArea
	{
		get {return _curSelectArea;}
		set
		{	
			_curSelectArea = value;
			NotifyProperty("CurSelectArea", value);
		}
	}
	
	[SerializeField]
	private UserStage _curUserStage = new UserStage();
	public UserStage CurUserStage
	{
		get {return _curUserStage;}
		set
		{
			_curUserStage = value;
			NotifyProperty("CurUserStage", value);
		}
	}
	
    #endregion

    /// <summary>
    /// Holds the push-mission area id after GetAreaPushMission, or an empty string; OnAddArrow and
    /// OnShowStage compare area ids against it to decide where the stage arrow belongs.
    /// </summary>
    private string AreaId = string.Empty;

	[SerializeField]
	private bool _isShowArea = false;
	public bool IsShowArea
	{
		get { return _isShowArea; }
		set
		{
            _isShowArea = value;
            NotifyProperty("IsShowArea", value);
		}
	}
	
    [SerializeField]
	private bool _isShowNotify = false;
	/// <summary>
	/// Drives the empty-list alert object directly; ResetScene sets it true when no quest icon was
	/// built.
	/// </summary>
	public bool IsShowNotify
	{
		get { return _isShowNotify; }
		set
		{
            _isShowNotify = value;
            setActiveGO(EmptyAlert, value);
		}
	}
	
	[SerializeField]
	private bool _showbtnTicketHistory = false;
	public bool ShowbtnTicketHistory
	{
		get {return _showbtnTicketHistory;}
		set
		{
			_showbtnTicketHistory = value;
			setActiveGO(ButtonTicketHistoryGO, value);
		}
	}
	
    #region Service
    private AreaService areaService = SF.Get<AreaService>();
    private StageService stageService = SF.Get<StageService>();
    private UserInfoService userInfoService = SF.Get<UserInfoService>();
    private TicketService ticketService = SF.Get<TicketService>();
    private UserPreferenceService preferenceService = SF.Get<UserPreferenceService>();
    #endregion

    #region Datay
    /// <summary>
    /// Refreshed from userInfoService in ResetScene, when the stage list opens and after a stamina
    /// restore, because SwitchNextScene reads its stamina values.
    /// </summary>
    private UserInfo CurUserInfo;
	
	public ObservableCollection<NormalQuestIconController> CurrentQuests = new ObservableCollection<NormalQuestIconController>();
	public ObservableCollection<UserStageController> CurrentStageList = new ObservableCollection<UserStageController>();
    public ObservableCollection<UserMonster> FusionMonsters = new ObservableCollection<UserMonster>();
    public ObservableCollection<int> MonsterStars = new ObservableCollection<int>();
    /// <summary>
    /// Stages of the selected area, fetched when the list opens; CurrentStageList fills from it one
    /// item per frame, and code that needs the full list waits until both counts match.
    /// </summary>
    public List<UserStage> ListStageForIndex = new List<UserStage>();
    #endregion
	
	private float prePosY = 0.0f;
	private float prePosYStage = 0.0f;
	private MultiType multiType;

    /// <summary>
    /// Set only by WaitForInit once enough frames have passed, and exposed as IsReadyShow.
    /// </summary>
    private bool isLoadDone = false;
	/// <summary>
	/// False while an expand or collapse animation runs; OnShowStage ignores clicks until
	/// OnExpandComplete sets it back to true.
	/// </summary>
	private bool IsDoneAnim = false;
    private bool isAutoSnap = false;	
	/// <summary>
	/// Becomes true once the user confirms a stage's condition dialog, so SwitchNextScene asks only
	/// once; it is cleared again by BeforeShow and ResetScene.
	/// </summary>
	private bool _isCheckCondition = false;
    
	/// <summary>
    /// updateStatus
    /// </summary>
    private System.Collections.IEnumerator intervalUpdateStatus = null;
	
    /// <summary>
    /// Arrows
    /// </summary>
	public List<GameObject> ListArrow = new List<GameObject>();
	
	public float TIME_SLIDE = 0.3f;
	
	/// <summary>
	/// Written by MoveArrow and cleared again by moveArrow as soon as it starts; the loop ends when
	/// this flag is true or the stage count runs out.
	/// </summary>
	private bool stopAnim = false;
	
	/// <summary>
	/// The quest icon whose item was expanded in OnShowStage, kept so ActiveScrollRect can collapse
	/// the same item later.
	/// </summary>
	private NormalQuestIconController curIconController;
	
    /// <summary>
    /// Checking item added
    /// </summary>
	private int countAddedItem = 0;
	/// <summary>
	/// Number of frames WaitForInit waits for, capped at 10; for example 25 quests give 10 and 4
	/// quests give 4.
	/// </summary>
	private int numOfBuffer = 0;
		
	/// <summary>
	/// The scene reports it is ready only after WaitForInit has finished counting frames.
	/// </summary>
	public override bool IsReadyShow
	{
		get {return isLoadDone;}
	}

	/// <summary>
	/// Stops both repeating coroutines so no blinking or arrow motion continues while the screen is
	/// hidden.
	/// </summary>
	public override void BeforeHide ()
	{
		base.BeforeHide ();

		if (intervalUpdateStatus != null)
		{
			// intervalUpdateStatus always holds the newest enumerator because OnIntervalStatus
			// stores each restart, so this stops the live cycle.
			StopCoroutine (intervalUpdateStatus);
		}
		
		// Works because moveArrow is always started by name in MoveArrow.
		StopCoroutine("moveArrow");
	}
	
    public override void BeforeLoad()
    {
        base.BeforeLoad();
		
		// Default multiplayer type; PassParams may replace it from its first argument in multi
		// mode.
		multiType = MultiType.EVERYONE;
		
		OnBtnBackClick += OnClickBack;
		if (listPoolSnap != null)
		{
			// OnExpandComplete is what sets IsDoneAnim back to true and finishes an auto-snap, so
			// list tweens must report back through this callback.
			listPoolSnap.callbackOnTween += OnExpandComplete;
		}
    }

    public override void AfterShow()
    {
        base.AfterShow();
        
		// Restarts the stage arrow when returning to an already loaded screen during the push
		// mission; StopCoroutine comes first so two loops never move the same arrow.
		if(isLoadDone && IsInPushMission)
		{
			StopCoroutine("moveArrow");
			MoveArrow("ArrowStage");
		}
		
		if(listPoolSnap != null)
		{
	        listPoolSnap.timeTween = TIME_SLIDE;
	        // isAutoSnap is set by PassParams when an area was passed in, so the list scrolls to
	        // that area as soon as it is shown.
	        if (isAutoSnap == true && CurSelectArea != null)
	        {
	            AutoSnap(CurSelectArea);
	        }
		}
        // Stops any earlier blink cycle before starting a new one, so repeated shows do not stack
        // several loops.
        if (intervalUpdateStatus != null)
            StopCoroutine(intervalUpdateStatus);
        intervalUpdateStatus = OnIntervalStatus();
        StartCoroutine(intervalUpdateStatus);
    }
	
	#region Mission Arrow

	public void OnAddArrow()
	{
		// Runs once per reset, since ResetScene empties ListArrow; the arrows are built only for
		// the first quest whose area id equals AreaId.
		if(IsInPushMission && ListArrow.Count == 0)
		{
			// Vertical offset of the first row; each later row is HEIGHT_PER_AREA lower, so index
			// 2 gives y = -180 - 155 * 2 = -490.
			int _recalcY = 180;
			for(int i = 0; i < CurrentQuests.Count; i++)
			{	
				if(CurrentQuests[i].UserArea != null && CurrentQuests[i].UserArea.Id == this.AreaId)
				{
					GameObject _arrowArea = null;
					_arrowArea = Instantiate(this.Mission[0]) as GameObject;
					if(_arrowArea != null)
					{
						_arrowArea.transform.SetParent(ScrollView.transform, false);
						_arrowArea.transform.localPosition = new Vector3(0.0f, -_recalcY - (HEIGHT_PER_AREA * i));
						// Both arrows start hidden and are named so that VisibleArrow and
						// MoveArrow can find them by name.
						_arrowArea.SetActive(false);
						_arrowArea.name = "ArrowArea";
						this.ListArrow.Add(_arrowArea);
					}
					
					
					GameObject _arowStage = null;
					_arowStage = Instantiate(this.Mission[0]) as GameObject;
					if(_arowStage != null)
					{
						_arowStage.transform.SetParent(ScrollViewStage.gameObject.transform, false);
						// Same starting point that moveArrow resets to, at the first stage row.
						_arowStage.transform.localPosition = new Vector3(-220, -205.0f, 0.0f);
						_arowStage.SetActive(false);
						_arowStage.name = "ArrowStage";
						this.ListArrow.Add(_arowStage);
					}
					
					break;
				}
			}
		}
	}
	
	public void VisibleArrow(string _name, bool _active)
	{
		// Only the first arrow with the given name is changed; an unknown name does nothing.
		if(this.ListArrow != null)
		{
			for(int i = 0; i < this.ListArrow.Count; i++)
			{
				if(this.ListArrow[i].name == _name)
				{
					this.ListArrow[i].SetActive(_active);
					break;
				}
			}
		}
	}
	public void MoveArrow(string _name)
	{
		// Set before the coroutine starts; moveArrow clears it again as it begins.
		this.stopAnim = true;
		if(this.ListArrow != null)
		{
			for(int i = 0; i < this.ListArrow.Count; i++)
			{
				if(this.ListArrow[i].name == _name)
				{
					// Started by string name so callers and BeforeHide can stop it with
					// StopCoroutine("moveArrow").
					StartCoroutine("moveArrow", this.ListArrow[i]);
					break;
				}
			}
		}		
	}
 
	private IEnumerator moveArrow(GameObject arrow)
	{
		int curIndex = 0;
		arrow.transform.localPosition = new Vector3(-220, -205.0f, 0.0f);
		this.stopAnim = false;
		// Waits until loading is done and DelaysAddStage has added every stage, because the loop
		// below uses the stage count to wrap.
		while(this.isLoadDone == false || this.ListStageForIndex.Count != this.CurrentStageList.Count)
		{
			yield return new WaitForEndOfFrame();
		}
		while (curIndex < CurrentStageList.Count && this.stopAnim == false) 
		{
			// Steps the arrow down one stage row of 150 units, for example index 2 gives y = -205
			// - 300 = -505, then wraps to the top after the last stage.
			arrow.transform.localPosition = new Vector3(arrow.transform.localPosition.x, -205 - (curIndex * 150), 0.0f);
			curIndex ++;
			if (curIndex == this.CurrentStageList.Count)
			{
				curIndex = 0;
			}
			// Each position is held for 1.6 seconds before moving on.
			yield return new WaitForSeconds (1.6f);
		}
		yield return null;
	}

	#endregion
	
	
    #region Logic
	
	/// <summary>
    /// 이동할 아이템 스냅
    /// </summary>
	/// <param name="uArea"></param>
    public void AutoSnap(UserArea uArea)
    {
        isAutoSnap = true;

        int index = 0;
        // Falls back to index 0 when the area is not in the list.
        for (int i = 0; i < CurrentQuests.Count; i++)
        {
            if (CurrentQuests[i].UserArea != null && uArea.Id == CurrentQuests[i].UserArea.Id)
            {
                index = i;
                break;
            }
        }
        // Input on the my-page scene is turned off during the snap and turned back on in
        // OnExpandComplete, which also opens the stage list for the snapped area.
        SceneManager.Instance.MyPageRealScene.EventControl.enabled = false;
        listPoolSnap.OnSnapToItemWithIdx(index, true);
        return;
    }
	
    #endregion
	
	#region Thread update Status

    /// <summary>
    /// 주기적으로 status를 체크하고 blink를 갱신
    /// </summary>
    private IEnumerator OnIntervalStatus()
    {
		// First half of the 1.5 second cycle: every quest icon, and every stage icon when the
		// stage list is open, hides its blink.
		foreach (NormalQuestIconController value in CurrentQuests)
		{
			value.OnBlinkHide();
		}
		if(IsShowStage)
		{
			foreach (UserStageController value in CurrentStageList)
			{
				value.OnBlinkHide();
			}
		}
        // After 0.25 seconds the quest icons recompute their blink status and show it again.
        yield return new WaitForSeconds(0.25f);
        foreach (NormalQuestIconController value in CurrentQuests)
        {
            value.OnUpdateBlinkStatus();
            value.OnBlinkShow();
        }
		if(IsShowStage)
		{
	        foreach (UserStageController value in CurrentStageList)
	        {
	            value.OnBlinkShow();
	        }
		}
         // After 1.25 more seconds a new cycle is started and stored, so BeforeHide can always
         // stop the current one.
         yield return new WaitForSeconds(1.25f);
         intervalUpdateStatus = OnIntervalStatus();
         StartCoroutine(intervalUpdateStatus);
    }

    #endregion

    public override void PassParams(params object[] args)
    {
		base.PassParams(args);
		
        // ResetScene runs before the arguments are read, because it clears CurSelectArea and
        // isAutoSnap, which are then set from the arguments.
        ResetScene();
        if (listPoolSnap != null) listPoolSnap.OnForceCollapse();
        if (IsSingle)
        {
			// Single mode expects an optional UserArea as the first argument; multi mode expects a
			// MultiType first and an optional UserArea second.
			if(args != null && args.Length > 0)
			{
				CurSelectArea = args[0] as UserArea;
				isAutoSnap = true;			
			}
        }
        else
        {
	        if(args != null && args.Length > 0)
			{
				 multiType = (MultiType)args[0];

				if(args.Length > 1)
				{
					CurSelectArea = args[1] as UserArea;
					isAutoSnap = true;
				}
			}
        }

        // Removing the handler before adding it keeps one subscription even when PassParams runs
        // many times.
        OnBtnHelpClick -= OnClickHelpBtn;
        OnBtnHelpClick += OnClickHelpBtn;

        // The help page opens automatically while the preference is still false, its default.
        if (!preferenceService.GetBool(GameDefine.HELP_BOX_TICKET_QUEST, false))
        {
            OnClickHelpBtn();
        }
    }
	
    protected override FooterButtonType ActiveFooterButton
    {
        get
        {
            return FooterButtonType.HOME;
        }
    }
	
	public override void BeforeShow()
	{
		base.BeforeShow();
		
		_isCheckCondition = false;
		// Load completion is counted in frames rather than checked against the list, giving pooled
		// items time to appear before isLoadDone is set.
		StartCoroutine(WaitForInit());
	}
	
	private IEnumerator WaitForInit()
	{
		// One frame per step; each step starts a fresh coroutine instead of looping.
		yield return null;
		
		countAddedItem ++;
		// With an empty list numOfBuffer is 0, so the first step already finishes.
		if(countAddedItem >= numOfBuffer)
		{
			isLoadDone = true;
			CheckPushMission();
			yield break;
		}

		StartCoroutine(WaitForInit());
	}
	
	#region Logic Data

    public void ResetScene()
    {
		this.IsInPushMission = false;
		this.isAutoSnap = false;
		IsDoneAnim = true;
		isLoadDone = false;
		
		// Returns every flag and selection to the closed state; the IsShowStage setter also hides
		// BlockGO and collapses the stage rect.
		IsSelectArea = true;
		CurSelectArea = null;
		IsShowStage = false;
        IsShowScrollBar = true;
		ShowbtnTicketHistory = false;
		
		CurrentQuests.Clear();
		// Collapses the stage view vertically so OnShowStage can grow it back with
		// LeanTween.scaleY.
		ScrollViewStage.GetComponent<RectTransform>().localScale = new Vector3(1.0f, 0.0f, 1.0f);
		
		this._isCheckCondition = false;
		
		// Old arrows are destroyed right away so OnAddArrow, which builds only when ListArrow is
		// empty, can create new ones.
		for(int i = ListArrow.Count - 1; i >= 0; i--)
		{
			DestroyImmediate(ListArrow[i]);
		}		
		ListArrow.Clear();
        CurUserInfo = userInfoService.FindOne();

        ScrollRectArea.enabled = true;
        IsShowArea = true;
        foreach (var ticketSet in ticketService.GetAllList())
        {
            foreach (var area in ticketSet.UserAreaTicketList)
            {
                // Ticket areas are listed only when validation succeeds.
                var valid = areaService.ValidateArea(area.Id);
                if (valid.result == BusinessResult.SUCCESS)
                {
                    NormalQuestIconController normalQuestIconController = new NormalQuestIconController(area);
                    CurrentQuests.Add(normalQuestIconController);
                }
            }

            // For event areas, each ticket set adds at most one icon, built from the ticket set
            // itself, for the first area that drops a monster and is either valid or only expired.
            foreach (var eventArea in ticketSet.UserAreaEventList)
            {
                if (eventArea.isHaveDropMonster)
                {
                    var valid = areaService.ValidateArea(eventArea.Id);
                    if (valid.result == BusinessResult.SUCCESS || valid.errorCode == BusinessResult.ERROR_CODE_AREA_EXPIRED)
                    {
                        NormalQuestIconController normalQuestIconController = new NormalQuestIconController(ticketSet);
                        CurrentQuests.Add(normalQuestIconController);
                        break;
                    }
                }
            }
        }

        if (CurrentQuests.Count > 0)
            IsShowNotify = false;
        else
            IsShowNotify = true;

        // Caps the frame count WaitForInit waits for at 10.
        numOfBuffer = CurrentQuests.Count > 10 ? 10 : CurrentQuests.Count;
        countAddedItem = 0;
    }
	
	/// <summary>
    /// 지역을 선택했을 때 
    /// </summary>
    /// <param name="uArea"></param>
    public void OnThisAreaClick(UserArea uArea)
    {
		CurSelectArea = uArea;
		VisibleArrow("ArrowArea", false);

		// A locked area is blocked only when one of the two version flags is on; otherwise it goes
		// on like an unlocked one.
		if (CurSelectArea.IsLocked)
		{
            if (VersionControl.IsApplyLockFeature || VersionControl.IsApplyPushMissionV2)
			{
                if (VersionControl.IsApplyLockFeature)
                {
                    SceneManager.Instance.ShowMessageDialog(GameDefine.LOCK_AREA_LIST,
    					GameDefine.BLOCK_PVP_MAX_LEVEL_MSG);
                }
                else
                {
                    SceneManager.Instance.ShowMessageDialog(GameDefine.BLOCK_EVENT_VERYHARD,
                        string.Format(GameDefine.BLOCK_EVENT_VERYHARD_MSG, CommonLogicManager.Instance.Event_Init_Name));
                }
				return;
			}
		}
		
        // A multiplayer screen cannot run a single-only area, so the user is asked to switch, and
        // OnOpenStage opens the single ticket scene.
        if (!IsSingle && CurSelectArea.MasterArea.LimitType == LimitType.SINGLE)
        {
            SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_QUEST_CONFIRM,
				DialogContext.CreateCallBacks(OnOpenStage), GameDefine.SINGLE_QUEST_ONLY_MESSAGE);
        }
        else if (CurSelectArea.MasterArea.LimitType == LimitType.MULTI && CurSelectArea.MasterArea.LimitGuest == 1)
        {
            if (IsSingle)
            {
				// Tells the dialog whether this is the push-mission area; cancelling shows the
				// area arrow again through OnCancelSwitchScene.
				bool _isPushMission = (IsInPushMission && CurSelectArea.Id == GameDefine.AREA_MISSION_7);
                SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_QUEST_CONFIRM,
					DialogContext.CreateCallBacks(OnOpenStage, OnCancelSwitchScene), GameDefine.QUEST_TWO_PLAYER_MESSAGE, _isPushMission);
            }
            else
            {
				if (!IsShowStage)
				{
	                SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_QUEST_CONFIRM,
						DialogContext.CreateCallBacks(OnOpenStageForTwoPpl), GameDefine.QUEST_TWO_PLAYER_MESSAGE);
				}
				else
				{
					OnShowStage(CurSelectArea);
				}
            }
        }
        else if (IsSingle && CurSelectArea.MasterArea.LimitType == LimitType.MULTI)
        {
			bool _isPushMission = (IsInPushMission && CurSelectArea.Id == GameDefine.AREA_MISSION_7);
            SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_QUEST_CONFIRM,
					DialogContext.CreateCallBacks(OnOpenStage, OnCancelSwitchScene), GameDefine.MULTI_QUEST_ONLY_MESSAGE, _isPushMission);
        }
        else
        {
			// Areas with no restriction for this mode only toggle the stage list.
			OnShowStage(CurSelectArea);
		}
    }
	
	public void OnCancelSwitchScene(params object[] args)
	{
		VisibleArrow("ArrowArea", true);
	}

    /// <summary>
    /// 이용권 클릭시
    /// </summary>
    /// <param name="userQuestTicket"></param>
    public void OnThisTicketClick(UserQuestTicket userQuestTicket)
    {
        if (IsSingle)
        {
            SceneManager.Instance.SwitchStateWithRef(ContextEnum.SCENE_SELECT_EVENT_TICKET, userQuestTicket, IsSingle);
        }
        else
        {
            SceneManager.Instance.SwitchStateWithRef(ContextEnum.SCENE_SELECT_EVENT_TICKET, userQuestTicket, IsSingle, multiType);
        }
    }

    public void OnOpenStageForTwoPpl(params object[] args)
    {
        OnShowStage(CurSelectArea); 
    }

    /// <summary>
    /// 스테이지 리스트 오픈
    /// </summary>
    /// <param name="_userArea"></param>
    public void OnShowStage(UserArea _userArea)
    {
        // The stage list is fetched only when opening, so closing never reloads it.
        if (IsShowStage == false)
        {
			ListStageForIndex = stageService.GetListStage(this.CurSelectArea.Id, false);
        }

        // Acts as a toggle guard: clicks are ignored while a tween runs, and while the open list
        // is still being filled one stage per frame.
        if (IsDoneAnim == false || (IsShowStage == true && ListStageForIndex.Count != CurrentStageList.Count)) return;

		if(IsInPushMission && IsDoneAnim == true)
		{
			VisibleArrow("ArrowArea", false);
			// During the push mission the stage arrow appears only inside the mission area's stage
			// list, and its movement restarts from the first row.
			if(CurSelectArea.Id != AreaId)
			{
				VisibleArrow("ArrowStage", false);
			}
			else
			{
				VisibleArrow("ArrowStage", true);
				StopCoroutine("moveArrow");
				MoveArrow("ArrowStage");
			}
		}

        int index = 0;
        for (int i = 0; i < CurrentQuests.Count; i++)
        {
            if (CurrentQuests[i].UserArea != null && CurSelectArea.Id == CurrentQuests[i].UserArea.Id)
            {
                index = i;
				curIconController = CurrentQuests[i];
                break;
            }
        }


        // Cleared before starting the tweens; OnExpandComplete sets it back when the list pool
        // reports its tween.
        IsDoneAnim = false;
        
        if (IsShowStage == false)
        {
            // Opening expands the list at the selected row, grows the stage view over TIME_SLIDE
            // seconds, adds stages frame by frame and slides the stage rect to y = -122.
            listPoolSnap.OnExpandList(index);
			if(curIconController != null && curIconController.item != null)
        		curIconController.item.OnExpandItem(TIME_SLIDE, LeanTweenType.linear);
            IsShowStage = true;
            LeanTween.scaleY(ScrollViewStage, 1.0f, TIME_SLIDE);
            StartCoroutine(DelaysAddStage());
            CurUserInfo = userInfoService.FindOne();
            LeanTween.moveLocalY(ScrollRectStage.gameObject, -122, TIME_SLIDE).setOnComplete(OpenArea);
        }
        else
        {
            // Closing shrinks the stage view in half the slide time, 0.15 seconds with the default
            // 0.3, and ActiveScrollRect then collapses the area list.
            LeanTween.scaleY(ScrollViewStage, 0.0f, TIME_SLIDE * 0.5f).setOnComplete(ActiveScrollRect);
        }
    }

    /// <summary>
    /// 스데이지 선택시
    /// </summary>
    /// <param name="uStage"></param>
    public void OnThisStageClick(UserStage uStage)
    {
        CurUserStage = uStage;
		
		// Locked stages stop here with a message whose text depends on the push-mission version
		// flag.
		if (SF.Get<MissionService>().IsLockStage(CurUserStage))
		{
            if (!VersionControl.IsApplyPushMissionV2)
            {
                SceneManager.Instance.ShowMessageDialog(GameDefine.LOCK_STAGE_LIST,
				    GameDefine.BLOCK_PVP_MAX_LEVEL_MSG);
            }
            else
            {
                SceneManager.Instance.ShowMessageDialog(GameDefine.BLOCK_EVENT_VERYHARD,
                    string.Format(GameDefine.BLOCK_EVENT_VERYHARD_MSG, CommonLogicManager.Instance.Event_Init_Name));
            }
			return;
		}

        // The area is checked again at stage click time; when expired or out of tickets, the
        // dialog's callback ResetSceneFail runs the area click again, and any other failure shows
        // nothing.
        var valid = areaService.ValidateArea(CurSelectArea.Id);
        if (valid.result == BusinessResult.SUCCESS)
        {
            SwitchNextScene();
        }
        else if (valid.errorMessage == BusinessResult.ERROR_MESSAGE_AREA_EXPIRED || valid.errorMessage == BusinessResult.ERROR_MESSAGE_NOT_ENOUGH_TICKET)
        {
            SceneManager.Instance.ShowMessageDialog(GameDefine.EXPIRED_AREA, string.Empty, ResetSceneFail);
        }
    }

    private IEnumerator DelaysAddStage()
    {
        // Adds one controller per frame; moveArrow and OnShowStage wait until this list's count
        // matches ListStageForIndex.
        CurrentStageList.Clear();
        foreach (var item in ListStageForIndex)
        {
            yield return null;
            CurrentStageList.Add(new UserStageController(item));
        }
    }

    public void ResetSceneFail(params object[] args)
    {
        OnThisAreaClick(CurSelectArea);
    }

    public void OnRegenStamina(params object[] args)
    {
        UpdateStaminaBL updateStaminaBl = new UpdateStaminaBL();
        // Submit(true) asks for a stamina restore; on success the user data is synced and
        // CurUserInfo refreshed before retrying SwitchNextScene, which reads it.
        UpdateStaminaBL.UpdateStaminaResult v = updateStaminaBl.Submit(true) as UpdateStaminaBL.UpdateStaminaResult;

        if (v.result == BusinessResult.SUCCESS)
        {
            UserDataSyncService.SyncForLogic(DataLogicType.RESTORE_STAMINA);
            CurUserInfo = userInfoService.FindOne();
            SwitchNextScene();
        }
        else if (v.result == BusinessResult.FAIL)
        {
            if (v.errorCode == BusinessResult.ERROR_CODE_NOT_ENOUGH_DIAMOND)
            {
                // Running out of diamonds offers the diamond shop through OnGoToDiamondShop.
                SceneManager.Instance.ShowMessageDialog(string.Empty, GameDefine.NOT_ENOUGH_DIAMOND_MESSAGE, OnGoToDiamondShop);
            }
            else if (v.errorCode == BusinessResult.ERROR_CODE_STAMINA_IS_FULL)
            {
                SceneManager.Instance.ShowMessageDialog(GameDefine.STAMINA_IS_FULL_NOT_RECOVERY_TITLE, 
                    GameDefine.STAMINA_IS_FULL_NOT_RECOVERY);
            }
            else
            {
                SceneManager.Instance.ShowMessageDialog("Error", v.errorMessage);
            }
        }
    }

    #endregion
	
    #region Next scene
    public void SwitchNextScene()
    {
        // Blocks only when the stage costs more than the maximum stamina and the current stamina
        // is also short; with maximum 50, cost 60 and stamina 40 it stops, but stamina 70 lets it
        // go on.
        if (CurUserInfo.StaminaMax < CurUserStage.StaminaCost && (int)CurUserInfo.Stamina < CurUserStage.StaminaCost)
        {
            SceneManager.Instance.ShowMessageDialog(GameDefine.TITLE_NOT_ENOUGHT_MAX_STAMINA, GameDefine.NOT_ENOUGH_MAX_STAMINA);
            return;
        }

        // Stages with conditions first show the condition dialog; its confirm callback sets
        // _isCheckCondition and calls this method again.
        if (CurUserStage.IsHaveCondition && !_isCheckCondition)
        {
            SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_SHOW_CONDITION, DialogContext.CreateCallBacks(OnShowConditionClose,
                OnShowConditionConfirm, OnShowConditionAgain), GameDefine.QUEST_CONDITION_CONFIRM,
                true, CurUserStage.MasterStage, IsSingle);
            return;
        }

        var stageBl = SF.Get<StageService>().SelectStage(CurSelectArea.Id, CurUserStage.StageId);
        if (stageBl.result == BusinessResult.SUCCESS)
        {
			// On success, single mode goes to helper selection and multi mode to host team
			// selection with the stored multiplayer type.
			if (IsSingle)
            {
                SceneManager.Instance.SwitchStateWithRef(ContextEnum.SCENE_HELPER_SELECTION, CurSelectArea, CurUserStage);
            }
            else
            {
                SceneManager.Instance.SwitchStateWithRef(ContextEnum.SCENE_SELECT_TEAM_MULTI_HOST, multiType, CurSelectArea, CurUserStage);
            }
        }
        else if (stageBl.errorMessage == BusinessResult.ERROR_MESSAGE_NOT_ENOUGH_STAMINA)
        {
            // A stamina recovery is offered only when stamina is below maximum; both dialogs send
            // confirmation to OnRegenStamina.
            if ((int)this.CurUserInfo.Stamina < CurUserInfo.StaminaMax)
            {
                UserMission missionStamina = SF.Get<MissionService>().GetUserMission(GameDefine.MISSION_VER2_13);
                if (missionStamina != null && missionStamina.StatusType != MissionStatusTypeEnum.DONE)
                {
					SceneManager.Instance.ShowConfirmNewDialog (GameDefine.HEADER_NOT_ENOUGHT_STAMINA, GameDefine.TITLE_NOT_ENOUGH_STAMINA, 
						GameDefine.CONTENT_NOT_ENOUGH_STAMINA, OnRegenStamina, null, null, null);
                }
                else
                {
                    SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_LOW_STAMINA,
                        DialogContext.CreateCallBacks(OnRegenStamina));
                }
            }
        }
        else
        {
            Logger.Log(stageBl.errorMessage, string.Empty, string.Empty);
        }
    }
    /// <summary>
    /// Closing leaves _isCheckCondition false, so the next attempt shows the condition dialog
    /// again.
    /// </summary>
    public void OnShowConditionClose(params object[] args)
    {
    }

    public void OnShowConditionConfirm(params object[] args)
    {
        _isCheckCondition = true;
        SwitchNextScene();
    }

    public void OnShowConditionAgain(params object[] args)
    {
        // Shows the same condition dialog again with the same callbacks, so the user can keep
        // reopening it.
        SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_SHOW_CONDITION, DialogContext.CreateCallBacks(OnShowConditionClose,
                OnShowConditionConfirm, OnShowConditionAgain), GameDefine.QUEST_CONDITION_CONFIRM,
                true, CurUserStage.MasterStage, IsSingle);
    }

    public void OnGoToDiamondShop(params object[] args)
    {
        var userMission = new UserMission();
        // Which mission gates the shop depends on the push-mission version flag; the shop opens
        // only once that mission is done, otherwise a block message is shown.
        if (!VersionControl.IsApplyPushMissionV2)
        {
            userMission = SF.Get<MissionService>().GetUserMission(GameDefine.MISSION_4);
        }
        else
        {
            userMission = SF.Get<MissionService>().GetUserMission(GameDefine.MISSION_VER2_5);
        }
        if (userMission != null && userMission.StatusType == MissionStatusTypeEnum.DONE)
        {
            SceneManager.Instance.SwitchStateWithRef(ContextEnum.SCENE_BUY_DIAMOND);
        }
        else
        {
            SceneManager.Instance.ShowForceMessageDialog(GameDefine.BLOCK_SHOP, string.Empty);
        }
    }
    #endregion

    public void OpenArea()
    {
    }

    /// <summary>
    /// 씬 이동 ( 지역퀘스트, 멀티 지역퀘스트)
    /// </summary>
    /// <param name="args"></param>
    public void OnOpenStage(params object[] args)
    {
        // Called after a mode-switch confirm: the single screen moves to the multiplayer ticket
        // scene and the multiplayer screen to the single one, both given the selected area.
        if (IsSingle)
        {
            SceneManager.Instance.SwitchStateWithRef(ContextEnum.SCENE_MULTI_TICKET, multiType, CurSelectArea);
        }
        else
        {
			SceneManager.Instance.SwitchStateWithRef(ContextEnum.SCENE_TICKET_NEW, CurSelectArea);
        }
    }

    /// <summary>
    /// Scroll view까지 닫히면 호출
    /// </summary>
    public void ActiveScrollRect()
    {
		
        // The area arrow comes back 0.3 seconds later, after IsShowStage below is false, so
        // DelaysShowArrow shows it.
        StartCoroutine(DelaysShowArrow());

        listPoolSnap.OnCollapseList();
        ShowbtnTicketHistory = false;
		if(curIconController != null && curIconController.item != null)
        	curIconController.item.OnCollapseItem(TIME_SLIDE, LeanTweenType.linear);
        IsShowStage = false;
    }

    /// <summary>
    /// 티켓 Info UserArea
    /// </summary>
    /// <param name="uArea"></param>
    public void OnShowAreaDetails(UserArea uArea)
    {
        UserArea area = uArea;
        CurSelectArea = area;
        // The drop-monster dialog opens only when the drop id is neither empty nor "0".
        if (!string.IsNullOrEmpty(CurSelectArea.MasterArea.DropMonsterId) && CurSelectArea.MasterArea.DropMonsterId != "0")
        {
            SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_FUSION_RECEIPT, null, CurSelectArea.MasterArea.DropMonsterId);
        }
    }

    /// <summary>
    /// 티켓 History(만료 티켓) 인포
    /// </summary>
    public void OnShowTicketHistory()
    {
        // The history dialog needs a selected area with master data and a ticket found by its
        // TicketId; otherwise nothing happens.
        if (CurSelectArea == null || CurSelectArea.MasterArea == null)
            return;

        UserQuestTicket userTicket = new UserQuestTicket();
        userTicket = SF.Get<TicketService>().FindById(CurSelectArea.MasterArea.TicketId);
        if (userTicket != null)
        {
            SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_TICKET_HISTORY, null, userTicket.Id);
        }
    }

    #region UI

    #region Call Back
    /// <summary>
    /// 스냅 완료 콜백
    /// </summary>
    private void OnExpandComplete()
    {
        // Completes an auto-snap: the flag is cleared first so OnShowStage runs once, and input
        // disabled in AutoSnap is turned back on.
        if (isAutoSnap == true && CurSelectArea != null)
        {
            isAutoSnap = false;
            this.OnShowStage(CurSelectArea);
            SceneManager.Instance.MyPageRealScene.EventControl.enabled = true;
        }

		// The history button is shown only while the stage list is open and the area's ticket has
		// expired history.
		if (CurSelectArea != null && CurSelectArea.MasterArea != null && IsShowStage == true)
		{
			ShowbtnTicketHistory = IsHaveExpireTicket(CurSelectArea);
		}
        IsDoneAnim = true;
    }

    public void OnAddArea(GameObject obj)
    {
    }
    #endregion

    /// <summary>
    /// 전위 화면
    /// </summary>
    public void OnClickBack()
    {
        // With the stage list closed, back returns to my page with the matching quest menu;
        // EVERYONE maps to MultiNormal, QRCODE to MultiQRCode and any other type to MultiLine.
        if (IsShowStage == false)
        {
            if (IsSingle)
            {
                SceneManager.Instance.SwitchState(ContextEnum.SCENE_MYPAGE, MypageViewModel.QuestEnum.SingleSelection);
            }
            else
            {
                DialogEnterBattleViewModel.QuestType type = DialogEnterBattleViewModel.QuestType.None;
                if (multiType == MultiType.EVERYONE)
                {
                    type = DialogEnterBattleViewModel.QuestType.MultiNormal;
                }
                else if (multiType == MultiType.QRCODE)
                {
                    type = DialogEnterBattleViewModel.QuestType.MultiQRCode;
                }
                else
                {
                    type = DialogEnterBattleViewModel.QuestType.MultiLine;
                }
                SceneManager.Instance.SwitchState(ContextEnum.SCENE_MYPAGE, MypageViewModel.QuestEnum.MultiSelection, type);
            }
        }
        else
        {
            // With the stage list open, back only closes it through the OnShowStage toggle.
            OnShowStage(CurSelectArea);
        }

        if (SoundManager._Instance != null)
        {
            SoundManager._Instance.PlayCancel();
        }
    }
    private void setActiveGO(GameObject go, bool isActive)
    {
        // Skips null objects and objects already in the wanted state.
        if (go != null && go.activeSelf != isActive)
        {
            go.SetActive(isActive);
        }
    }

    /// <summary>
    /// SHow Stage limit detail in Dialog
    /// </summary>
    /// <param name="uStage"></param>
    public void OnClickStageLimitDetail(UserStage uStage)
    {
        var masterStage = uStage.MasterStage;
        SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_QUEST_CONDITION, null,masterStage, IsSingle);
    }
    #endregion

    public void OnClickHelpBtn()
    {
        // Builds the help page address from the server URL, the ticket-quest help id and the
        // shared web parameters.
        string param = string.Format("{0}/web/page?id={1}&{2}", SettingHelper.SERVER_URL, GameDefine.HELP_TICKET_QUEST, SettingHelper.WebParam());
        SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_WEB_VIEW, null, HelpViewModel.WebStaticType.HelpTicketQuest, param);
    }
	
	public void GetAreaPushMission()
	{
		AreaId = string.Empty;
		// Looks for an icon whose master area id is the push-mission area; when one is found
		// AreaId is set and the loop ends.
		foreach(NormalQuestIconController iconData in CurrentQuests)
		{
			if ((iconData.UserArea != null)
                && (iconData.UserArea.MasterArea != null)
                && (iconData.UserArea.MasterArea.Id == GameDefine.AREA_MISSION_7))
			{
				AreaId = GameDefine.AREA_MISSION_7;
                IsInPushMission = true;
			}

			if(string.IsNullOrEmpty(AreaId) == false)
			{
				break;
			}
		}
	}
	
	public void CheckPushMission()
	{
		// Arrows are set up only when the pending my-page push mission asks the user to use a
		// ticket.
		MasterMission mMission = SF.Get<MissionService>().CheckPushMission(SceneTypeEnum.MY_PAGE);
		if(mMission != null && mMission.ConditionType == MissionConditionTypeEnum.USE_TICKET)
		{
			GetAreaPushMission();
			OnAddArrow();
			if(IsInPushMission)
			{
				// With the stage list already open only the area arrow is hidden; otherwise both
				// arrows are shown and the stage arrow starts moving.
				if(IsShowStage == true)
				{
					VisibleArrow("ArrowArea", false);
				}
				else
				{
					VisibleArrow("ArrowArea", true);
					VisibleArrow("ArrowStage", true);
					StopCoroutine("moveArrow");
					MoveArrow("ArrowStage");
				}
				
				// Resets each arrow's Z position to 0 while keeping its X and Y.
				foreach(GameObject item in ListArrow)
				{
					item.transform.localPosition = new Vector3(item.transform.localPosition.x, item.transform.localPosition.y, 0.0f);
				}
				
			}
		}
	}

    private IEnumerator DelaysShowArrow()
	{
		// Waits the length of the default slide time so the collapse tween has finished before the
		// area arrow is shown.
		yield return new WaitForSeconds(0.3f);
		
		if(IsInPushMission && ListArrow.Count > 0)
		{
			if(IsShowStage == true)
			{
				VisibleArrow("ArrowArea", false);
			}
			else
			{
				VisibleArrow("ArrowArea", true);
			}
		}
	}

    /// <summary>
    /// [주의] Ver1 개발 코드
    /// </summary>
    /// <param name="_curArea"></param>
    public void DelayOpenStage(UserArea _curArea)
    {
        StartCoroutine(DelayShowStage(_curArea));
    }

    private IEnumerator DelayShowStage(UserArea _curArea)
    {
        // Waits half a second before snapping to the area, which then opens its stage list through
        // OnExpandComplete.
        yield return new WaitForSeconds(0.5f);
        AutoSnap(_curArea);
    }

    /// <summary>
    /// History에 만료된 티켓 유무 체크
    /// </summary>
    /// <param name="userArea"></param>
    /// <returns></returns>
    public bool IsHaveExpireTicket(UserArea userArea)
    {
        UserQuestTicket userTicket = new UserQuestTicket();

        // Without an area or master data the lookup is skipped and the newly made ticket is
        // checked instead.
        if (userArea != null && userArea.MasterArea != null)
            userTicket = SF.Get<TicketService>().FindById(userArea.MasterArea.TicketId);

        if (userTicket != null)
        {
            // Any history entry with an expiry date above zero counts as an expired ticket.
            var history = userTicket.ListTicketHistory.FirstOrDefault(s => s.ExpireDate > 0);
            if (history != null)
            {
                return true;
            }
        }

        return false;
    }
}
