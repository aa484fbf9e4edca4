using System.Collections.Generic;
using AppData;

/// <summary>
/// One mission's detail screen, opened by a mission row's tap (MissionItemController.OnThisMissionClick: the
/// mission, and for a sub-mission its main mission) and by a banner's mission link (the mission). It shows the
/// mission's title and text, its progress as its row in the list shows it (remaining time and count, and whether it
/// is complete) and its reward. Back returns to the screen before (the list is shown as it was left, a sub-mission's
/// main mission still open), so the main mission a sub-mission's row also passes is not needed.
/// </summary>
[BasicView]
public class SceneMissionDetail : SceneContext
{
    private string _missionTitle = string.Empty;
    public string MissionTitle { get { return _missionTitle; } set { _missionTitle = value; NotifyProperty("MissionTitle", value); } }

    private string _description = string.Empty;
    public string Description { get { return _description; } set { _description = value; NotifyProperty("Description", value); } }

    private string _progressInfo = string.Empty;
    public string ProgressInfo { get { return _progressInfo; } set { _progressInfo = value; NotifyProperty("ProgressInfo", value); } }

    private bool _isComplete;
    public bool IsComplete { get { return _isComplete; } set { _isComplete = value; NotifyProperty("IsComplete", value); } }

    private string _labelReward = string.Empty;
    public string LabelReward { get { return _labelReward; } set { _labelReward = value; NotifyProperty("LabelReward", value); } }

    private string _rewardTitle = string.Empty;
    public string RewardTitle { get { return _rewardTitle; } set { _rewardTitle = value; NotifyProperty("RewardTitle", value); } }

    private List<RewardItem> _listRewardItem = new List<RewardItem>();
    public List<RewardItem> ListRewardItem { get { return _listRewardItem; } set { _listRewardItem = value; NotifyProperty("ListRewardItem", value); } }

    protected override FooterButtonType ActiveFooterButton
    {
        get { return FooterButtonType.HOME; }
    }

    /// <summary>
    /// args[0] is the UserMission.
    /// </summary>
    public override void PassParams(params object[] args)
    {
        base.PassParams(args);
        UserMission mission = args != null && args.Length > 0 ? args[0] as UserMission : null;
        if (mission == null)
        {
            return;
        }

        // The row's own status and progress logic, with no list behind it.
        MissionItemController item = new MissionItemController(mission, null);
        MissionTitle = mission.MasterMission.Title;
        Description = mission.MasterMission.Description;
        ProgressInfo = item.DetailTimeProgressInfo;
        IsComplete = item.IsComplete;
        LabelReward = item.LabelReward;
        RewardTitle = mission.MasterGameReward != null ? mission.MasterGameReward.Title : string.Empty;
        ListRewardItem = mission.ListRewardItem;
    }
}
