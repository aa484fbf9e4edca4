/*
 * Fills one group row from master group data: the title, a clear flag, progress text and bar, and
 * the reward image. A coroutine then updates each child mission view model, one per frame. It asks
 * the parent dialog which ids are still waiting for a stamp, so a pending clear is not shown
 * before its animation plays.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;

public class GroupChallengeMissionViewModel : ModuleContext 
{
    #region Transform value
    private string _missionGroupTitle;
    public string MissionGroupTitle
    {
        get
        {
            return _missionGroupTitle;
        }
        set
        {
            _missionGroupTitle = value;
            NotifyProperty("MissionGroupTitle", _missionGroupTitle);
        }

    }

    private bool _isClear;
    public bool IsClear
    {
        get
        {
            return _isClear;
        }
        set
        {
            _isClear = value;
            NotifyProperty("IsClear", _isClear);
        }

    }
    private string _progress;
    public string Progress
    {
        get
        {
            return _progress;
        }
        set
        {
            _progress = value;
            NotifyProperty("Progress", _progress);
        }

    }
    private string _missionGroupReward;
    public string MissionGroupReward
    {
        get
        {
            return _missionGroupReward;
        }
        set
        {
            // Notifies only when the reward id actually changes.
            if (_missionGroupReward != value)
            {
                _missionGroupReward = value;
                NotifyProperty("MissionGroupReward", _missionGroupReward);
            }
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

    private float _progressBar;
    public float ProgressBar
    {
        get
        {
            return _progressBar;
        }
        set
        {
            _progressBar = value;
            NotifyProperty("ProgressBar", _progressBar);
        }

    }

   
    #endregion

    /// <summary>
    /// Matched by index to the group's mission list. It needs at least as many entries as missions,
    /// or the index fails.
    /// </summary>
    public List<ChallengeMissionViewModel> listChallengeMissionViewModel;
    public DialogChallengeMissionViewModel DialogChallengeMissionViewModel;
    public string Id;

    /// <summary>
    /// The group counts as clear for COMPLETED, PRECOMPLETED or DONE, unless its group stamp is
    /// still pending; the stamp then shows it clear. With IsShowEffect false, both the progress
    /// text and the bar show 0. For example, 3 of 5 done gives a bar of 0.6.
    /// </summary>
    public void UpdateDate(AppData.MasterGroupChallengeMission MGCMission, bool IsShowEffect = true)
    {
        IsShowAnimation = false;
        Id = MGCMission.Id;
        IsClear = (MGCMission.StatusType == MissionStatusTypeEnum.COMPLETED || MGCMission.StatusType == MissionStatusTypeEnum.PRECOMPLETED || MGCMission.StatusType == MissionStatusTypeEnum.DONE);
        IsClear = IsClear && !DialogChallengeMissionViewModel.IsInShowGroupAnimation(MGCMission.Id);
        MissionGroupTitle = MGCMission.TitleGroupChallengeMission;
        Progress = string.Format(GameDefine.PROGRESS_FORMAT, IsShowEffect ? MGCMission.ProgressChallengeMission : 0, MGCMission.TotalChallengeMission);
        MissionGroupReward = MGCMission.RewardImageId;
        ProgressBar = IsShowEffect ? ((float)(MGCMission.ProgressChallengeMission) / MGCMission.TotalChallengeMission) : 0;    
        StartCoroutine(UpdateDataACtion(MGCMission, IsShowEffect));
    }

    /// <summary>
    /// Marks as isNext the child whose id equals the service's next incomplete mission. No child is
    /// marked when there is none.
    /// </summary>
    private IEnumerator UpdateDataACtion(AppData.MasterGroupChallengeMission MGCMission, bool IsShowEffect = true)
    {
        var nextMission = SF.Get<ChallengeMissionService>().GetNextInCompleteMission();
        for (int i = 0; i < MGCMission.ListMasterChallengeMissions.Count; i++)
        {
            bool isNext = false;
            if(nextMission != null)
            {
                isNext = (nextMission.Id == MGCMission.ListMasterChallengeMissions[i].Id);
            }
            bool isShowAnimation = this.DialogChallengeMissionViewModel.IsInShowAnimation(MGCMission.ListMasterChallengeMissions[i].Id);
            listChallengeMissionViewModel[i].UpdateData(MGCMission.ListMasterChallengeMissions[i], isNext, isShowAnimation, IsShowEffect);
            yield return null;
        }
    }

}
