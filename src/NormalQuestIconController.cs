/*
 * Holds the display values for one list entry, taken from either a UserArea or a UserQuestTicket.
 * Each source setter copies the fields the view needs into backing fields and clears the other
 * source, so a non-null set leaves only one source. NormalQuestBindingItem sets item when bound
 * and reads these values in InitContent and on each blink step. The forwarding methods call into
 * item only while it is set.
 */
using System.Collections.Generic;
using UnityEngine.UI;
using AppData;
using Foundation.Databinding.Model;

public class NormalQuestIconController : ObservableObject
{
  /// <summary>
  /// Back-reference set by the binding item; null before binding and after unbinding.
  /// </summary>
  public NormalQuestBindingItem item;

  private UserArea _userArea;
  private MasterMonster _dropMonster;
  private UserQuestTicket _userQuestTicket;

  private string _dropMonsterTitle = string.Empty;
  private string _remainingTime = string.Empty;
  private string _areaName = string.Empty;
  private string _badgeMission = string.Empty;
  private string _badgeTicketTitle = string.Empty;
  private string _imageIntroduceBanner = string.Empty;
  private string _imageIntroduceAreaList = string.Empty;
  private string _messageIntroduceReward = string.Empty;

  private bool _isHasDropMonster;
  private bool _isShowBadgeMission;
  private bool _isShowAreaIcon;
  private bool _isShowBadgeTicket;
  private bool _isActiveArea;
  private bool _isShowIntroduce;

  private string _imageId;
  private QuestStatusTypeEnum _questStatus;
  private AttributeTypeEnum _attributeType;

  /// <summary>
  /// Parallel lists read by the same index; the view replaces both on each blink step.
  /// </summary>
  public List<string> CampaignName = new List<string>();
  public List<string> CampaignTime = new List<string>();

  /// <summary>
  /// Builds an area entry; the setter fills all derived fields.
  /// </summary>
  public NormalQuestIconController(UserArea userArea)
  {
    UserArea = userArea;
  }

  /// <summary>
  /// Builds a ticket entry; the fields the ticket setter leaves alone keep their defaults, such as
  /// empty lists and false flags.
  /// </summary>
  public NormalQuestIconController(UserQuestTicket userQuestTicket)
  {
    UserQuestTicket = userQuestTicket;
  }

  public MasterMonster DropMonster
  {
    get { return _dropMonster; }
    set { _dropMonster = value; }
  }

  public string BadgeTicketTitle
  {
    get { return _badgeTicketTitle; }
    set { _badgeTicketTitle = value; }
  }

  public string BadgeMission
  {
    get { return _badgeMission; }
    set { _badgeMission = value; }
  }

  public string AreaName
  {
    get { return _areaName; }
    set { _areaName = value; }
  }

  public bool IsShowBadgeMission
  {
    get { return _isShowBadgeMission; }
    set { _isShowBadgeMission = value; }
  }

  public bool IsShowBadgeTicket
  {
    get { return _isShowBadgeTicket; }
    set { _isShowBadgeTicket = value; }
  }

  public bool IsShowAreaIcon
  {
    get { return _isShowAreaIcon; }
    set { _isShowAreaIcon = value; }
  }

  public AttributeTypeEnum AttributeType
  {
    get { return _attributeType; }
    set { _attributeType = value; }
  }

  public bool IsHasDropMonster
  {
    get { return _isHasDropMonster; }
    set { _isHasDropMonster = value; }
  }

  public bool IsActiveArea
  {
    get { return _isActiveArea; }
    set { _isActiveArea = value; }
  }

  public bool IsShowIntroduce
  {
    get { return _isShowIntroduce; }
    set { _isShowIntroduce = value; }
  }

  public string ImageIntroduceBanner
  {
    get { return _imageIntroduceBanner; }
    set { _imageIntroduceBanner = value; }
  }

  public string ImageIntroduceAreaList
  {
    get { return _imageIntroduceAreaList; }
    set { _imageIntroduceAreaList = value; }
  }

