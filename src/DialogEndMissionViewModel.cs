/*
 * Shows a finished mission passed in args[0]. On OK it closes with callback 0, plays the diamond
 * effect if the mission's reward has diamonds, and then claims the reward through MissionService.
 */
using AppData;
using UnityEngine;

public class DialogEndMissionViewModel : DialogContext
{
    //reward-related variables
    [SerializeField]
    private MasterMission _masterMission = new MasterMission();
    public AttachPrefab DiamondEffect;

    private MissionService missionService = SF.Get<MissionService>();

    public MasterMission MasterMission
    {
        get { return _masterMission; }
        set
        {
            _masterMission = value;
            NotifyProperty("MasterMission", value);
        }
    }

    public override void PassParams(params object[] args)
    {
        base.PassParams(args);

        if (args != null && args.Length > 0)
        {
            MasterMission = args[0] as MasterMission;
        }
    }

    public void OnOkClick()
    {
        DialogCallBack(0);
        // The diamond check reads the mission looked up by Id from the service, not the object
        // passed in, and throws if that lookup or its reward is null.
        if(missionService.FindById(MasterMission.Id).MasterGameReward.Diamond > 0)
        {
            DiamondEffect.Enabled();
        }
        missionService.ReceiveReward(MasterMission.Id, true);
    }

  

}
