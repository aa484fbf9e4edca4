/*
 * Backs a scene that lists areas in three groups, upcoming, running and ended, taken from
 * AreaService. Each group is kept twice: once as a full copy and once as a bound, possibly
 * filtered, collection. The scene also shows the user's counts for three configured tickets and
 * sends area clicks to dialogs or scene switches after checking box capacity, lock, monthly-pass
 * and rank-limit rules. PassParams loads the lists and picks the tab. BeforeShow refreshes ticket
 * display and applies the tab. Click handlers store the clicked area in CurSelectArea, which later
 * dialog callbacks read. BeforeHide hands the collected push-toggle areas to AreaService.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using Foundation.Databinding;
using Foundation.Databinding.View;
using Foundation.Databinding.Model;
using AppData;
using MiniJSON;
                     
public class SceneGuellaAreaViewModel : SceneContext
{
  /// <summary>
  /// Tab to open. PassParams reads it from args[0], and BeforeShow calls the Current or Past tab
  /// handler; Future needs no call because PassParams already set its flags.
  /// </summary>
  public enum GuerrillaTab
  {
    Future,
    Current,
    Past
  };

  private AreaService areaService = SF.Get<AreaService>();

  /// <summary>
  /// Collections the view binds to. After a filter they may hold only a subset of the matching
  /// NoFilter lists.
  /// </summary>
  public ObservableCollection<UserArea> FutureEvent = new ObservableCollection<UserArea>();
  public ObservableCollection<UserArea> CurrentQuests = new ObservableCollection<UserArea>();
  public ObservableCollection<UserArea> EndEvent = new ObservableCollection<UserArea>();

  /// <summary>
  /// Full, unfiltered copies filled only in PassParams. OnSetFilterConditionComplete always filters
  /// from or restores from these, so applying one filter after another never filters an already
  /// filtered result.
  /// </summary>
  private List<UserArea> FutureEventNoFilter = new List<UserArea>();
  private List<UserArea> CurrentQuestsNoFilter = new List<UserArea>();
  private List<UserArea> EndEventNoFilter = new List<UserArea>();

  public ObservableCollection<UserMonster> FusionMonsters = new ObservableCollection<UserMonster>();
  public ObservableCollection<int> MonsterStars = new ObservableCollection<int>();

  [SerializeField]
  private UserArea _curSelectArea = new UserArea();

  /// <summary>
  /// Overwritten by every GetUserTicket call, so it holds only the most recent lookup.
  /// </summary>
  private UserQuestTicket curUserQuestTicket;

  [SerializeField]
  private bool _isSelectArea;
  /// <summary>
  /// True while the future tab is shown. PassParams and each tab handler leave exactly one of
  /// IsSelectArea, IsShowCurrentEvent and IsShowEndEvent true.
  /// </summary>
  public bool IsSelectArea
  {
    get
    {
      return _isSelectArea;
    }
    set
    {
      _isSelectArea = value;
      NotifyProperty("IsSelectArea", value);
    }
  }

  public UserArea CurSelectArea
  {
    get
    {
      return _curSelectArea;
    }
    set
    {
      _curSelectArea = value;
      NotifyProperty("CurSelectArea", value);
    }
  }

  [SerializeField]
  private bool _isShowCurrentEvent;
  public bool IsShowCurrentEvent
  {
    get
    {
      return _isShowCurrentEvent;
    }
    set
    {
      _isShowCurrentEvent = value;
      NotifyProperty("IsShowCurrentEvent", value);
    }
  }

  [SerializeField]
  private bool _isEmptyFutureEvent;
  /// <summary>
  /// The three IsEmpty flags are recomputed after every fill in PassParams and after every filter
  /// change.
  /// </summary>
  public bool IsEmptyFutureEvent
  {
    get
    {
      return _isEmptyFutureEvent;
    }
    set
    {
      _isEmptyFutureEvent = value;
      NotifyProperty("IsEmptyFutureEvent", value);
    }
  }

  [SerializeField]
  private bool _isEmptyCurrentEvent;
  public bool IsEmptyCurrentEvent
  {
    get
    {
      return _isEmptyCurrentEvent;
    }
    set
    {
      _isEmptyCurrentEvent = value;
      NotifyProperty("IsEmptyCurrentEvent", value);
    }
  }

  [SerializeField]
  private bool _isEmptyEndEvent;
  public bool IsEmptyEndEvent
  {
    get
    {
      return _isEmptyEndEvent;
    }
    set
    {
      _isEmptyEndEvent = value;
      NotifyProperty("IsEmptyEndEvent", value);
    }
  }

  [SerializeField]
  private bool _isShowEndEvent;
  public bool IsShowEndEvent
  {
    get
    {
      return _isShowEndEvent;
    }
    set
    {
      _isShowEndEvent = value;
      NotifyProperty("IsShowEndEvent", value);
    }
  }

  [SerializeField]
  private string _ticket4StartID = "6";

  [SerializeField]
  private string _ticket5StartID = "7";

  [SerializeField]
  private string _ticketKingBossID = "11";

  /// <summary>
  /// Cached total quantity over all user tickets, used only by OnClickTicketQuest; starts at zero
  /// and is never reset here.
  /// </summary>
  private int ticketCount = 0;

  // Image Ticket Area
  [SerializeField]
  private string _ticket4StartImageID;
  public string Ticket4StartImageID
  {
    get
    {
      return _ticket4StartImageID;
    }

    set
    {
      _ticket4StartImageID = value;
      NotifyProperty("Ticket4StartImageID", value);
    }
  }

  [SerializeField]
  private string _ticket5StartImageID;
  public string Ticket5StartImageID
  {
    get
    {
      return _ticket5StartImageID;
    }

    set
    {
      _ticket5StartImageID = value;
      NotifyProperty("Ticket5StartImageID", value);
    }
  }

  [SerializeField]
  private string _ticketKingBossImageID;
  public string TicketKingBossImageID
  {
    get
    {
      return _ticketKingBossImageID;
    }

    set
    {
      _ticketKingBossImageID = value;
      NotifyProperty("TicketKingBossImageID", value);
    }
  }

  TicketService ticketService = SF.Get<TicketService>();

  [SerializeField]
  private string _ticket4StartImageAmount;
  public string Ticket4StartImageAmount
  {
    get
    {
      return _ticket4StartImageAmount;
    }

    set
    {
      _ticket4StartImageAmount = value;
      NotifyProperty("Ticket4StartImageAmount", _ticket4StartImageAmount);
    }
  }

  [SerializeField]
  private string _ticket5StartImageAmount;
  public string Ticket5StartImageAmount
  {
    get
    {
      return _ticket5StartImageAmount;
    }

    set
    {
      _ticket5StartImageAmount = value;
      NotifyProperty("Ticket5StartImageAmount", _ticket5StartImageAmount);
    }
  }

  [SerializeField]
  private string _ticketKingBossImageAmount;
  public string TicketKingBossImageAmount
  {
    get
    {
      return _ticketKingBossImageAmount;
    }

    set
    {
      _ticketKingBossImageAmount = value;
      NotifyProperty("TicketKingBossImageAmount", _ticketKingBossImageAmount);
    }
  }

  [SerializeField]
  private bool _hasFilterCondition;
  public bool HasFilterCondition
  {
    get
    {
      return _hasFilterCondition;
    }
    set
    {
      _hasFilterCondition = value;
      NotifyProperty("HasFilterCondition", value);
    }
  }

  public GuerrillaTab CurrentTab;

  /// <summary>
  /// Areas whose push toggle was touched during this visit. Contains keeps repeated clicks from
  /// adding the same entry twice. The list is handed to AreaService and emptied in BeforeHide.
  /// </summary>
  public List<UserArea> listUpdateLocalPush = new List<UserArea>();

  /// <summary>
  /// Resets selection, tab flags and all six lists, then refills them from AreaService. args[0] is
  /// unboxed to GuerrillaTab, so a value of an unrelated type throws InvalidCastException.
  /// </summary>
  public override void PassParams(params object[] args)
  {
    base.PassParams(args);

    listUpdateLocalPush.Clear();

    IsSelectArea = true;
    CurSelectArea = null;
    CurrentTab = GuerrillaTab.Future;

    IsShowCurrentEvent = false;
    IsShowEndEvent = false;

    if (args != null && args.Length > 0)
    {
      CurrentTab = (GuerrillaTab)args[0];
    }

    // Both the bound and unfiltered lists are cleared first so re-entering the scene does not
    // append duplicates.
    CurrentQuests.Clear();
    FutureEvent.Clear();
    EndEvent.Clear();

    FutureEventNoFilter.Clear();
    EndEventNoFilter.Clear();
    CurrentQuestsNoFilter.Clear();

    // Future event
    var futureEvent = areaService.GetListFutureEvent();
    // Each area is added to both collections, so the filtered and unfiltered views share the same
    // UserArea objects.
    foreach (var item in futureEvent)
    {
      FutureEvent.Add(item);
      FutureEventNoFilter.Add(item);
    }

    if (FutureEvent.Count > 0)
    {
      IsEmptyFutureEvent = false;
    }
    else
    {
      IsEmptyFutureEvent = true;
    }

    var endEvent = areaService.GetListEndEvent();
    foreach (var item in endEvent)
    {
      EndEvent.Add(item);
      EndEventNoFilter.Add(item);
    }

    if (EndEvent.Count > 0)
    {
      IsEmptyEndEvent = false;
    }
    else
    {
      IsEmptyEndEvent = true;
    }

    var currentEvent = areaService.GetListCurrentEvent();
    foreach (var item in currentEvent)
    {
      CurrentQuests.Add(item);
      CurrentQuestsNoFilter.Add(item);
    }

    if (CurrentQuests.Count > 0)
    {
      IsEmptyCurrentEvent = false;
    }
    else
    {
      IsEmptyCurrentEvent = true;
    }
  }

  /// <summary>
  /// The local ticketCount hides the field of the same name, so this method does not touch the
  /// cache used by OnClickTicketQuest. FindMasterTicket's result is dereferenced directly, so each
  /// configured id needs a master record.
  /// </summary>
  private void InitUIForTicket()
  {
    int ticketCount = GetUserTicket(_ticket4StartID);
    // Quantities above 999 are shown capped. For example, 1200 becomes "999+", while 999 stays
    // "999".
    Ticket4StartImageAmount = ticketCount <= 999 ? ticketCount.ToString() : (999 + "+");
    ticketCount = GetUserTicket(_ticket5StartID);
    Ticket5StartImageAmount = ticketCount <= 999 ? ticketCount.ToString() : (999 + "+");
    ticketCount = GetUserTicket(_ticketKingBossID);
    TicketKingBossImageAmount = ticketCount <= 999 ? ticketCount.ToString() : (999 + "+");
    Ticket4StartImageID = ticketService.FindMasterTicket(_ticket4StartID).ImageId;
    Ticket5StartImageID = ticketService.FindMasterTicket(_ticket5StartID).ImageId;
    TicketKingBossImageID = ticketService.FindMasterTicket(_ticketKingBossID).ImageId;
  }

  protected override FooterButtonType ActiveFooterButton
  {
    get
    {
      return FooterButtonType.HOME;
    }
  }

  /// <summary>
  /// Ticket counts are re-read on every show, so they reflect tickets used in other scenes.
  /// </summary>
  public override void BeforeShow()
  {
    base.BeforeShow();
    HasFilterCondition = false;

    InitUIForTicket();

    if (CurrentTab == GuerrillaTab.Current)
    {
      OnTabCurrentQuest();
    }
    else if (CurrentTab == GuerrillaTab.Past)
    {
      OnTabEndQuest();
    }
  }

  /// <summary>
  /// Pending push changes are sent in one call before the list is emptied; clearing first would
  /// lose them.
  /// </summary>
  public override void BeforeHide()
  {
    base.BeforeHide();

    areaService.UpdateListArea(listUpdateLocalPush);
    listUpdateLocalPush.Clear();
  }
  /// <summary>
  /// Records the clicked area for the push update sent in BeforeHide and also makes it the current
  /// selection.
  /// </summary>
  public void CheckLocalPushBtn(BindingContext areaData)
  {
    CurSelectArea = areaData.DataInstance as UserArea;

    if (!listUpdateLocalPush.Contains(CurSelectArea))
    {
      listUpdateLocalPush.Add(CurSelectArea);
    }
  }

  public void OnAnotherBackBtn()
  {
    // Opens the filter dialog, passing this view model and the current filter flag as arguments.
    SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_GUERRILLA_AREA_FILTER, null, this, HasFilterCondition);
  }

  /// <summary>
  /// Refuses to continue while the monster or skill box is full. Otherwise it opens the
  /// single/multi chooser, whose callbacks run in order as close, single (event quest scene) and
  /// multi (multi event scene with EVERYONE).
  /// </summary>
  public void OnClickEventQuest()
  {
    if (SF.Get<UserInfoService>().isMonsterBoxFull(0))
    {
      SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_FULL_MONSTER_BOX);

      return;
    }

    if (SF.Get<UserInfoService>().isSkillBoxFull(0))
    {
      SceneManager.Instance.ShowDialogWithoutHandle(ContextEnum.DIALOG_FULL_SKILL_BOX);

      return;
    }

    SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_SELECT_TYPE_QUEST, DialogContext.CreateCallBacks(new Callback(OnCloseSelectType), new Callback((args) =>
    {
      SceneManager.Instance.SwitchState(ContextEnum.SCENE_EVENT_QUEST);
    }), new Callback((args) => {
        SceneManager.Instance.SwitchState(ContextEnum.SCENE_MULTI_EVENT, MultiType.EVERYONE);
      })));
  }

  /// <summary>
  /// The ticket total is summed only while the cache is zero or less. For example, quantities 2 and
  /// 3 give 5, and later clicks reuse 5 without re-reading. A total of 0 is re-summed on every
  /// click.
  /// </summary>
  public void OnClickTicketQuest()
  {
    if (ticketCount <= 0)
    {
      IEnumerable<UserQuestTicket> ticketList = ticketService.GetAllList();
      foreach(UserQuestTicket val in ticketList)
      {
        ticketCount += val.Quantity;
      }
    }

    if (ticketCount > 0)
    {
      if (SF.Get<UserInfoService>().isMonsterBoxFull(0))
      {
        SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_FULL_MONSTER_BOX);

        return;
      }

      if (SF.Get<UserInfoService>().isSkillBoxFull(0))
      {
        SceneManager.Instance.ShowDialogWithoutHandle(ContextEnum.DIALOG_FULL_SKILL_BOX);

        return;
      }

      SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_SELECT_TYPE_QUEST, DialogContext.CreateCallBacks(new Callback(OnCloseSelectType), new Callback((args) =>
      {
        SceneManager.Instance.SwitchState(ContextEnum.SCENE_TICKET_NEW);
      }), new Callback((args) => {
        SceneManager.Instance.SwitchState(ContextEnum.SCENE_MULTI_TICKET, MultiType.EVERYONE);
      })));
    
    } else {
      // No tickets at all: a blocking message replaces the chooser.
      SceneManager.Instance.ShowForceMessageDialog(GameDefine.BLOCK_NOT_ENOUGH_TICKET, string.Empty);
    }
  }

  /// <summary>
  /// Shows the future tab. IsSelectArea is assigned only when it changes, avoiding a redundant
  /// notification.
  /// </summary>
  public void OnTabFutureQuest()
  {
    IsShowCurrentEvent = false;
    IsShowEndEvent = false;

    if (!IsSelectArea)
    {
      IsSelectArea = true;
    }
  }
  /// <summary>
  /// Shows the running tab by clearing the other two flags and raising IsShowCurrentEvent only if
  /// it was not already set.
  /// </summary>
  public void OnTabCurrentQuest()
  {
    IsSelectArea = false;
    IsShowEndEvent = false;

    if (!IsShowCurrentEvent)
    {
      IsShowCurrentEvent = true;
    }
  }

  /// <summary>
  /// Shows the ended tab, mirroring OnTabCurrentQuest.
  /// </summary>
  public void OnTabEndQuest()
  {
    IsSelectArea = false;
    IsShowCurrentEvent = false;

    if (!IsShowEndEvent)
    {
      IsShowEndEvent = true;
    }
  }
  /// <summary>
  /// Opens the fusion recipe dialog only when the drop monster id is non-empty and not "0";
  /// otherwise the click only changes the selection.
  /// </summary>
  public void OnClickOnMonsterMaterial(BindingContext data)
  {
    UserArea area = data.DataInstance as UserArea;
    CurSelectArea = area;
    if (!string.IsNullOrEmpty(CurSelectArea.MasterArea.DropMonsterId) && CurSelectArea.MasterArea.DropMonsterId != "0")
    {
      SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_FUSION_RECEIPT, null, CurSelectArea.MasterArea.DropMonsterId);
    }
  }

  /// <summary>
  /// Checks run in a fixed order, and the first failure returns: full monster box, full skill box,
  /// lock, monthly-pass lock, rank limit, then AreaService.ValidateArea. Only a SUCCESS result goes
  /// on to routing; any other result ends the method with nothing shown.
  /// </summary>
  public void OnClickCurrentEvent(BindingContext data)
  {
    UserArea area = data.DataInstance as UserArea;
    CurSelectArea = area;
    AreaService areaSevice = SF.Get<AreaService>();

    
    var newArea = CurSelectArea;

    if (SF.Get<UserInfoService>().isMonsterBoxFull(0))
    {
      SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_FULL_MONSTER_BOX);

      return;
    }

    if (SF.Get<UserInfoService>().isSkillBoxFull(0))
    {
      SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_FULL_SKILL_BOX);

      return;
    }

    // A locked area is blocked only when one of the two version flags is on; with both off it
    // falls through to the next checks. If both flags are on, the lock-feature message wins.
    if (newArea.IsLocked == true)
    {
      if (VersionControl.IsApplyLockFeature || VersionControl.IsApplyPushMissionV2)
      {
        if (VersionControl.IsApplyLockFeature)
        {
          SceneManager.Instance.ShowMessageDialog(GameDefine.LOCK_AREA_LIST, GameDefine.BLOCK_PVP_MAX_LEVEL_MSG);
        }
        else if (VersionControl.IsApplyPushMissionV2)
        {
          SceneManager.Instance.ShowMessageDialog(GameDefine.BLOCK_EVENT_VERYHARD, string.Format(GameDefine.BLOCK_EVENT_VERYHARD_MSG, CommonLogicManager.Instance.Event_Init_Name));
        }
        return;
      }
    }
    // #Show popup 月カード購入者のみ挑戦可能
    if (newArea.MasterArea != null && newArea.MasterArea.IsLockMonpass == true)
    {
      SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_GUILD_CONFIRM,DialogContext.CreateCallBacks(new Callback(OnLinkShop)),new object[] { GameDefine.BLOCK_AREA_FOR_MONPASS_USER, string.Empty, GameDefine.BLOCK_AREA_FOR_MONPASS_RIGHT_BUTTON, GameDefine.BLOCK_AREA_FOR_MONPASS_LEFT_BUTTON});
      return;
    }
    // #Show popup limit_rank
    if (newArea.IsLimitRank == true)
    {
      // The message is formatted with the area's required rank.
      SceneManager.Instance.ShowMessageDialog(GameDefine.LIMIT_RANK_TITLE, string.Format(GameDefine.LIMIT_RANK_MSG,newArea.LimitRankInStage));
      return;
    }
    BusinessResult result = areaSevice.ValidateArea(newArea.Id);
    if (result.result == BusinessResult.SUCCESS)
    {
      // IsMulti is tested before IsSingle, so an area flagged as both goes straight to
      // multiplayer. An area flagged as neither lets the user choose, and OnSelectSingle or
      // OnSelectMulti then routes through ShowNormalArea using CurSelectArea.
      if (newArea.MasterArea.IsMulti == true)
      {
        ShowNormalArea(false);
      }
      else if (newArea.MasterArea.IsSingle == true)
      {
        ShowNormalArea(true);
      }
      else
      {
        SceneManager.Instance.ShowCustomDialog(
            ContextEnum.DIALOG_SELECT_TYPE_QUEST,
            DialogContext.CreateCallBacks(
              new Callback(OnCloseSelectType),
              new Callback(OnSelectSingle),
              new Callback(OnSelectMulti)));
      }
    }
  }

  // Popup Monpass.
  public void OnLinkShop(params object[] args)
  {
    SceneManager.Instance.SwitchState(ContextEnum.SCENE_SPECIAL_SHOP);
  }

  /// <summary>
  /// Closing the chooser leaves the scene and selection as they are.
  /// </summary>
  public void OnCloseSelectType(params object[] args) { }

  public void OnSelectSingle(params object[] args)
  {
    ShowNormalArea(true);
  }

  public void OnSelectMulti(params object[] args)
  {
    ShowNormalArea(false);
  }

  /// <summary>
  /// Maps area type to a target scene, passing CurSelectArea along. NORMAL, TICKET, and EVENT or
  /// SPECIAL each have their own scene; any other type goes to the material pool. A null selection
  /// does nothing.
  /// </summary>
  public void ShowNormalArea(bool isSingle)
  {
    if (CurSelectArea != null)
    {
      if (isSingle == true)
      {
        if (CurSelectArea.MasterArea.AreaType == AreaTypeEnum.NORMAL)
        {
          SceneManager.Instance.SwitchState(ContextEnum.SCENE_NORMAL_QUEST_AREA_NEW, CurSelectArea);
        }
        else if (CurSelectArea.MasterArea.AreaType == AreaTypeEnum.TICKET)
          SceneManager.Instance.SwitchState(ContextEnum.SCENE_TICKET_NEW, CurSelectArea);
        else if (CurSelectArea.MasterArea.AreaType == AreaTypeEnum.EVENT || CurSelectArea.MasterArea.AreaType == AreaTypeEnum.SPECIAL)
          SceneManager.Instance.SwitchState(ContextEnum.SCENE_EVENT_QUEST, CurSelectArea);
        else
          SceneManager.Instance.SwitchState(ContextEnum.SCENE_MATERIAL_QUEST_POOL, CurSelectArea);
      }
      else
      {
        if (CurSelectArea.MasterArea.AreaType == AreaTypeEnum.NORMAL)
          SceneManager.Instance.SwitchState(ContextEnum.SCENE_MULTI_NORMAL, MultiType.EVERYONE, CurSelectArea);
        else if (CurSelectArea.MasterArea.AreaType == AreaTypeEnum.TICKET)
          SceneManager.Instance.SwitchState(ContextEnum.SCENE_MULTI_TICKET, MultiType.EVERYONE, CurSelectArea);
        else if (CurSelectArea.MasterArea.AreaType == AreaTypeEnum.EVENT || CurSelectArea.MasterArea.AreaType == AreaTypeEnum.SPECIAL)
          SceneManager.Instance.SwitchState(ContextEnum.SCENE_MULTI_EVENT, MultiType.EVERYONE, CurSelectArea);
        else
          SceneManager.Instance.SwitchState(ContextEnum.SCENE_MULTI_MATERIAL_POOL, MultiType.EVERYONE, CurSelectArea);
      }
    }
  }

  /// <summary>
  /// Applies the same box, lock, monthly-pass and rank-limit gates as OnClickCurrentEvent but skips
  /// ValidateArea. It opens the material detail dialog only when the area has both a drop monster
  /// and a master quest ticket.
  /// </summary>
  public void OnOtherEventClick(BindingContext data)
  {
    UserArea area = data.DataInstance as UserArea;
    CurSelectArea = area;

    if (SF.Get<UserInfoService>().isMonsterBoxFull(0))
    {
      SceneManager.Instance.ShowDialogWithoutHandle(ContextEnum.DIALOG_FULL_MONSTER_BOX);

      return;
    }

    if (SF.Get<UserInfoService>().isSkillBoxFull(0))
    {
      SceneManager.Instance.ShowDialogWithoutHandle(ContextEnum.DIALOG_FULL_SKILL_BOX);

      return;
    }

    if (CurSelectArea.IsLocked == true)
    {
      if (VersionControl.IsApplyLockFeature || VersionControl.IsApplyPushMissionV2)
      {
        if (VersionControl.IsApplyLockFeature)
        {
          SceneManager.Instance.ShowMessageDialog(GameDefine.LOCK_AREA_LIST, GameDefine.BLOCK_PVP_MAX_LEVEL_MSG);
        }
        else if (VersionControl.IsApplyPushMissionV2)
        {
          SceneManager.Instance.ShowMessageDialog(GameDefine.BLOCK_EVENT_VERYHARD, string.Format(GameDefine.BLOCK_EVENT_VERYHARD_MSG, CommonLogicManager.Instance.Event_Init_Name));
        }

        return;
      }
    }
    // #Show popup 月カード購入者のみ挑戦可能
    if (CurSelectArea.MasterArea != null && CurSelectArea.MasterArea.IsLockMonpass == true)
    {
      // Unlike OnClickCurrentEvent, the dialog text and button labels are passed as separate
      // arguments rather than in one object array.
      SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_GUILD_CONFIRM, DialogContext.CreateCallBacks(new Callback(OnLinkShop)), GameDefine.BLOCK_AREA_FOR_MONPASS_USER, string.Empty, GameDefine.BLOCK_AREA_FOR_MONPASS_RIGHT_BUTTON, GameDefine.BLOCK_AREA_FOR_MONPASS_LEFT_BUTTON);
      return;
    }
    // #Show popup limit_rank
    if (CurSelectArea.IsLimitRank == true)
    {
      SceneManager.Instance.ShowMessageDialog(GameDefine.LIMIT_RANK_TITLE, string.Format(GameDefine.LIMIT_RANK_MSG, CurSelectArea.LimitRankInStage));
      return;
    }
    if (CurSelectArea.DropMonster == null || CurSelectArea.MasterArea.MasterQuestTicket == null)
    {
      return;
    }

    SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_MATERIAL_DETAIL, null, CurSelectArea, true);
  }

  /// <summary>
  /// Dialog callback: it ignores its arguments and routes the current selection to multiplayer.
  /// </summary>
  public void OnOpenStage(params object[] args)
  {
    SwitchMultiArea();
  }

  /// <summary>
  /// The grouping differs from ShowNormalArea's multi branch. Here MATERIAL and GUERRILLA go to the
  /// material pool and every other non-NORMAL, non-TICKET type goes to multi event. For example, a
  /// type that ShowNormalArea would send to the material pool lands in multi event here.
  /// </summary>
  public void SwitchMultiArea()
  {
    if (CurSelectArea.MasterArea.AreaType == AreaTypeEnum.NORMAL)
    {
      SceneManager.Instance.SwitchState(ContextEnum.SCENE_MULTI_NORMAL, MultiType.EVERYONE, CurSelectArea);
    }
    else if (CurSelectArea.MasterArea.AreaType == AreaTypeEnum.TICKET)
    {
      SceneManager.Instance.SwitchState(ContextEnum.SCENE_MULTI_TICKET, MultiType.EVERYONE, CurSelectArea);
    }
    else if (CurSelectArea.MasterArea.AreaType == AreaTypeEnum.MATERIAL || CurSelectArea.MasterArea.AreaType == AreaTypeEnum.GUERRILLA)
    {
      SceneManager.Instance.SwitchState(ContextEnum.SCENE_MULTI_MATERIAL_POOL, MultiType.EVERYONE, CurSelectArea);
    }
    else
    {
      SceneManager.Instance.SwitchState(ContextEnum.SCENE_MULTI_EVENT, MultiType.EVERYONE, CurSelectArea);
    }
  }

  /// <summary>
  /// Opens the recommended-monster dialog for the clicked area. Its callbacks are, in order, edit
  /// team and gacha.
  /// </summary>
  public void OnRecommendCharClick(BindingContext data)
  {
    UserArea area = data.DataInstance as UserArea;
    CurSelectArea = area;
    SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_RECOMMEND_MONSTER,
            DialogContext.CreateCallBacks(new Callback(OnSwitchEditTeam),
            new Callback(OnSwitchGacha)), CurSelectArea);
  }

  public void OnSwitchEditTeam(params object[] args)
  {
    SceneManager.Instance.SwitchStateWithRef(ContextEnum.SCENE_EDIT_TEAM_MONSTER);
  }

  public void OnSwitchGacha(params object[] args)
  {
    SceneManager.Instance.SwitchStateWithRef(ContextEnum.SCENE_GACHA);
    
  }

  /// <summary>
  /// Returns 0 when the user has no record for the id; otherwise it returns the record's Quantity.
  /// Either way it overwrites curUserQuestTicket.
  /// </summary>
  public int GetUserTicket(string TicketID)
  {
    curUserQuestTicket = ticketService.FindById(TicketID);
    if (curUserQuestTicket == null)
    {
      return 0;
    }
    return curUserQuestTicket.Quantity;
  }

  

  /// <summary>
  /// Without a filter, each bound collection is rebuilt from its full copy only when it holds fewer
  /// items. With a filter, each non-empty full list is passed to FilterEventSchedule and the bound
  /// collection is replaced by the result. An empty full list is skipped, so its bound collection
  /// stays empty. For example, with 10 running areas and a filter returning 4, CurrentQuests holds
  /// 4; clearing the filter sees 4 &lt; 10 and restores all 10.
  /// </summary>
  public void OnSetFilterConditionComplete(bool hasSetting, List<AttributeTypeEnum> filterAtt = null, List<EventRarityEnum> filterRarity = null, List<DifficultTypeEnum> filterDifficult = null, BookEventEnum bookFilter = BookEventEnum.ALL)
  {
    HasFilterCondition = hasSetting;

    if (!HasFilterCondition)
    {
      if (EndEvent.Count < EndEventNoFilter.Count)
      {
        EndEvent.Clear();
        foreach (var item in EndEventNoFilter)
        {
          EndEvent.Add(item);
        }
      }

      if (CurrentQuests.Count < CurrentQuestsNoFilter.Count)
      {
        CurrentQuests.Clear();
        foreach (var item in CurrentQuestsNoFilter)
        {
          CurrentQuests.Add(item);
        }
      }

      if (FutureEvent.Count < FutureEventNoFilter.Count)
      {
        FutureEvent.Clear();
        foreach (var item in FutureEventNoFilter)
        {
          FutureEvent.Add(item);
        }
      }
    }
    else
    {
      if (EndEventNoFilter.Count > 0)
      {
        List<UserArea> tempFilter = areaService.FilterEventSchedule(EndEventNoFilter, filterAtt, filterRarity, filterDifficult, bookFilter);
        EndEvent.Clear();
        foreach (var item in tempFilter)
        {
          EndEvent.Add(item);
        }
      }

      if (CurrentQuestsNoFilter.Count > 0)
      {
        List<UserArea> tempFilter = areaService.FilterEventSchedule(CurrentQuestsNoFilter, filterAtt, filterRarity, filterDifficult, bookFilter);
        CurrentQuests.Clear();
        foreach (var item in tempFilter)
        {
          CurrentQuests.Add(item);
        }
      }

      if (FutureEventNoFilter.Count > 0)
      {
        List<UserArea> tempFilter = areaService.FilterEventSchedule(FutureEventNoFilter, filterAtt, filterRarity, filterDifficult, bookFilter);
        FutureEvent.Clear();
        foreach (var item in tempFilter)
        {
          FutureEvent.Add(item);
        }
      }
    }

    // Empty flags are recomputed from the bound collections so the empty-state views follow the
    // filter result.
    if (CurrentQuests.Count > 0)
    {
      IsEmptyCurrentEvent = false;
    }
    else
    {
      IsEmptyCurrentEvent = true;
    }

    if (EndEvent.Count > 0)
    {
      IsEmptyEndEvent = false;
    }
    else
    {
      IsEmptyEndEvent = true;
    }

    if (FutureEvent.Count > 0)
    {
      IsEmptyFutureEvent = false;
    }
    else
    {
      IsEmptyFutureEvent = true;
    }
  }
}