  public string MessageIntroduceReward
  {
    get { return _messageIntroduceReward; }
    set { _messageIntroduceReward = value; }
  }

  public string RemainingTime
  {
    get
    {
      return _remainingTime;
    }
    set
    {
      _remainingTime = value;
    }
  }

  public QuestStatusTypeEnum QuestStatus
  {
    get { return _questStatus; }
    set { _questStatus = value; }
  }

  public string DropMonsterTitle
  {
    get { return _dropMonsterTitle; }
    set { _dropMonsterTitle = value; }
  }

  public string ImageId
  {
    get { return _imageId; }
    set { _imageId = value; }
  }

  /// <summary>
  /// Forwards to the item, whose method has no body.
  /// </summary>
  public void UpdateRemainTime()
  {
    if (item != null)
    {
      item.UpdateRemainTime();
    }
  }

  public UserArea UserArea
  {
    get { return _userArea; }
    // Setting null stores it but keeps every derived value and any ticket.
    set
    {
      _userArea = value;
      if (_userArea != null)
      {
        ImageId = _userArea.ImageId;
        DropMonsterTitle = _userArea.DropMonsterTitle;
        QuestStatus = _userArea.StatusType;
        RemainingTime = _userArea.RemainTimeForBinding;
        IsHasDropMonster = _userArea.isHaveDropMonster;
        IsActiveArea = _userArea.IsActived;
        AttributeType = _userArea.AreaAttribute;
        IsShowBadgeMission = _userArea.ShowBadgeMission;
        BadgeMission = _userArea.BadgeMission;
        AreaName = _userArea.AreaName;
        DropMonster = _userArea.DropMonster;
        CampaignName = _userArea.DescriptionCampaign;
        CampaignTime = _userArea.DescriptionTime;
        IsShowAreaIcon = _userArea.IsShowAreaIcon;
        IsShowBadgeTicket = _userArea.IsShowBadgeTicket;
        BadgeTicketTitle = _userArea.BadgeTicketText;
        // The introduce fields are copied only when MasterArea exists; otherwise they keep their
        // previous values.
        if (_userArea.MasterArea != null)
        {
          IsShowIntroduce = _userArea.MasterArea.IsSettingIntroduceClear;
          ImageIntroduceBanner = _userArea.MasterArea.ImageClearRewardBannerId;
          ImageIntroduceAreaList = _userArea.MasterArea.ImageClearRewardAreaListId;
          MessageIntroduceReward = _userArea.MasterArea.MessageIntroduceClearReward;
        }
        // The ticket is cleared so the view treats this as an area entry.
        _userQuestTicket = null;
      }
    }
  }

  public UserQuestTicket UserQuestTicket
  {
    get { return _userQuestTicket; }
    set
    {
      // Needs MasterQuestTicket non-null. The attribute is forced to ALMIGHTY and both badges are
      // turned off. Other fields, such as drop monster, quest status and campaign lists, keep
      // their prior values.
      _userQuestTicket = value;
      if (_userQuestTicket != null)
      {
        AttributeType = AttributeTypeEnum.ALMIGHTY;
        ImageId = _userQuestTicket.MasterQuestTicket.BackgroundId;
        AreaName = _userQuestTicket.MasterQuestTicket.TicketAreaName;
        IsShowBadgeTicket = false;
        IsShowBadgeMission = false;
        // The area is cleared, which puts the view on its ticket paths.
        _userArea = null;
      }
    }
  }

  public void OnResetBlink()
  {
    if (item != null)
    {
      item.OnResetBlink();
    }
  }

  /// <summary>
  /// These forwarders let list code drive the blink animation without holding the view.
  /// </summary>
  public void OnBlinkHide()
  {
    if (item != null)
    {
      item.OnBlinkHide();
    }
  }

  public void OnBlinkShow()
  {
    if (item != null)
    {
      item.OnBlinkShow();
    }
  }

  public void OnUpdateBlinkStatus()
  {
    if (item != null)
    {
      item.OnUpdateBlinkStatus();
    }
  }
}
