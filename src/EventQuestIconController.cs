using System.Collections.Generic;
using AppData;
using Foundation.Databinding.Model;

/// <summary>
/// Display data of one event area row, taken from its UserArea. The row's EventQuestBindingItem
/// sets itself as item while it shows this controller; the blink calls are forwarded to it and do
/// nothing while no item shows the controller.
/// </summary>
public class EventQuestIconController : ObservableObject
{
  public EventQuestBindingItem item;

  private UserArea _userArea;

  /// <summary>
  /// Parallel lists read by index: campaign label and its time text.
  /// </summary>
  public List<string> CampaignName = new List<string>();
  public List<string> CampaignTime = new List<string>();

  public EventQuestIconController(UserArea userArea)
  {
    UserArea = userArea;
  }

  public MasterMonster DropMonster { get; set; }

  public string DropMonsterTitle { get; set; }

  public string AreaName { get; set; }

  public string ImageId { get; set; }

  public QuestStatusTypeEnum QuestStatus { get; set; }

  public AttributeTypeEnum AttributeType { get; set; }

  public bool IsHasDropMonster { get; set; }

  public bool IsShowAreaIcon { get; set; }

  public bool IsShowRecommendChar { get; set; }

  public bool IsShowBadgeGuerilla { get; set; }

  public bool IsShowBadgeGuerillaInTime { get; set; }

  public bool IsShowInTimeOnly { get; set; }

  public string BadgeMissionGuerilla { get; set; }

  public UserArea UserArea
  {
    get { return _userArea; }
    set
    {
      _userArea = value;
      if (_userArea != null)
      {
        ImageId = _userArea.ImageId;
        DropMonsterTitle = _userArea.DropMonsterTitle;
        QuestStatus = _userArea.StatusType;
        IsHasDropMonster = _userArea.isHaveDropMonster;
        AttributeType = _userArea.AreaAttribute;
        AreaName = _userArea.AreaName;
        DropMonster = _userArea.DropMonster;
        IsShowAreaIcon = _userArea.IsShowAreaIcon;
        IsShowRecommendChar = _userArea.IsShowRecommendChar;
        // Reading IsShowBadgeGuerrilla also fills BadgeMissionGuerrila, so it is read first.
        IsShowBadgeGuerilla = _userArea.IsShowBadgeGuerrilla;
        BadgeMissionGuerilla = _userArea.BadgeMissionGuerrila;
        IsShowBadgeGuerillaInTime = _userArea.IsShowBadgeGuerrillaInTime;
        IsShowInTimeOnly = _userArea.IsShowInTimeOnly;
        // The lists are assigned, not copied, so this controller shares them with the area.
        CampaignName = _userArea.DescriptionCampaign;
        CampaignTime = _userArea.DescriptionTime;
      }
    }
  }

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

  public void OnUpdateBlinkStatus(int index = 0)
  {
    if (item != null)
    {
      item.OnUpdateBlinkStatus(index);
    }
  }
}
