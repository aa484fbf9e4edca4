using UnityEngine;
using UnityEngine.UI;
using AppData;


public class ChallengeMissionViewModel : ModuleContext
{
    public string Id;
    public MasterChallengeMission MasterChallengeMission;

    private bool _isComplete;
    public bool IsComplete
    {
        get
        {
            return _isComplete;
        }
        set
        {
            _isComplete = value;
            NotifyProperty("IsComplete", _isComplete);
        }
    }

    private string _missionIcon;
    public string MissionIcon
    {
        get
        {
            return _missionIcon;
        }
        set
        {
            // MissionIcon notifies only when the value changes, while the other setters notify on
            // every assignment.
            if (_missionIcon == value)
            {
                return;
            }

            _missionIcon = value;

            NotifyProperty("MissionIcon", _missionIcon);
        }
    }

    private bool _isShowAnimation;
    public bool IsShowAnimation
    {
        get
        {
            return _isShowAnimation;
        }
        set
        {
            _isShowAnimation = value;
            NotifyProperty("IsShowAnimation", _isShowAnimation);
        }
    }

    private bool _isNextMissionInGroup;
    public bool IsNextMissionInGroup
    {
        get
        {
            return _isNextMissionInGroup;
        }

        set
        {
            _isNextMissionInGroup = value;
            NotifyProperty("IsNextMissionInGroup", _isNextMissionInGroup);
        }
    }

    /// <summary>
    /// Holds the display state of one challenge mission for UI binding. UpdateData copies a master
    /// mission record into observable properties, and each setter raises NotifyProperty so bound
    /// views refresh. For the next mission in a group, it may also point an open challenge dialog
    /// at this item's transform.
    /// </summary>
    public void UpdateData(MasterChallengeMission MCMission, bool isNext, bool isShowAnimation, bool IsShowEffect = true)
    {
        MasterChallengeMission = MCMission;

        // COMPLETED, PRECOMPLETED and DONE all count as finished statuses.
        bool isComp = MCMission.StatusType == MissionStatusTypeEnum.COMPLETED ||
                              MCMission.StatusType == MissionStatusTypeEnum.PRECOMPLETED ||
                              MCMission.StatusType == MissionStatusTypeEnum.DONE;
        // A finished mission still shows as incomplete when animation is requested or effects are
        // off. For example, DONE with isShowAnimation true gives IsComplete false.
        isComp = isComp && !isShowAnimation && IsShowEffect;

        // Always reset to false, whatever the isShowAnimation argument is.
        IsShowAnimation = false;
        IsComplete = isComp;
        MissionIcon = MCMission.RewardImageId;
        Id = MCMission.Id;
        IsNextMissionInGroup = isNext && IsShowEffect;

        if (IsNextMissionInGroup)
        {
            var next = SF.Get<UserPreferenceService>().GetString(GameDefine.SHOW_NEXT_CHALLENGE_MISSION, string.Empty);
            // The dialog is retargeted only when the mission id stored in user preferences differs
            // from this mission's Id.
            if (next != Id)
            {
                var dialog = GameObject.FindObjectOfType<DialogChallengeMissionViewModel>();
                if (dialog != null)
                    dialog.SetTapChallengeMission(transform);
            }
        }
    }
}
