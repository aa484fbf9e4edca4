using AppData;
using Foundation.Databinding.Model;

/// <summary>
/// One row of a stage list: the UserStage it shows and the blink state of its mission badge,
/// which the list's view model drives for all rows together (hide, refresh, show).
/// </summary>
public class UserStageController : ObservableObject
{
  private UserStage _userStage;
  private bool _isBlink;
  private bool _isShowBadgeMission;
  private string _badgeMission = string.Empty;

  public UserStageController(UserStage userStage)
  {
    UserStage = userStage;
  }

  public UserStage UserStage
  {
    get { return _userStage; }
    set
    {
      _userStage = value;
      NotifyProperty("UserStage", value);
    }
  }

  /// <summary>
  /// True while the badge is in its shown phase of the blink.
  /// </summary>
  public bool IsBlink
  {
    get { return _isBlink; }
    private set
    {
      _isBlink = value;
      NotifyProperty("IsBlink", value);
    }
  }

  public bool IsShowBadgeMission
  {
    get { return _isShowBadgeMission; }
    private set
    {
      _isShowBadgeMission = value;
      NotifyProperty("IsShowBadgeMission", value);
    }
  }

  public string BadgeMission
  {
    get { return _badgeMission; }
    private set
    {
      _badgeMission = value;
      NotifyProperty("BadgeMission", value);
    }
  }

  public void OnBlinkHide()
  {
    IsBlink = false;
  }

  public void OnBlinkShow()
  {
    IsBlink = IsShowBadgeMission;
  }

  /// <summary>
  /// Reads the stage's mission badge again before the next blink is shown.
  /// </summary>
  public void OnUpdateBlinkStatus()
  {
    if (_userStage == null)
    {
      IsShowBadgeMission = false;
      return;
    }
    IsShowBadgeMission = _userStage.ShowBadgeMission;
    // The badge text comes from the stage's area, so it is read only when the badge shows.
    if (IsShowBadgeMission)
    {
      BadgeMission = _userStage.BadgeMission;
    }
  }
}
